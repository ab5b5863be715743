/*
 * Builds the firmware update popup's view in code and binds every text, command and flag to the
 * page's BindingContext by path. Text passed as "Strings[...]" is read through an indexer on that
 * context, and other paths name view-model properties. Each stage of the update gets its own
 * panel. A panel starts hidden and is shown by a data trigger while a bound state property equals
 * a given enum value. The panels overlap in grids, so the current UpdateState and UpdateStateSteps
 * values pick the panel the user sees.
 */
using CPRMeter.Enums;
using CPRMeter.ViewModels;
using CPRMeter.ViewModels.Popups;
using System.Diagnostics.CodeAnalysis;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CPRMeter.Pages.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FirmwareUpdatePopup : BaseDialogPage
    {
        public FirmwareUpdatePopup()
        {
            InitializeComponent();
            // This must follow InitializeComponent, because it replaces whatever content the XAML
            // set.
            Content = CreateContent();
        }

        private View CreateContent()
        {
            var intro = new StackLayout
            {
                Children =
                {
                    CreateLabel("Strings[FirmwareUpdateNeededTitle]"),
                    CreateLabel("Strings[UpdatePartOne]"),
                    CreateLabel(nameof(FirmwareUpdateViewModel.DeviceName)),
                    CreateLabel("Strings[UpdatePartTwo]"),
                    CreateButtonRow(
                        CreateButton(nameof(FirmwareUpdateViewModel.CancelCommand), "Strings[cancel]"),
                        CreateButton(nameof(FirmwareUpdateViewModel.UpdateCommand), "Strings[update]"),
                        CreateButton(nameof(FirmwareUpdateViewModel.NextToStep1Command), "Strings[next]"))
                }
            };
            // Shown only while UpdateStateSteps equals Intro. The trigger compares the bound value
            // with the boxed enum, so the types must match.
            ShowWhen(intro, nameof(FirmwareUpdateViewModel.UpdateStateSteps), UpdateStateSteps.Intro);

            // One IsLoading binding both spins the indicator and hides it, so nothing takes space
            // while loading is false.
            var loadingIndicator = new ActivityIndicator();
            loadingIndicator.SetBinding(ActivityIndicator.IsRunningProperty, nameof(FirmwareUpdateViewModel.IsLoading));
            loadingIndicator.SetBinding(VisualElement.IsVisibleProperty, nameof(FirmwareUpdateViewModel.IsLoading));

            var percent = new Label();
            // The format appends a percent sign to the bound value, so a Progress of 42 reads "42
            // %".
            percent.SetBinding(Label.TextProperty, nameof(FirmwareUpdateViewModel.Progress), stringFormat: "{0} %");

            var progress = new StackLayout
            {
                Children =
                {
                    CreateLabel("Strings[UpdatePartOne]"),
                    CreateLabel(nameof(FirmwareUpdateViewModel.DeviceName)),
                    CreateLabel("Strings[UpdatePartTwo]"),
                    CreateLabel("Strings[UpdatePartThree]"),
                    CreateStepRow(nameof(FirmwareUpdateViewModel.UpdateActionOne), nameof(FirmwareUpdateViewModel.IsStep1Done)),
                    CreateStepRow("Strings[UpdateActionTwo]", nameof(FirmwareUpdateViewModel.IsStep2Done)),
                    CreateStepRow("Strings[UpdateActionThree]", nameof(FirmwareUpdateViewModel.IsStep3Done)),
                    percent,
                    CreateButton(nameof(FirmwareUpdateViewModel.CancelCommand), "Strings[cancel]"),
                    loadingIndicator
                }
            };
            // This panel is keyed on UpdateState, not UpdateStateSteps: the intro and the steps show
            // only while UpdateState is UpdateNeeded (below).
            ShowWhen(progress, nameof(FirmwareUpdateViewModel.UpdateState), UpdateState.Updating);

            var step1 = new StackLayout
            {
                Children =
                {
                    CreateLabel("Strings[Step1]"),
                    CreateLabel("Strings[Step1_Desc]"),
                    CreateButtonRow(
                        CreateButton(nameof(FirmwareUpdateViewModel.BackToIntroCommand), "Strings[back]"),
                        CreateButton(nameof(FirmwareUpdateViewModel.NextToStep2Command), "Strings[next]"))
                }
            };
            ShowWhen(step1, nameof(FirmwareUpdateViewModel.UpdateStateSteps), UpdateStateSteps.StepOne);

            var step2 = new StackLayout
            {
                Children =
                {
                    CreateLabel("Strings[Step2]"),
                    CreateLabel("Strings[Step2_Desc]"),
                    CreateLabel(nameof(FirmwareUpdateViewModel.DeviceName)),
                    CreateButtonRow(
                        CreateButton(nameof(FirmwareUpdateViewModel.BackToStep1Command), "Strings[back]"),
                        CreateButton(nameof(FirmwareUpdateViewModel.NextToStep3Command), "Strings[next]"))
                }
            };
            ShowWhen(step2, nameof(FirmwareUpdateViewModel.UpdateStateSteps), UpdateStateSteps.StepTwo);

            var step3 = new StackLayout
            {
                Children =
                {
                    CreateLabel("Strings[Step3]"),
                    CreateLabel("Strings[Step3_Desc]"),
                    CreateButtonRow(
                        CreateButton(nameof(FirmwareUpdateViewModel.BackToStep2Command), "Strings[back]"),
                        CreateButton(nameof(FirmwareUpdateViewModel.OpenSettingsCommand), "Strings[settings]"),
                        CreateButton(nameof(FirmwareUpdateViewModel.ConnectCommand), "Strings[connect]"))
                }
            };
            ShowWhen(step3, nameof(FirmwareUpdateViewModel.UpdateStateSteps), UpdateStateSteps.StepThree);

            var updated = new StackLayout
            {
                Children =
                {
                    CreateLabel("Strings[FirmwareUpdated]"),
                    CreateButton(nameof(FirmwareUpdateViewModel.NextAfterUpdateCommand), "Strings[next]")
                }
            };
            ShowWhen(updated, nameof(FirmwareUpdateViewModel.UpdateState), UpdateState.Updated);

            var failed = new StackLayout
            {
                Children =
                {
                    CreateLabel("Strings[FirmwareUpdateFailed]"),
                    CreateButtonRow(
                        CreateButton(nameof(FirmwareUpdateViewModel.CancelCommand), "Strings[cancel]"),
                        CreateButton(nameof(FirmwareUpdateViewModel.GetHelpCommand), "Strings[help]"),
                        CreateButton(nameof(FirmwareUpdateViewModel.UpdateFailedCommand), "Strings[tryAgain]"))
                }
            };
            // This panel offers a retry through UpdateFailedCommand. The finally-failed panel
            // below leaves it out and offers only cancel and help.
            ShowWhen(failed, nameof(FirmwareUpdateViewModel.UpdateState), UpdateState.UpdateFailed);

            var finallyFailed = new StackLayout
            {
                Children =
                {
                    CreateLabel("Strings[FirmwareUpdateFinallyFailed]"),
                    CreateButtonRow(
                        CreateButton(nameof(FirmwareUpdateViewModel.CancelCommand), "Strings[cancel]"),
                        CreateButton(nameof(FirmwareUpdateViewModel.GetHelpCommand), "Strings[help]"))
                }
            };
            ShowWhen(finallyFailed, nameof(FirmwareUpdateViewModel.UpdateState), UpdateState.UpdateFinallyFailed);

            // The intro and the steps are the UpdateNeeded screen, switched by UpdateStateSteps; every
            // other UpdateState has a panel of its own. The children of a grid share one cell and
            // overlap, so their IsVisible values decide what is seen.
            var needed = new Grid { Children = { intro, step1, step2, step3 } };
            // A hidden parent hides its children. So intro appears only when UpdateState is
            // UpdateNeeded and UpdateStateSteps is Intro as well, and changes to UpdateStateSteps
            // show nothing in any other UpdateState.
            ShowWhen(needed, nameof(FirmwareUpdateViewModel.UpdateState), UpdateState.UpdateNeeded);
            // Each of the five panels is keyed on a different UpdateState value, so at most one of
            // them is visible. If UpdateState holds any other value, all five stay hidden and the
            // popup is blank.
            return new Grid
            {
                Children = { needed, progress, updated, failed, finallyFailed }
            };
        }

        /// <summary>
        /// The argument is a binding path, not literal text. A name that doesn't resolve on the
        /// context gives the label no text instead of the string itself.
        /// </summary>
        private static Label CreateLabel(string textPath)
        {
            var label = new Label();
            label.SetBinding(Label.TextProperty, textPath);
            return label;
        }

        /// <summary>
        /// Binding Command also lets the command's CanExecute drive whether the button is enabled,
        /// so the view model controls which buttons can be pressed.
        /// </summary>
        private static Button CreateButton(string commandPath, string textPath)
        {
            var button = new Button();
            button.SetBinding(Button.CommandProperty, commandPath);
            button.SetBinding(Button.TextProperty, textPath);
            return button;
        }

        /// <summary>
        /// The buttons are added left to right in argument order. An empty call gives an empty
        /// horizontal row.
        /// </summary>
        private static StackLayout CreateButtonRow(params View[] buttons)
        {
            var row = new StackLayout { Orientation = StackOrientation.Horizontal };
            foreach (var button in buttons)
                row.Children.Add(button);
            return row;
        }

        private static StackLayout CreateStepRow(string textPath, string donePath)
        {
            // Disabling the box keeps the user from ticking it, so it only reflects the bound done
            // flag.
            var done = new CheckBox { IsEnabled = false };
            done.SetBinding(CheckBox.IsCheckedProperty, donePath);

            return new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { CreateLabel(textPath), done }
            };
        }

        /// <summary>
        /// IsVisible false is the base value. The trigger raises it to true while the bound value
        /// equals the given value, and it falls back to false once they differ. A view passed here
        /// should not also have IsVisible bound or set elsewhere, or that value would compete with
        /// the trigger.
        /// </summary>
        private static void ShowWhen(View view, string path, object value)
        {
            view.IsVisible = false;
            // The target type View matches every panel passed in, since each is a StackLayout or
            // Grid.
            view.Triggers.Add(new DataTrigger(typeof(View))
            {
                Binding = new Binding(path),
                Value = value,
                Setters = { new Setter { Property = VisualElement.IsVisibleProperty, Value = true } }
            });
        }
    }
}
