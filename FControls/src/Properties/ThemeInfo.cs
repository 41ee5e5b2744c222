using System.Windows;

// The theme styles of FControls' own control types (FPopupWindow) are in Themes/Generic.xaml of this assembly.
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
