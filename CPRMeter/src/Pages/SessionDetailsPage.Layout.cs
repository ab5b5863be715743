/*
 * Builds the session details page in code: a two-row grid whose top row is a navigation bar of
 * tappable back, delete, edit and share icons bound to commands, and whose bottom row scrolls
 * through a session info card, compression statistics, compression fraction and a timeline link.
 * All bindings resolve against the page's binding context, and the two statistic views are also
 * kept in page properties.
 */
namespace CPRMeter.Pages
{
    using CPRMeter.Components;
    using CPRMeter.Controls;
    using CPRMeter.MarkupExtensions;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    /// <summary>
    /// Defines the layout of the <see cref="SessionDetailsPage" />.
    /// </summary>
    public partial class SessionDetailsPage : BasePage
    {
        /// <summary>
        /// Builds the visual tree of the page.
        /// </summary>
        private void InitializeComponent()
        {
            NavigationPage.SetHasNavigationBar(this, false);

            var rootGrid = new Grid
            {
                Padding = new Thickness(0, 0, 0, 10),
                BackgroundColor = (Color)FindResource("BackGroundGreyColor"),
                RowSpacing = 0,
                VerticalOptions = LayoutOptions.FillAndExpand,
            };
            rootGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            rootGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            // Navigation bar
            var navigationBar = new NavigationBar();
            Grid.SetRow(navigationBar, 0);

            var backImage = new Image
            {
                Margin = new Thickness(8, 0, 0, 0),
                HorizontalOptions = LayoutOptions.Center,
                Source = ImageResource("CPRMeter.Assets.Images.arrow_left.png"),
                VerticalOptions = LayoutOptions.Center,
            };
            var backTap = new TapGestureRecognizer();
            backTap.SetBinding(TapGestureRecognizer.CommandProperty, "GoBackCommand");
            backImage.GestureRecognizers.Add(backTap);
            navigationBar.LeftToolbarItems.Add(backImage);

            var titleLabel = new Label
            {
                Style = (Style)FindResource("TitleLabelStyle"),
            };
            titleLabel.SetBinding(Label.TextProperty, "Title");
            navigationBar.CentralToolBarItems.Add(titleLabel);

            var deleteImage = new Image
            {
                Margin = new Thickness(0, 0, 15, 0),
                Source = ImageResource("CPRMeter.Assets.Images.trashbox.png"),
                WidthRequest = 20,
            };
            var deleteTap = new TapGestureRecognizer();
            deleteTap.SetBinding(TapGestureRecognizer.CommandProperty, "DeleteSessionCommand");
            deleteImage.GestureRecognizers.Add(deleteTap);
            navigationBar.RightToolbarItems.Add(deleteImage);

            var editImage = new Image
            {
                Margin = new Thickness(0, 0, 10, 0),
                Source = ImageResource("CPRMeter.Assets.Images.pencil.png"),
                WidthRequest = 20,
            };
            var editTap = new TapGestureRecognizer();
            editTap.SetBinding(TapGestureRecognizer.CommandProperty, "EditSessionCommand");
            editImage.GestureRecognizers.Add(editTap);
            navigationBar.RightToolbarItems.Add(editImage);

            var shareImage = new Image
            {
                Margin = new Thickness(0, 0, 10, 0),
                Source = ImageResource("CPRMeter.Assets.Images.share.png"),
                WidthRequest = 20,
            };
            var shareTap = new TapGestureRecognizer();
            shareTap.SetBinding(TapGestureRecognizer.CommandProperty, "ShareSessionCommand");
            shareImage.GestureRecognizers.Add(shareTap);
            navigationBar.RightToolbarItems.Add(shareImage);

            rootGrid.Children.Add(navigationBar);

            // Scrollable content
            var scrollView = new ScrollView
            {
                Padding = new Thickness(16, 10),
            };
            Grid.SetRow(scrollView, 1);
            scrollView.Scrolled += ScrollView_OnScrolled;

            var contentStack = new StackLayout
            {
                Spacing = 15,
            };
            var contentTap = new TapGestureRecognizer();
            contentTap.Tapped += TapGestureRecognizer_OnTapped;
            contentStack.GestureRecognizers.Add(contentTap);

            // Session info
            var sessionInfoView = new BorderView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
            };
            sessionInfoView.SetBinding(BorderView.TitleProperty, "Strings[sessionInfo]");
            FlexLayout.SetGrow(sessionInfoView, 1f);
            sessionInfoView.SetValue(BorderView.ImageSourceProperty, "resource://CPRMeter.Assets.Images.info.svg");

            var sessionInfoStack = new StackLayout();

            var dateRow = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.Fill,
            };
            var dateLabel = new Label
            {
                FontSize = 18,
                HorizontalOptions = LayoutOptions.Start,
                Style = (Style)FindResource("OnBoardingDescBoldLabelStyle"),
                VerticalOptions = LayoutOptions.Center,
            };
            var validDateTrigger = new DataTrigger(typeof(Label))
            {
                Binding = new Binding("Session.HasBrokenDate"),
                Value = "False",
            };
            validDateTrigger.Setters.Add(new Setter
            {
                Property = Label.TextProperty,
                Value = new Binding("Session.SessionEndTimeUI", stringFormat: "{0:dd} {0:MMM} {0:yyyy} {0:HH}:{0:mm}"),
            });
            dateLabel.Triggers.Add(validDateTrigger);
            var brokenDateTrigger = new DataTrigger(typeof(Label))
            {
                Binding = new Binding("Session.HasBrokenDate"),
                Value = "True",
            };
            brokenDateTrigger.Setters.Add(new Setter
            {
                Property = Label.TextProperty,
                Value = new Binding("Session.BrokenName"),
            });
            dateLabel.Triggers.Add(brokenDateTrigger);
            dateRow.Children.Add(dateLabel);
            sessionInfoStack.Children.Add(dateRow);

            var commentTitleLabel = new Label
            {
                Margin = new Thickness(0, 8, 0, 0),
                Style = (Style)FindResource("OnBoardingDescBoldLabelStyle"),
                TextColor = (Color)FindResource("GreyTextColor"),
            };
            commentTitleLabel.SetBinding(Label.TextProperty, "Strings[comment]");
            sessionInfoStack.Children.Add(commentTitleLabel);

            var commentLabel = new Label
            {
                Margin = new Thickness(0, -3, 0, 0),
                Style = (Style)FindResource("OnBoardingDescLabelStyle"),
                TextColor = (Color)FindResource("GreyTextColor"),
            };
            commentLabel.SetBinding(Label.TextProperty, "Session.Comment");
            sessionInfoStack.Children.Add(commentLabel);

            var incidentLabel = new Label
            {
                Margin = new Thickness(0, 6),
                FontFamily = "Lato-Italic",
                Style = (Style)FindResource("OnBoardingDescBoldLabelStyle"),
                TextColor = (Color)FindResource("GreyTextColor"),
            };
            var incidentText = new FormattedString();
            var incidentTitleSpan = new Span
            {
                FontFamily = "Lato-Italic",
                Style = (Style)FindResource("OnBoardingDescBoldLabelStyle"),
            };
            incidentTitleSpan.SetBinding(Span.TextProperty, "Strings[incident]");
            incidentText.Spans.Add(incidentTitleSpan);
            incidentText.Spans.Add(new Span
            {
                FontFamily = "Lato-Italic",
                Text = "  ",
            });
            var incidentNumberSpan = new Span
            {
                FontFamily = "Lato-Italic",
                Style = (Style)FindResource("OnBoardingDescBoldLabelStyle"),
            };
            incidentNumberSpan.SetBinding(Span.TextProperty, "IncidentNumber");
            incidentText.Spans.Add(incidentNumberSpan);
            incidentLabel.FormattedText = incidentText;
            sessionInfoStack.Children.Add(incidentLabel);

            var durationRow = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
            };
            var durationTag = new ColoredTagView
            {
                BgColor = (Color)FindResource("TagGreyColor"),
                HorizontalOptions = LayoutOptions.Start,
                ImageSource = ImageResource("CPRMeter.Assets.Images.clock_gray_icon.png"),
            };
            durationTag.SetBinding(ColoredTagView.TextValueProperty, new Binding("Session.DurationTime", stringFormat: "{0:mm}:{0:ss}"));
            durationRow.Children.Add(durationTag);
            sessionInfoStack.Children.Add(durationRow);

            var typeRow = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
            };
            var sessionTypeTag = new ColoredTagView
            {
                BgColor = (Color)FindResource("TagGreyColor"),
                HorizontalOptions = LayoutOptions.Start,
            };
            sessionTypeTag.SetBinding(
                ColoredTagView.ImageSourceProperty,
                new Binding("Session.SessionType", converter: (IValueConverter)FindResource("SessionTypeToImageConverter")));
            sessionTypeTag.SetBinding(ColoredTagView.TextValueProperty, "SessionType");
            typeRow.Children.Add(sessionTypeTag);

            var surfaceTypeTag = new ColoredTagView
            {
                BgColor = (Color)FindResource("TagGreyColor"),
                HorizontalOptions = LayoutOptions.Start,
            };
            surfaceTypeTag.SetBinding(
                ColoredTagView.ImageSourceProperty,
                new Binding("Session.SurfaceType", converter: (IValueConverter)FindResource("SurfaceTypeToImageConverter")));
            surfaceTypeTag.SetBinding(ColoredTagView.TextValueProperty, "SurfaceType");
            typeRow.Children.Add(surfaceTypeTag);
            sessionInfoStack.Children.Add(typeRow);

            sessionInfoStack.Children.Add(new BoxView
            {
                Margin = new Thickness(0, 10, 0, 0),
                BackgroundColor = (Color)FindResource("SeparatorColor"),
                HeightRequest = 1,
            });

            var deviceRow = new StackLayout
            {
                Margin = new Thickness(0, 10, 0, 0),
                Orientation = StackOrientation.Horizontal,
            };
            var deviceLabel = new Label
            {
                FontSize = 12,
                Style = (Style)FindResource("SessionColoredTagViewLightLabelStyle"),
                TextColor = (Color)FindResource("GreyTextColor"),
            };
            deviceLabel.SetBinding(Label.TextProperty, "DeviceName");
            deviceRow.Children.Add(deviceLabel);
            sessionInfoStack.Children.Add(deviceRow);

            sessionInfoView.SetValue(BorderView.MainContentProperty, sessionInfoStack);
            contentStack.Children.Add(sessionInfoView);

            // Compression statistics
            var compressionView = new StatisticCompressionView();
            compressionView.SetBinding(StatisticCompressionView.CompressionGoodDepthProperty, "Session.GoodDepth");
            compressionView.SetBinding(StatisticCompressionView.CompressionGoodRatePercentageProperty, "GoodRateToPercentage");
            compressionView.SetBinding(StatisticCompressionView.CompressionGoodReleaseProperty, "Session.GoodRelease");
            compressionView.SetBinding(StatisticCompressionView.CompressionMeanDepthProperty, "Session.MeanDepth");
            compressionView.SetBinding(StatisticCompressionView.CompressionRateProperty, "Session.MeanRate");
            compressionView.SetValue(StatisticCompressionView.IsHandPositionEnableProperty, true);
            compressionView.SetValue(StatisticCompressionView.IsHandPositionVisibleProperty, true);
            compressionView.SetValue(StatisticCompressionView.MeanDepthBarVisibleProperty, false);
            compressionView.SetBinding(StatisticCompressionView.MeanForceKgProperty, "Session.MeanForce");
            compressionView.SetBinding(StatisticCompressionView.NumberOfCompressionsProperty, "Session.NoOfCompressions");
            StatisticCompressionView = compressionView;
            contentStack.Children.Add(compressionView);

            // Chest compression fraction
            var fractionView = new StatisticChestCompressionFractionView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start,
            };
            fractionView.SetBinding(StatisticChestCompressionFractionView.CompressionFractionPercentProperty, "Session.CompressionFraction");
            fractionView.SetBinding(StatisticChestCompressionFractionView.CompressionTimeProperty, "CompressionTime");
            fractionView.SetValue(StatisticChestCompressionFractionView.IsDataAvailableProperty, true);
            fractionView.SetBinding(StatisticChestCompressionFractionView.LongestPauseDurationProperty, "LongestPauseDuration");
            fractionView.SetBinding(StatisticChestCompressionFractionView.PauseTimeProperty, "PauseTime");
            fractionView.SetBinding(StatisticChestCompressionFractionView.ScoreProperty, "Session.PauseTime");
            fractionView.SetBinding(StatisticChestCompressionFractionView.SessionTimeProperty, "SessionTime");
            CompressionFractionView = fractionView;
            contentStack.Children.Add(fractionView);

            // Timeline link
            var timelineFrame = new Frame
            {
                Padding = new Thickness(15),
                BackgroundColor = Color.White,
                BorderColor = (Color)FindResource("DarkNeutrals"),
                CornerRadius = 8f,
                HasShadow = false,
            };
            var timelineTap = new TapGestureRecognizer();
            timelineTap.SetBinding(TapGestureRecognizer.CommandProperty, "OpenTimelinePageCommand");
            timelineFrame.GestureRecognizers.Add(timelineTap);

            var timelineRow = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
            };
            timelineRow.Children.Add(new Image
            {
                HeightRequest = 35,
                HorizontalOptions = LayoutOptions.Start,
                Source = ImageResource("CPRMeter.Assets.Images.timeline.png"),
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 35,
            });
            var timelineLabel = new Label
            {
                FontSize = 18,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Style = (Style)FindResource("BoldMicroFontStyle"),
                TextColor = (Color)FindResource("ColorDisabled"),
                VerticalOptions = LayoutOptions.Center,
            };
            timelineLabel.SetBinding(Label.TextProperty, "Strings[timeline]");
            timelineRow.Children.Add(timelineLabel);
            timelineRow.Children.Add(new Image
            {
                HeightRequest = 35,
                HorizontalOptions = LayoutOptions.End,
                Source = ImageResource("CPRMeter.Assets.Images.arrow.png"),
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 35,
            });
            timelineFrame.Content = timelineRow;
            contentStack.Children.Add(timelineFrame);

            scrollView.Content = contentStack;
            rootGrid.Children.Add(scrollView);

            Content = rootGrid;
        }

        /// <summary>
        /// Looks up a resource on the page first and then on the application.
        /// </summary>
        /// <param name="key">The resource key.</param>
        /// <returns>The resource value.</returns>
        private object FindResource(string key)
        {
            // The page dictionary is checked first, so a page-level key overrides an application
            // key of the same name.
            if (Resources.TryGetValue(key, out var value))
            {
                return value;
            }

            return Application.Current.Resources[key];
        }

        /// <summary>
        /// Creates an image source for an embedded image.
        /// </summary>
        /// <param name="source">The embedded resource name.</param>
        /// <returns>The <see cref="ImageSource"/>.</returns>
        private static ImageSource ImageResource(string source)
        {
            // The markup extension is used outside XAML, so it is given no service provider.
            return new ImageResourceExtension { Source = source }.ProvideValue(null);
        }
    }
}
