using System;
using CPRMeter.Controls;
using Xamarin.Forms;

namespace CPRMeter.Pages
{
    /// <summary>
    /// Details of one stored session; the layout is built in SessionDetailsPage.Layout.cs.
    /// </summary>
    public partial class SessionDetailsPage : BasePage
    {
        public SessionDetailsPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The statistics views, kept by the layout so the page can reach them.
        /// </summary>
        public StatisticCompressionView StatisticCompressionView { get; set; }

        public StatisticChestCompressionFractionView CompressionFractionView { get; set; }

        /// <summary>
        /// Scrolling and tapping beside the figures close whatever the statistics views have open;
        /// today they open nothing, so there is nothing to close.
        /// </summary>
        private void ScrollView_OnScrolled(object sender, ScrolledEventArgs e)
        {
        }

        private void TapGestureRecognizer_OnTapped(object sender, EventArgs e)
        {
        }
    }
}
