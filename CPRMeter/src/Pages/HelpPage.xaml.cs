using CPRMeter.ViewModels;
using Xamarin.Forms.Xaml;

namespace CPRMeter.Pages
{
    /// <summary>
    /// The help tab. The main page hosts it and gives it a HelpViewModel as BindingContext.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HelpPage : BaseContentView<HelpViewModel>
    {
        public HelpPage()
        {
            InitializeComponent();
        }
    }
}
