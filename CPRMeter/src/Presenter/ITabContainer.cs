/*
 * Implementers expose a Grid and a Sharpnado TabHostView for tab presentation.
 */
using Sharpnado.Tabs;
using Xamarin.Forms;

namespace CPRMeter.Presenter
{
    public interface ITabContainer
    {
        Grid Container { get; }
        TabHostView TabHostView { get; }
    }
}
