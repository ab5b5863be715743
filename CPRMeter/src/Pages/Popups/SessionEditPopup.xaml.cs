/*
 * Builds the session-edit dialog in code and places it inside the frame declared in the page's
 * XAML. Every control binds by property path, resolved against the binding context the page
 * inherits. Names such as `Session.DurationTime` or `IsLocked` must match the view model.
 * `Strings[...]` paths fetch localized text through an indexer. `IsLocked` freezes the pickers and
 * text inputs, `IsTrainingMode` hides the incident-number fields, and `IsLoading` disables both
 * buttons.
 */
using CPRMeter.Extensions;
using CPRMeter.ViewModels.Popups;

using Xamarin.CommunityToolkit.Converters;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CPRMeter.Pages.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SessionEditPopup : BaseDialogPage
    {
        public SessionEditPopup()
        {
            // `InitializeComponent` must run first, because it creates `DialogBoxFrame` from the
            // XAML; touching the frame before it would fail.
            InitializeComponent();
            
            DialogBoxFrame.DisableShadow();
            DialogBoxFrame.EnableLogo();
            // Replaces whatever the XAML frame held with the form built below.
            DialogBoxFrame.Content = CreateSessionForm();
        }

        private static View CreateSessionForm()
        {
            // One converter instance is reused by every binding that needs the negated value of a
            // boolean view-model flag.
            var invertedBool = new InvertedBoolConverter();

            var titleLabel = new Label { FontAttributes = FontAttributes.Bold };
            titleLabel.SetBinding(Label.TextProperty, "Strings[editSessionDetails]");

            var sessionNameLabel = new Label();
            sessionNameLabel.SetBinding(Label.TextProperty, "Strings[sessionName]");

            var durationLabel = new Label();
            // Formats the minutes and seconds components only. If the value carries hours, they
            // are not shown, so 1 h 5 min 30 s displays as "05:30".
            durationLabel.SetBinding(Label.TextProperty, "Session.DurationTime", stringFormat: "{0:mm}:{0:ss}");

            var sessionTypeLabel = new Label();
            sessionTypeLabel.SetBinding(Label.TextProperty, "Strings[whatTypeOfSession]");

            var sessionTypeList = new CollectionView { SelectionMode = SelectionMode.Single };
            // When `IsLocked` is true the list ignores taps but still shows the current selection,
            // unlike disabling it.
            sessionTypeList.SetBinding(VisualElement.InputTransparentProperty, nameof(SessionEditViewModel.IsLocked));
            sessionTypeList.SetBinding(ItemsView.ItemsSourceProperty, nameof(SessionEditViewModel.SessionTypes));
            sessionTypeList.SetBinding(SelectableItemsView.SelectionChangedCommandProperty, nameof(SessionEditViewModel.SelectedSessionTypeCommand));
            // The binding is two-way, so a type already set on the view model appears selected,
            // and a tap writes back to `SelectedSessionType` while `SelectionChangedCommand` also
            // fires.
            sessionTypeList.SetBinding(SelectableItemsView.SelectedItemProperty, nameof(SessionEditViewModel.SelectedSessionType), BindingMode.TwoWay);

            var surfaceTypeLabel = new Label();
            surfaceTypeLabel.SetBinding(Label.TextProperty, "Strings[whatTypeOfSurface]");

            var surfaceTypeList = new CollectionView { SelectionMode = SelectionMode.Single };
            // Same locking, two-way selection and command wiring as the session-type list, applied
            // to surfaces.
            surfaceTypeList.SetBinding(VisualElement.InputTransparentProperty, nameof(SessionEditViewModel.IsLocked));
            surfaceTypeList.SetBinding(ItemsView.ItemsSourceProperty, nameof(SessionEditViewModel.SurfaceTypes));
            surfaceTypeList.SetBinding(SelectableItemsView.SelectionChangedCommandProperty, nameof(SessionEditViewModel.SelectedSurfaceTypeCommand));
            surfaceTypeList.SetBinding(SelectableItemsView.SelectedItemProperty, nameof(SessionEditViewModel.SelectedSurfaceType), BindingMode.TwoWay);

            var incidentNumberLabel = new Label();
            // The label, entry and help text for the incident number all bind to the inverted
            // `IsTrainingMode`, so they are visible only outside training mode.
            incidentNumberLabel.SetBinding(VisualElement.IsVisibleProperty, nameof(SessionEditViewModel.IsTrainingMode), converter: invertedBool);
            incidentNumberLabel.SetBinding(Label.TextProperty, "Strings[incidentNumberOptional]");

            var incidentNumberEntry = new Entry();
            incidentNumberEntry.SetBinding(VisualElement.IsVisibleProperty, nameof(SessionEditViewModel.IsTrainingMode), converter: invertedBool);
            // Read-only rather than hidden, so a locked session still shows its incident number.
            incidentNumberEntry.SetBinding(InputView.IsReadOnlyProperty, nameof(SessionEditViewModel.IsLocked));
            incidentNumberEntry.SetBinding(Entry.PlaceholderProperty, "Strings[exampleIncident]");
            incidentNumberEntry.SetBinding(Entry.TextProperty, nameof(SessionEditViewModel.IncidentNumber), BindingMode.TwoWay);

            var incidentNumberHelpLabel = new Label();
            incidentNumberHelpLabel.SetBinding(VisualElement.IsVisibleProperty, nameof(SessionEditViewModel.IsTrainingMode), converter: invertedBool);
            incidentNumberHelpLabel.SetBinding(Label.TextProperty, "Strings[incidentNumberHelpText]");

            var commentsLabel = new Label();
            commentsLabel.SetBinding(Label.TextProperty, "Strings[commentsOptional]");

            // The editor grows as text is added instead of scrolling inside a fixed height.
            var commentEditor = new Editor { AutoSize = EditorAutoSizeOption.TextChanges };
            commentEditor.SetBinding(InputView.IsReadOnlyProperty, nameof(SessionEditViewModel.IsLocked));
            commentEditor.SetBinding(Editor.PlaceholderProperty, "Strings[enterComment]");
            commentEditor.SetBinding(Editor.TextProperty, nameof(SessionEditViewModel.Comment), BindingMode.TwoWay);

            var cancelButton = new Button();
            cancelButton.SetBinding(Button.CommandProperty, nameof(SessionEditViewModel.CancelCommand));
            cancelButton.SetBinding(Button.TextProperty, "Strings[cancel]");
            // Both buttons bind to the inverted `IsLoading`, so neither can be tapped again while
            // an operation is in progress.
            cancelButton.SetBinding(VisualElement.IsEnabledProperty, nameof(SessionEditViewModel.IsLoading), converter: invertedBool);

            var saveButton = new Button();
            saveButton.SetBinding(Button.CommandProperty, nameof(SessionEditViewModel.SaveCommand));
            saveButton.SetBinding(VisualElement.IsEnabledProperty, nameof(SessionEditViewModel.IsLoading), converter: invertedBool);
            saveButton.SetBinding(Button.TextProperty, "Strings[save]");

            // Two star-width columns split the row evenly between Cancel and Save.
            var buttonGrid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star }
                }
            };
            // The arguments are column, then row: Cancel goes left and Save goes right.
            buttonGrid.Children.Add(cancelButton, 0, 0);
            buttonGrid.Children.Add(saveButton, 1, 0);

            // Children stack top to bottom in the order listed, and the `ScrollView` lets the form
            // scroll when it is taller than the dialog.
            return new ScrollView
            {
                Content = new StackLayout
                {
                    Children =
                    {
                        titleLabel,
                        sessionNameLabel,
                        durationLabel,
                        sessionTypeLabel,
                        sessionTypeList,
                        surfaceTypeLabel,
                        surfaceTypeList,
                        incidentNumberLabel,
                        incidentNumberEntry,
                        incidentNumberHelpLabel,
                        commentsLabel,
                        commentEditor,
                        buttonGrid
                    }
                }
            };
        }
    }
}
