// Stand-in for MahApps.Metro's XAML namespace: xaml that names
// "http://metro.mahapps.com/winfx/xaml/controls" finds the stand-in controls.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://metro.mahapps.com/winfx/xaml/controls", "MahApps.Metro.Controls")]
