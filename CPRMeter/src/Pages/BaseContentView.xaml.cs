/*
 * The generic base records which view model type it is declared for, while the non-generic base
 * loads its XAML markup when constructed.
 */
using System;
using CPRMeter.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CPRMeter.Pages
{
    public class BaseContentView<T> : BaseContentView where T : BaseViewModel
    {
        public Type ViewModelType { get; } = typeof(T);

        public BaseContentView() : base()
        {
        }
    }

    public partial class BaseContentView : ContentView
    {
        public BaseContentView()
        {
            InitializeComponent();
        }
    }
}
