namespace WiRegister.SNRegisterReference {

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public partial class SerialServiceSoapClient : System.ServiceModel.ClientBase<SerialServiceSoap>, SerialServiceSoap {
        
        public SerialServiceSoapClient() {
        }
        
        public SerialServiceSoapClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public SerialServiceSoapClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public SerialServiceSoapClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public SerialServiceSoapClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public int CreateSerial(string partnerID, string versionID, string applicantID, int applyCount) {
            return base.Channel.CreateSerial(partnerID, versionID, applicantID, applyCount);
        }
        
        public System.Threading.Tasks.Task<int> CreateSerialAsync(string partnerID, string versionID, string applicantID, int applyCount) {
            return base.Channel.CreateSerialAsync(partnerID, versionID, applicantID, applyCount);
        }
        
        public System.Data.DataSet GetSerialInfo(string partnerID, string versionID, string applicantID, int status, int activeCount) {
            return base.Channel.GetSerialInfo(partnerID, versionID, applicantID, status, activeCount);
        }
        
        public System.Threading.Tasks.Task<System.Data.DataSet> GetSerialInfoAsync(string partnerID, string versionID, string applicantID, int status, int activeCount) {
            return base.Channel.GetSerialInfoAsync(partnerID, versionID, applicantID, status, activeCount);
        }
        
        public string GetServerPassphrase(string projectName, string appVersion) {
            return base.Channel.GetServerPassphrase(projectName, appVersion);
        }
        
        public System.Threading.Tasks.Task<string> GetServerPassphraseAsync(string projectName, string appVersion) {
            return base.Channel.GetServerPassphraseAsync(projectName, appVersion);
        }
        
        public string RemoteRegisterApp(string validateContent, string encryptContent, string projectName, string appVersion) {
            return base.Channel.RemoteRegisterApp(validateContent, encryptContent, projectName, appVersion);
        }
        
        public System.Threading.Tasks.Task<string> RemoteRegisterAppAsync(string validateContent, string encryptContent, string projectName, string appVersion) {
            return base.Channel.RemoteRegisterAppAsync(validateContent, encryptContent, projectName, appVersion);
        }
        
        public bool RemoteUnregisterApp(string validateContent, string projectName, string appVersion) {
            return base.Channel.RemoteUnregisterApp(validateContent, projectName, appVersion);
        }
        
        public System.Threading.Tasks.Task<bool> RemoteUnregisterAppAsync(string validateContent, string projectName, string appVersion) {
            return base.Channel.RemoteUnregisterAppAsync(validateContent, projectName, appVersion);
        }
    }
}
