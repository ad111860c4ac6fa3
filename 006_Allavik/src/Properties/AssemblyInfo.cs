using System.Windows;

// The default styles of the assembly's controls (B2BPopupWindow, BorderlessWindow) are in Themes/Generic.xaml.
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
