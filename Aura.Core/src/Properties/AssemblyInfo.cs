using System.Windows;

// Generic.xaml in this assembly holds the default styles of its controls (Widget).
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
