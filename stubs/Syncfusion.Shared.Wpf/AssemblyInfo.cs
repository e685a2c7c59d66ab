// Stand-in for the assembly attributes of the commercial Syncfusion.Shared.Wpf (no package is served and the real one
// needs a paid licence): the XAML namespace http://schemas.syncfusion.com/wpf and the theme dictionary of this assembly.
using System.Windows;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.syncfusion.com/wpf", "Syncfusion.Windows.Shared")]
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
