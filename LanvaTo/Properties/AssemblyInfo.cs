using System.Windows;

// Styles of the custom controls (BmpButton, LabeledPieChart) are in Themes/Generic.xaml.
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
