// Stand-in for Xceed.Wpf.Toolkit's XAML namespace mapping (xmlns "http://schemas.xceed.com/wpf/xaml/toolkit").
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/toolkit", "Xceed.Wpf.Toolkit")]
[assembly: XmlnsPrefix("http://schemas.xceed.com/wpf/xaml/toolkit", "xctk")]
