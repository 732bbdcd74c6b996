// Stand-in for Prism written for this project: maps the XAML namespace http://prismlibrary.com/ to this assembly.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://prismlibrary.com/", "Prism.Mvvm")]
[assembly: XmlnsDefinition("http://prismlibrary.com/", "Prism.Regions")]
