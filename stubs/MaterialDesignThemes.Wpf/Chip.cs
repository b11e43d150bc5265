// Stand-in for MaterialDesignThemes' Chip: a clickable button, as SalesReportsView uses it.
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://materialdesigninxaml.net/winfx/xaml/themes", "MaterialDesignThemes.Wpf")]

namespace MaterialDesignThemes.Wpf
{
    public class Chip : Button
    {
    }
}
