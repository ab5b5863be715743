/*
 * Runs a popup that walks the user through a firmware update of the connected Bluetooth device and
 * shows its progress. UpdateState and UpdateStateSteps drive what the view shows, and the Next and
 * Back commands move between the intro and steps one to three. OnUpdate, OnUpdateFailed and
 * OnOpenSettings start ProcessUpdateAsync. It calls UpdateFirmwareAsync, which installs firmware
 * modules one after another and reconnects the device after each one. A success closes the popup
 * on Android or shows Updated elsewhere. A failure counts an attempt, and the third failure is
 * final. A Bluetooth message from App, after the first one, marks step three done.
 */
using CPRMeter.Constants;
using CPRMeter.Enums;
using CPRMeter.Helpers;
using CPRMeter.Models;
using CPRMeter.Services;
using CPRMeter.Services.Interfaces;
using I18NPortable;
using Zalrevel.Ble;
using Zalrevel.Ble.Constants.Enums;
using Zalrevel.Ble.Firmware;
using Zalrevel.Ble.Maintenance;
using Prism.Navigation;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Zalrevel.Ble.Abstraction;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Device = Xamarin.Forms.Device;

namespace CPRMeter.ViewModels.Popups
{
	/// <summary>
	/// Every setter raises a change notification only when the value actually changes, so assigning
	/// the same state again does not refresh the bindings.
	/// </summary>
	public class FirmwareUpdateViewModel : BaseViewModel
	{
		#region PRIVATE PARTS

		private readonly IDeviceManager _deviceManager;
		private readonly IPlatformService _platformService;
		FirmwareModule module = null;
		MaintenanceOperationState maintenanceOperationState = null;
		/// <summary>
		/// Compared with _currentAttempt, which starts at 1 and is raised after each failed run.
		/// Failures one and two give UpdateFailed; the third makes the counter 4, which is greater
		/// than 3, so it gives UpdateFinallyFailed.
		/// </summary>
		private const int MaxAttempts = 3;
		private int _currentAttempt;
		/// <summary>
		/// Counts Bluetooth notifications that ChangeBluetooth ignored; only the first one is
		/// ignored.
		/// </summary>
		private int _bluetoothChangesAttempts;
		private Zalrevel.Ble.Device _currentDevice;

		/// <summary>
		/// Holds the installer for the module being installed; it is null between modules and when
		/// no installation runs.
		/// </summary>
		private FirmwareInstallation _activeDFUFirmwareInstaller;

		public FirmwareInstallation ActiveDFUFirmwareInstaller
		{
			get => _activeDFUFirmwareInstaller;

			set
			{
				if (Equals(_activeDFUFirmwareInstaller, value))
				{
					return;
				}

				_activeDFUFirmwareInstaller = value;
				RaisePropertyChanged(() => ActiveDFUFirmwareInstaller);
			}
		}

		private int _progress;
		public int Progress
		{
			get => _progress;

			set
			{
				if (_progress == value)
				{
					return;
				}

				_progress = value;
				RaisePropertyChanged(() => Progress);
			}
		}

		private UpdateState _updateState;

		public UpdateState UpdateState
		{
			get => _updateState;

			set
			{
				if (_updateState == value)
				{
					return;
				}

				_updateState = value;
				RaisePropertyChanged(() => UpdateState);
			}
		}

		private UpdateStateSteps _updateStateSteps;

		public UpdateStateSteps UpdateStateSteps
		{
			get => _updateStateSteps;

			set
			{
				if (_updateStateSteps == value)
				{
					return;
				}

				_updateStateSteps = value;
				RaisePropertyChanged(() => UpdateStateSteps);
			}
		}

		private string _deviceName;

		public string DeviceName
		{
			get => _deviceName;

			set
			{
				// A name that differs only in letter case is treated as equal, so it is not stored
				// and raises no notification.
				if (string.Equals(_deviceName, value, StringComparison.OrdinalIgnoreCase))
				{
					return;
				}

				_deviceName = value;
				RaisePropertyChanged(() => DeviceName);
			}
		}

		private string _updateActionOne;

		public string UpdateActionOne
		{
			get => _updateActionOne;

			set
			{
				if (string.Equals(_updateActionOne, value, StringComparison.OrdinalIgnoreCase))
				{
					return;
				}

				_updateActionOne = value;
				RaisePropertyChanged(() => UpdateActionOne);
			}
		}




		private bool _isStep1Done;

		public bool IsStep1Done
		{
			get => _isStep1Done;

			set
			{
				if (_isStep1Done == value)
				{
					return;
				}

				_isStep1Done = value;
				RaisePropertyChanged(() => IsStep1Done);
			}
		}

		private bool _isStep2Done;

		public bool IsStep2Done
		{
			get => _isStep2Done;

			set
			{
				if (_isStep2Done == value)
				{
					return;
				}

				_isStep2Done = value;
				RaisePropertyChanged(() => IsStep2Done);
			}
		}
		private bool _isStep3Done;

		public bool IsStep3Done
		{
			get => _isStep3Done;

			set
			{
				if (_isStep3Done == value)
				{
					return;
				}

				_isStep3Done = value;
				RaisePropertyChanged(() => IsStep3Done);
			}
		}

		private bool _isLoading;

		public bool IsLoading
		{
			get => _isLoading;

			set
			{
				if (_isLoading == value)
				{
					return;
				}

				_isLoading = value;
				RaisePropertyChanged(() => IsLoading);
			}
		}
		#endregion

		#region COMMANDS

		public ICommand CancelCommand => SingleExecutionCommand.FromFunc(OnCancel);
		public ICommand UpdateCommand => SingleExecutionCommand.FromFunc(OnUpdate);
		public ICommand UpdateFailedCommand => SingleExecutionCommand.FromFunc(OnUpdateFailed);
		public ICommand GetHelpCommand => SingleExecutionCommand.FromFunc(OnGetHelp);
		/// <summary>
		/// The step commands only move UpdateStateSteps; they leave the IsStepNDone flags
		/// unchanged.
		/// </summary>
		public ICommand NextToStep1Command => new Command(() =>
		{
			UpdateStateSteps = UpdateStateSteps.StepOne;
		});

		public ICommand BackToIntroCommand => new Command(() =>
		{
			UpdateStateSteps = UpdateStateSteps.Intro;
		});
		public ICommand NextToStep2Command => new Command(() =>
	   {
		   UpdateStateSteps = UpdateStateSteps.StepTwo;
	   });

		public ICommand BackToStep1Command => new Command(() =>
		{
			UpdateStateSteps = UpdateStateSteps.StepOne;
		});
		public ICommand NextToStep3Command => new Command(() =>
	   {
		   UpdateStateSteps = UpdateStateSteps.StepThree;
	   });

		public ICommand BackToStep2Command => new Command(() =>
		{
			UpdateStateSteps = UpdateStateSteps.StepTwo;
		});

		/// <summary>
		/// Returns to UpdateNeeded without resetting the step or the done flags.
		/// </summary>
		public ICommand NextAfterUpdateCommand => new Command(() =>
		{
			UpdateState = UpdateState.UpdateNeeded;
		});

		public ICommand OpenSettingsCommand => SingleExecutionCommand.FromFunc(OnOpenSettings);
		public ICommand ConnectCommand => SingleExecutionCommand.FromFunc(OnConnect);
		#endregion

		#region CONSTRUCTOR

		public FirmwareUpdateViewModel(II18N strings,
									   INavigationService navigationService,
									   IPlatformService platformService,
									   IDeviceManager deviceManager) : base(strings, navigationService, platformService)
		{
			// Keeps the display awake while the popup is up; the change is posted to the main
			// thread.
			MainThread.BeginInvokeOnMainThread(() =>
			{
				DeviceDisplay.KeepScreenOn = true;
			});

			// Handled by ChangeBluetooth; the subscription is removed in Destroy.
			MessagingCenter.Subscribe<App>(
				this,
				ApplicationPreferences.IsBluetoothOn,
				ChangeBluetooth);

			IsStep1Done = false;
			IsStep2Done = false;
			IsStep3Done = false;

			_bluetoothChangesAttempts = 0;

			_platformService = platformService;
			_deviceManager = deviceManager;
			_currentAttempt = 1;
			DeviceName = Preferences.Get(ApplicationPreferences.DeviceName, string.Empty);
			// The second space-separated word of DeviceName, or the whole name when it has no space.
			UpdateActionOne = string.Format(Strings["UpdateActionOne"], DeviceName.Split(' ').ElementAtOrDefault(1) ?? DeviceName);

			AnalyticService.TrackEvent(AnalyticHelper.GetStringByKey("FirmwareUpdatePopup"), Zalrevel.Events.Models.Enums.InteractionType.VIEWED);
		}

		#endregion

		protected override void Destroy()
		{
			// Without this, later App messages would still reach this view model after it is
			// destroyed.
			MessagingCenter.Unsubscribe<App>(this, ApplicationPreferences.IsBluetoothOn);
			base.Destroy();
		}

		/// <summary>
		/// The first notification after construction only raises the counter. The counter is never
		/// reset, so the second notification and every later one sets step three done and returns
		/// to UpdateNeeded.
		/// </summary>
		private void ChangeBluetooth(App obj)
		{
			if (_bluetoothChangesAttempts < 1)
			{
				_bluetoothChangesAttempts++;
				return;
			}

			IsStep3Done = true;
			UpdateState = UpdateState.UpdateNeeded;
		}

		#region METHODS

		/// <summary>
		/// It contains no await, so it closes the popup synchronously up to the navigation inside
		/// ClosePopup.
		/// </summary>
		private async Task OnCancel()
		{
			ClosePopup(DialogResult.Cancel);
		}

		private async Task OnConnect()
		{
			ClosePopup(DialogResult.Connect);
		}

		/// <summary>
		/// When steps one and two are both done, this only opens the Bluetooth settings. Otherwise
		/// it starts the update, waits 3.8 s, marks step one done and shows Updating, then opens
		/// the settings while the update keeps running.
		/// </summary>
		private async Task OnOpenSettings()
		{
			if (IsStep1Done && IsStep2Done)
			{
				_platformService.OpenBluetoothSettings();
				return;
			}

			IsLoading = true;
			UpdateStateSteps = UpdateStateSteps.Intro;
			// Not awaited, so the delay below runs alongside it; the update's result later sets
			// UpdateState on its own.
			ProcessUpdateAsync();

			await Task.Delay(3800);
			IsStep1Done = true;
			UpdateState = UpdateState.Updating;
			_platformService.OpenBluetoothSettings();
		}

		private async Task FakeProcess()
		{
			var count = 0;
			Device.StartTimer(TimeSpan.FromMilliseconds(20), () =>
			 {
				 Progress += 1;
				 count++;
				 return Progress <= 100;
			 });

			await Task.Delay(8000);

			if (count > 100)
			{
				IsLoading = false;
				IsStep2Done = true;
				UpdateState = UpdateState.Updated;
			}
		}

		/// <summary>
		/// The help link is opened, and the click is tracked, only when the launcher reports it can
		/// open the URL.
		/// </summary>
		private async Task OnGetHelp()
		{
			if (await Launcher.CanOpenAsync(new Uri(ApplicationPreferences.HelpSiteUrl)))
			{
				AnalyticService.TrackEvent(AnalyticHelper.GetStringByKey("FirmwareUpdatePopup"), AnalyticInteractionType.HelpLinkClicked, "Open Help Site");
				await Launcher.OpenAsync(new Uri(ApplicationPreferences.HelpSiteUrl));
			}
		}

		/// <summary>
		/// On Android this goes straight to Updating. On other platforms it clears the done flags
		/// and the loading state and returns to the intro, so the user goes through the steps again
		/// while the update runs.
		/// </summary>
		private async Task OnUpdateFailed()
		{
			if (Device.RuntimePlatform == Device.Android)
			{
				UpdateState = UpdateState.Updating;
			}
			else
			{
				IsLoading = false;
				IsStep1Done = false;
				IsStep2Done = false;
				IsStep3Done = false;
				UpdateStateSteps = UpdateStateSteps.Intro;
				UpdateState = UpdateState.UpdateNeeded;
			}

			await ProcessUpdateAsync();
		}

		/// <summary>
		/// Branches like OnUpdateFailed, except that IsLoading is left as it is.
		/// </summary>
		private async Task OnUpdate()
		{
			if (Device.RuntimePlatform == Device.Android)
			{
				UpdateState = UpdateState.Updating;
			}
			else
			{
				IsStep3Done = false;
				IsStep2Done = false;
				IsStep1Done = false;
				UpdateStateSteps = UpdateStateSteps.Intro;
				UpdateState = UpdateState.UpdateNeeded;
			}

			await ProcessUpdateAsync();
		}

		private async Task ProcessUpdateAsync()
		{
			// The update goes ahead whatever the user answers to the permission request.
			await Permissions.RequestAsync<Permissions.StorageRead>();

			var isSuccess = await UpdateFirmwareAsync();

			if (isSuccess)
			{
				IsLoading = false;
				IsStep2Done = true;
				// On Android the state stays UpdateNeeded while the popup closes with Ok; on other
				// platforms it moves on to Updated.
				UpdateState = UpdateState.UpdateNeeded;

				if (Device.RuntimePlatform == Device.Android)
				{
					ClosePopup(DialogResult.Ok);
				}
				else
				{
					UpdateState = UpdateState.Updated;
				}
			}
			else
			{
				// Falls back to 0.0 when no battery level is stored; the value is used only in the
				// analytics text.
				var batteryLevel = Preferences.Get(ApplicationPreferences.BatteryLevelPercent, 0.0);
				AnalyticService.TrackEvent(AnalyticHelper.GetStringByKey("FirmwareUpdatePopup"), AnalyticInteractionType.FirmwareUpdateFailed, $"Start Firmware Update - BatteryLevelPercent {batteryLevel}");
				_currentAttempt++;
				// Waits 2 s before the failure state is shown.
				await Task.Delay(2000);
				if (_currentAttempt > MaxAttempts)
				{
					UpdateState = UpdateState.UpdateFinallyFailed;
				}
				else
				{
					UpdateState = UpdateState.UpdateFailed;
				}
			}
		}

		/// <summary>
		/// Subscribers get the result through the "DialogResult" message before navigation goes
		/// back; callers cannot await this async void method.
		/// </summary>
		private async void ClosePopup(DialogResult result)
		{
			MessagingCenter.Send(this, "DialogResult", result);

			await NavigationService.GoBackAsync();
		}

		/// <summary>
		/// Returns true only if at least one module was installed and the device reconnected
		/// afterwards. Any exception, including a missing installer, ends the loop and fails the
		/// whole update, even when earlier modules went in.
		/// </summary>
		private async Task<bool> UpdateFirmwareAsync()
		{
			// The package list is rebuilt on every run, so earlier runs add no duplicates.
			FirmwarePackages.Clear();
			var device = _deviceManager.GetDevice();

			// Looks the device up by the Id that the device manager holds and waits for the
			// scanner to report it.
			var currentDevice = await Scanner.Instance.WaitForDeviceToAppearAsync(device.Id, -1);
			// Keeps only the latest packages whose compatible types include this device's type;
			// concatenating an empty sequence adds nothing.
			FirmwarePackages.Add(Zalrevel.Ble.Firmware.CprMeters.Packages.Latest
				.Concat(Enumerable.Empty<ZalrevelFirmwarePackage>())
				.Where(x => x.CompatibleDeviceTypes.Contains(currentDevice.DeviceType))
				.ToArray());

			ActiveDFUFirmwareInstaller = null;

			var isUpdated = false;
			// Read before the loop so that FirmwareUpdateState reflects the device as it is now.
			await currentDevice.ReadFirmwareInformationAsync();

			try
			{
				// After each reconnect, currentDevice is the newly found object, so the loop
				// condition is checked against the device's state after that install.
				while (currentDevice.FirmwareUpdateState == Zalrevel.Ble.Constants.Enums.FirmwareUpdateState.UpdateNeeded || currentDevice.FirmwareUpdateState == Zalrevel.Ble.Constants.Enums.FirmwareUpdateState.UpdateAvailable)
				{
					FirmwareModule nextModuleToUpdate;
					try
					{
						nextModuleToUpdate = currentDevice.GetNextModuleToUpdate();

						// Nothing more can be installed while the next module has no update
						// available, so the loop ends.
						if (nextModuleToUpdate.IsUpdateAvailable != true)
						{
							break;
						}

						ActiveDFUFirmwareInstaller = FirmwareInstallation.ForModule(nextModuleToUpdate);
						if (ActiveDFUFirmwareInstaller == null)
						{
							throw new Exception($"No firmware installer implemented for device {nextModuleToUpdate.DeviceType}");
						}
						// The bound Progress follows the transfer, from 0 on each attempt.
						Progress = 0;
						// The handler is added to the installer created in this pass, so Progress
						// follows the module being installed now.
						ActiveDFUFirmwareInstaller.DfuInstallation.ProgressChanged += (sender, percent) => Progress = percent;

						await currentDevice.RunFirmwareInstallationAsync(ActiveDFUFirmwareInstaller);
						// Waiting for the DFU task makes the reconnect start only after the
						// transfer has ended. An installation of another type makes the cast
						// throw, which the outer catch turns into failure.
						await ((Zalrevel.Dfu.SharedDfuInstallation)ActiveDFUFirmwareInstaller.DfuInstallation).Task;

						currentDevice = await ReconnectAsync(currentDevice.Id);
						if (currentDevice == null)
						{
							// If the device does not come back, the loop stops with
							// isUpdated still showing whether an earlier module was
							// installed.
							break;
						}

						isUpdated = true;
					}

					finally
					{
						// Runs after a success, a break or an exception alike, so no stale
						// installer stays bound to the view.
						if (ActiveDFUFirmwareInstaller != null)
						{
							ActiveDFUFirmwareInstaller = null;
						}
					}
				}
			}
			catch (Exception)
			{
				// The caller reports and logs the failure.
				isUpdated = false;
			}

			return isUpdated;
		}

		/// <summary>
		/// Returns null only when the scanner reports no device. Connection errors are swallowed in
		/// ConnectDeviceAsync, so the device is returned even when the connect failed.
		/// </summary>
		private async Task<Zalrevel.Ble.Device> ReconnectAsync(string deviceBluetoothAddress)
		{
			var device = await Scanner.Instance.WaitForDeviceToAppearAsync(deviceBluetoothAddress, -1);

			if (device == null)
			{
				return null;
			}

			await ConnectDeviceAsync(device);

			return device;
		}

		/// <summary>
		/// Any exception from ConnectAsync is swallowed here, so the caller continues as if the
		/// connect had succeeded.
		/// </summary>
		private async Task ConnectDeviceAsync(IDevice device)
		{
			try
			{
				await device.ConnectAsync();
			}
			catch (Exception)
			{
				// ignored
			}
		}

		#endregion

	}
}
