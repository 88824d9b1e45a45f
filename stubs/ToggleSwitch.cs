// Stand-in for MahApps.Metro.Controls.ToggleSwitch (package MahApps.Metro), which the NuGet registry here does not serve:
// a plain ToggleButton that shows On or Off, under the XAML namespace of MahApps' controls.
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://metro.mahapps.com/winfx/xaml/controls", "MahApps.Metro.Controls")]

namespace MahApps.Metro.Controls
{
    /// <summary>A switch that is on while checked.</summary>
    public class ToggleSwitch : ToggleButton
    {
        public ToggleSwitch()
        {
            Content = "Off";
        }

        protected override void OnChecked(RoutedEventArgs e)
        {
            base.OnChecked(e);
            Content = "On";
        }

        protected override void OnUnchecked(RoutedEventArgs e)
        {
            base.OnUnchecked(e);
            Content = "Off";
        }
    }
}
