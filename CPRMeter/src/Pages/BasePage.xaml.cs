/*
 * Reruns the OnContentSet hook whenever Content changes or the current Prism application sends a
 * "SafeAreaInsets" message, so subclasses can adjust their layout. The subscription starts in the
 * constructor, ends when the page disappears, and resumes on the next appearing. Inside a
 * NavigationPage, the bar text is set to black.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Prism;
using Prism.Ioc;
using Prism.AppModel;
using Prism.Services;

namespace CPRMeter.Pages
{
    public partial class BasePage : ContentPage
    {
        /// <summary>
        /// Null unless Content sits in a ContentPresenter whose parent is a Grid.
        /// </summary>
        public virtual Grid RootView => (Content.RealParent as ContentPresenter)?.Parent as Grid;

        protected override void OnAppearing()
        {
            if (!_isSubscribedForSafeAreaChanged)
            {
                MessagingCenter.Subscribe<PrismApplicationBase>(this, "SafeAreaInsets", _ => OnContentSet(), PrismApplicationBase.Current);
            }
            base.OnAppearing();
        }
        protected override void OnDisappearing()
        {
            MessagingCenter.Unsubscribe<PrismApplicationBase>(this, "SafeAreaInsets");
            _isSubscribedForSafeAreaChanged = false;
            base.OnDisappearing();
        }
        

        /// <summary>
        /// Starts true because the constructor already subscribes; it is cleared on disappearing so
        /// that OnAppearing subscribes again.
        /// </summary>
        bool _isSubscribedForSafeAreaChanged = true;
        public BasePage()
        {
            MessagingCenter.Subscribe<PrismApplicationBase>(this, "SafeAreaInsets", _ => OnContentSet(), PrismApplicationBase.Current);
            InitializeComponent();
        }

        protected virtual void OnContentSet() { }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            if(propertyName == ContentProperty.PropertyName)
            {
                OnContentSet();
            }
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();
            if(Parent is NavigationPage navigationPage)
            {
                navigationPage.BarTextColor = Color.Black;
            }   
        }
    }
}
