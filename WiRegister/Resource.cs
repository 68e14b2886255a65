namespace WiRegister {
    /// <summary>
    /// Reads the program's own string resources by key, in the culture App chose.
    /// </summary>
    public static class Resource {
        public static string ReadString(string key) {
            return Properties.Resources.ResourceManager.GetString(key, Properties.Resources.Culture);
        }
    }
}
