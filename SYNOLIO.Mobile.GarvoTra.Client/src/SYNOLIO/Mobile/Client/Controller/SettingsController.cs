/*
 * Runs the settings screen: it loads settings through a configuration helper, shows them in an
 * attached view, and writes edited values back into the live configuration object by reflection.
 * AttachView wires the view's Save and UnlockSettings callbacks and loads a restricted list once,
 * OnUnlockSettings swaps in a wider list, and OnActivated pushes the current list and the paired
 * Bluetooth device names to the view. The printer name and address settings are kept consistent
 * through PairedDevices: the name is derived from the stored address on activation, and the
 * address from the chosen name on save. Saving converts each value to its property's type,
 * persists through the helper, reinitialises the application and closes the screen. Closing opens
 * the demo configuration controller when demo features were off at first activation and the
 * setting now reads true.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client.Broadcast.Bluetooth;
using SYNOLIO.Mobile.Client.Broadcast.Controller;
using SYNOLIO.Mobile.Client.Configuration;
using SYNOLIO.Mobile.Client.View;
using SYNOLIO.Mobile.Entity;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace SYNOLIO.Mobile.Client.Controller
{
	/// <summary>
	/// Concrete controller that closes the generic base over ISettingsView and passes its
	/// dependencies straight through.
	/// </summary>
	public class SettingsController : SettingsController<ISettingsView>
	{
		public SettingsController(IBroadcastController broadcastController, IToaster toaster, IConfigurationHelper<GroupedConfigurationSetting> configHelper = null) : base(broadcastController, toaster, configHelper)
		{
		}
	}

	/// <summary>
	/// Generic base so that derived controllers can work with a more specific view type that still
	/// implements ISettingsView.
	/// </summary>
	public abstract class SettingsController<T> : Controller<T> where T : ISettingsView
	{
		/// <summary>
		/// Source of the setting list and target of UpdateSetting, Load and Save; when no helper is
		/// passed in, the constructor supplies a SettingConfigurationHelper.
		/// </summary>
		private readonly IConfigurationHelper<GroupedConfigurationSetting> configHelper;
		/// <summary>
		/// Captured once in OnFirstActivated and compared in OnClosed, so only a change from off to
		/// on within this controller's life opens the demo configuration screen.
		/// </summary>
		private bool isDemoModeActivatedOnFirstActivation = false;
		private bool isSettingsUnlocked = false;

		protected IList<GroupedConfigurationSetting> Settings { get; set; }
		protected IList<BluetoothDevice> PairedDevices { get; set; }

		public bool IsSettingsUnlocked { get => isSettingsUnlocked; set => isSettingsUnlocked = value; }

		protected SettingsController(IBroadcastController broadcastController, IToaster toaster, IConfigurationHelper<GroupedConfigurationSetting> configHelper = null) : base(broadcastController, toaster)
		{
			this.configHelper = configHelper ?? new SettingConfigurationHelper();
		}

		public override void AttachView(T view)
		{
			base.AttachView(view);
			// Binds the view's callbacks to this controller, so the view's save and unlock actions
			// reach OnSave and OnUnlockSettings.
			view.Save = OnSave;
			view.UnlockSettings = OnUnlockSettings;

			// Until the password is given, only the settings that are neither hidden nor password protected are listed.
			if (Settings == null)
			{
				// Settings is filled only when it is still null, so attaching a view again keeps
				// the current list, including one widened by unlocking.
				configHelper.Load();
				Settings = configHelper.GetSettings().Where(s => s.State != SettingStatus.Hidden && !s.IsPasswordProtected).OrderBy(s => s.Name).ToList();
			}
		}

		/// <summary>
		/// Replaces Name and Description with localized resource strings for each known key;
		/// settings with any other key keep the text they already have. In this class it runs only
		/// after unlocking, and the list was already sorted by Name, so the order follows the names
		/// from before localization.
		/// </summary>
		protected virtual void Localize()
		{
			foreach (var setting in Settings)
			{
				switch (setting.Key)
				{
					case "ApplicationName": setting.Name = Resources.strings.ApplicationName; setting.Description = Resources.strings.ApplicationName_Description; break;
					case "ApplicationImage": setting.Name = Resources.strings.ApplicationImage; setting.Description = Resources.strings.ApplicationImage_Description; break;
					case "ServerAddress": setting.Name = Resources.strings.ServerAddress; setting.Description = Resources.strings.ServerAddress_Description; break;
					case "PersistentStoragePath": setting.Name = Resources.strings.PersistentStoragePath; setting.Description = Resources.strings.PersistentStoragePath_Description; break;
					case "LogFilePath": setting.Name = Resources.strings.LogFilePath; setting.Description = Resources.strings.LogFilePath_Description; break;
					case "MaxLoginAttempts": setting.Name = Resources.strings.MaxLoginAttempts; setting.Description = Resources.strings.MaxLoginAttempts_Description; break;
					case "IsDemoFeaturesActive": setting.Name = Resources.strings.IsDemoFeaturesActive; setting.Description = Resources.strings.IsDemoFeaturesActive_Description; break;
					case "IsQuickCompleteJobEnabled": setting.Name = Resources.strings.IsQuickCompleteJobEnabled; setting.Description = Resources.strings.IsQuickCompleteJobEnabled_Description; break;
					case "ShowPaymentInfoOnMobile": setting.Name = Resources.strings.ShowPaymentInfoOnMobile; setting.Description = Resources.strings.ShowPaymentInfoOnMobile_Description; break;
					case "IsYardLocationMandatory": setting.Name = Resources.strings.IsYardLocationMandatory; setting.Description = Resources.strings.IsYardLocationMandatory_Description; break;
					case "IsMobileDisposalTicketNumberMandatory": setting.Name = Resources.strings.IsMobileDisposalTicketNumberMandatory; setting.Description = Resources.strings.IsMobileDisposalTicketNumberMandatory_Description; break;
					case "DeviceLocation_General_UpdateFrequencyInMilliseconds": setting.Name = Resources.strings.DeviceLocation_General_UpdateFrequencyInMilliseconds; setting.Description = Resources.strings.DeviceLocation_General_UpdateFrequencyInMilliseconds_Description; break;
					case "StopListStorageLocation": setting.Name = Resources.strings.StopListStorageLocation; setting.Description = Resources.strings.StopListStorageLocation_Description; break;
					case "DeviceLocation_SpeedTracking_Enabled": setting.Name = Resources.strings.DeviceLocation_SpeedTracking_Enabled; setting.Description = Resources.strings.DeviceLocation_SpeedTracking_Enabled_Description; break;
					case "DeviceLocation_SpeedTracking_MinSpeedInMetresForDisabledUI": setting.Name = Resources.strings.DeviceLocation_SpeedTracking_MinSpeedInMetresForDisabledUI; setting.Description = Resources.strings.DeviceLocation_SpeedTracking_MinSpeedInMetresForDisabledUI_Description; break;
					case "DeviceLocation_ValidLocationAgeInMilliseconds": setting.Name = Resources.strings.DeviceLocation_ValidLocationAgeInMilliseconds; setting.Description = Resources.strings.DeviceLocation_ValidLocationAgeInMilliseconds_Description; break;
					case "DeviceLocation_VehicleTrail_Enabled": setting.Name = Resources.strings.DeviceLocation_VehicleTrail_Enabled; setting.Description = Resources.strings.DeviceLocation_VehicleTrail_Enabled_Description; break;
					case "DeviceLocation_VehicleTrail_FrequencyInMilliseconds": setting.Name = Resources.strings.DeviceLocation_VehicleTrail_FrequencyInMilliseconds; setting.Description = Resources.strings.DeviceLocation_VehicleTrail_FrequencyInMilliseconds_Description; break;
					case "PollingPeriod": setting.Name = Resources.strings.PollingPeriod; setting.Description = Resources.strings.PollingPeriod_Description; break;
					case "SnoozePeriod": setting.Name = Resources.strings.SnoozePeriod; setting.Description = Resources.strings.SnoozePeriod_Description; break;
					case "LoginTimeout": setting.Name = Resources.strings.LoginTimeout; setting.Description = Resources.strings.LoginTimeout_Description; break;
					case "RegisterDeviceTimeout": setting.Name = Resources.strings.RegisterDeviceTimeout; setting.Description = Resources.strings.RegisterDeviceTimeout_Description; break;
					case "EntityDownloadTimeout": setting.Name = Resources.strings.EntityDownloadTimeout; setting.Description = Resources.strings.EntityDownloadTimeout_Description; break;
					// The description reuses the EntityDownloadTimeout resource rather than a
					// RouteEntityDownloadTimeout one.
					case "RouteEntityDownloadTimeout": setting.Name = Resources.strings.RouteEntityDownloadTimeout; setting.Description = Resources.strings.EntityDownloadTimeout_Description; break;
					case "EntityUploadTimeout": setting.Name = Resources.strings.EntityUploadTimeout; setting.Description = Resources.strings.EntityUploadTimeout_Description; break;
					case "SendOutboundItemsIndividually": setting.Name = SYNOLIO.Mobile.Client.Resources.strings.SendOutboundItemsIndividually; setting.Description = SYNOLIO.Mobile.Client.Resources.strings.SendOutboundItemsIndividually_Description; break;
					case "EntitySendFailResendInterval": setting.Name = SYNOLIO.Mobile.Client.Resources.strings.EntitySendFailResendInterval; setting.Description = SYNOLIO.Mobile.Client.Resources.strings.EntitySendFailResendInterval_Description; break;
					case "EntitySendFailMaxResendLimit": setting.Name = SYNOLIO.Mobile.Client.Resources.strings.EntitySendFailMaxResendLimit; setting.Description = SYNOLIO.Mobile.Client.Resources.strings.EntitySendFailMaxResendLimit_Description; break;
				}
			}
		}

		/// <summary>
		/// This is provided so that the Demo Configuration Controller can be replaced by another implementation.
		/// </summary>
		protected virtual Type GetDemoConfigurationControllerType() => typeof(DemoConfigurationController);

		protected override void OnFirstActivated(object sender, System.EventArgs e)
		{
			base.OnFirstActivated(sender, e);
			// Records whether demo features were on when the screen first opened; OnClosed
			// compares the saved setting against this value.
			isDemoModeActivatedOnFirstActivation = ApplicationManager.Instance.GetConfiguration().IsDemoFeaturesActive;
		}

		protected override void OnActivated(object sender, System.EventArgs e)
		{
			base.OnActivated(sender, e);

			// Replaces PairedDevices with the list the message handler passes to the callback; the
			// steps below read PairedDevices.
			RefreshBluetoothDevices();
			// Derives the printer name from the stored address before the list is sent to the
			// view, so the view shows a device name.
			UpdateBluetoothPrinterDeviceName();

			View.SetSettings(Settings);
			View.SetIsSettingsLocked(IsSettingsUnlocked);

			List<string> deviceNames = PairedDevices.Select(x => x.Name).ToList();
			// The placeholder sits at index 0, so each device shifts one place: with two paired
			// devices, entry 1 is PairedDevices[0] and entry 2 is PairedDevices[1].
			deviceNames.Insert(0, "Select a Device...");
			View.SetBluetoothDevices(deviceNames);
		}

		protected override void OnClosed(object sender, System.EventArgs e)
		{
			var demoModeSetting = Settings.FirstOrDefault(s => s.Key == nameof(IConfigurationCollection.IsDemoFeaturesActive));

			// Compares in lower case, so "True" and "TRUE" also count as on; nothing is shown when
			// demo mode was already on at first activation or the setting is not in the list.
			if (!isDemoModeActivatedOnFirstActivation && demoModeSetting != null && demoModeSetting.Value.ToLower() == "true")
			{
				// The message names the parent controller as its sender when there is one,
				// otherwise this controller.
				var senderController = Parent ?? this;
				Broadcast(new ShowControllerMessage(senderController, GetDemoConfigurationControllerType()));
			}

			base.OnClosed(sender, e);
		}

		private void OnSave()
		{
			// The list from the view becomes the controller's list, so the steps below work on the
			// edited values.
			Settings = View.GetSettings();

			// Runs before the reflection loop so the address derived from the chosen device name
			// is among the values written below.
			UpdateBluetoothPrinterDeviceAddress();

			var configurationCollection = ApplicationManager.Instance.GetConfiguration();
			var properties = configurationCollection.GetType().GetProperties();

			foreach (var setting in Settings)
			{
				// Matches a setting to a property by exact name; settings with no matching
				// property are skipped.
				var settingProperty = properties.FirstOrDefault(p => p.Name == setting.Key);

				if (settingProperty != null)
				{
					var value = setting.Value;

					if (setting.Key == "IsFixedMountDevice")
					{
						// The old value is read before the property is written further down, so it
						// still holds the stored value. If the flag changes, the camera setting on
						// the helper's collection is set to match it.
						var oldValue = bool.Parse(settingProperty.GetValue(configurationCollection).ToString());
						var newValue = bool.Parse(setting.Value);

						if (oldValue != newValue)
						{
							configHelper.ConfigurationCollection.IsCollectionViewCameraEnabled = newValue;
						}                        
					}

					// bool.Parse throws on text other than true or false in any letter case. An
					// exception here leaves properties set earlier in the loop changed, and the
					// helper's Load and Save and the reinitialisation are never reached.
					if (settingProperty.PropertyType.Equals(typeof(bool)))
					{
						settingProperty.SetValue(configurationCollection, bool.Parse(value));
					}
					else if (settingProperty.PropertyType.Equals(typeof(short)))
					{
						short shortValue;
						if (short.TryParse(value, out shortValue))
						{
							settingProperty.SetValue(configurationCollection, shortValue);
						}
						else
						{
							// A value that fails to parse stores the type's maximum: "40000" is
							// above 32767, so TryParse fails and short.MaxValue (32767) is stored.
							// The int, long, decimal, double and char branches below follow the
							// same rule.
							settingProperty.SetValue(configurationCollection, short.MaxValue);
						}
					}
					else if (settingProperty.PropertyType.Equals(typeof(int)))
					{
						int intValue;
						if (int.TryParse(value, out intValue))
						{
							settingProperty.SetValue(configurationCollection, intValue);
						}
						else
						{
							settingProperty.SetValue(configurationCollection, int.MaxValue);
						}
					}
					else if (settingProperty.PropertyType.Equals(typeof(long)))
					{
						long longValue;
						if (long.TryParse(value, out longValue))
						{
							settingProperty.SetValue(configurationCollection, longValue);
						}
						else
						{
							settingProperty.SetValue(configurationCollection, long.MaxValue);
						}
					}
					else if (settingProperty.PropertyType.Equals(typeof(decimal)))
					{
						decimal decimalValue;
						// The en-US culture is used whatever the device culture is, so "1,234.5"
						// parses as 1234.5, and NumberStyles.Any also accepts signs, currency
						// symbols and exponents.
						if (decimal.TryParse(value, NumberStyles.Any, CultureInfo.GetCultureInfo("en-US"), out decimalValue))
						{
							settingProperty.SetValue(configurationCollection, decimalValue);
						}
						else
						{
							settingProperty.SetValue(configurationCollection, decimal.MaxValue);
						}
					}
					else if (settingProperty.PropertyType.Equals(typeof(double)))
					{
						double doubleValue;
						if (double.TryParse(value, NumberStyles.Any, CultureInfo.GetCultureInfo("en-US"), out doubleValue))
						{
							settingProperty.SetValue(configurationCollection, doubleValue);
						}
						else
						{
							settingProperty.SetValue(configurationCollection, double.MaxValue);
						}
					}
					else if (settingProperty.PropertyType.Equals(typeof(char)))
					{
						char charValue;
						// char.TryParse succeeds only for a string of exactly one character; an
						// empty or longer value stores char.MaxValue.
						if (char.TryParse(value, out charValue))
						{
							settingProperty.SetValue(configurationCollection, charValue);
						}
						else
						{
							settingProperty.SetValue(configurationCollection, char.MaxValue);
						}
					}
					else if (settingProperty.PropertyType.Equals(typeof(string)))
					{
						settingProperty.SetValue(configurationCollection, value);
					}
					else if (settingProperty.PropertyType.Equals(typeof(TimeSpan)))
					{
						// Unlike the numeric branches, this has no fallback, and text that
						// TimeSpan.Parse rejects throws out of OnSave.
						settingProperty.SetValue(configurationCollection, TimeSpan.Parse(value));
					}
					else if (settingProperty.PropertyType.IsEnum)
					{
						settingProperty.SetValue(configurationCollection, EnumHelper.GetEnumFromString(settingProperty.PropertyType.AssemblyQualifiedName, value));
					}
					else
					{
						// Any property type not handled above stops the save with a
						// ConfigurationException that names the type and the property.
						throw new ConfigurationException("Unexpected configuration property type of " + settingProperty.PropertyType.FullName + " for property " + settingProperty.Name);
					}
				}
			}

			// After the properties are written, the helper is loaded and saved, the application is
			// reinitialised and the screen is closed, in that order.
			configHelper.Load();
			configHelper.Save();
			ApplicationManager.Reinitialise();

			Close();
		}

		private void OnUnlockSettings()
		{
			// Unlike the list in AttachView, this one keeps password-protected settings and drops
			// only hidden ones.
			Settings = configHelper.GetSettings().Where(s => s.State != SettingStatus.Hidden).OrderBy(s => s.Name).ToList();
			Localize();
			View.SetSettings(Settings);
			IsSettingsUnlocked = true;
			// The view is sent the new list and then the updated unlock flag.
			View.SetIsSettingsLocked(IsSettingsUnlocked);
		}

		private bool HasBluetoothPrinterSettings()
		{
			bool hasSettings = false;
			// Both printer settings must be in the current list, so the checks in the two update
			// methods are skipped whenever the list lacks either key.
			var bluetoothPrinterDeviceSetting = Settings.FirstOrDefault(s => s.Key == nameof(IConfigurationCollection.BluetoothPrinterDevice));
			var bluetoothPrinterDeviceAddressSetting = Settings.FirstOrDefault(s => s.Key == nameof(IConfigurationCollection.BluetoothPrinterDeviceAddress));

			if ((bluetoothPrinterDeviceSetting != null) && (bluetoothPrinterDeviceAddressSetting != null))
			{
				hasSettings = true;
            }

			return hasSettings;
        }

		private void UpdateBluetoothPrinterDeviceName()
		{
            if (HasBluetoothPrinterSettings())
            {
				var bluetoothPrinterDeviceSetting = Settings.FirstOrDefault(s => s.Key == nameof(IConfigurationCollection.BluetoothPrinterDevice));
				var bluetoothPrinterDeviceAddressSetting = Settings.FirstOrDefault(s => s.Key == nameof(IConfigurationCollection.BluetoothPrinterDeviceAddress));

				// If no paired device has the stored address, the name becomes an empty string.
				// The changed setting is passed to the helper through UpdateSetting.
				bluetoothPrinterDeviceSetting.Value = GetDeviceNameByAddress(bluetoothPrinterDeviceAddressSetting.Value);
				configHelper.UpdateSetting(bluetoothPrinterDeviceSetting);
            }
		}

		private void UpdateBluetoothPrinterDeviceAddress()
		{
			if (HasBluetoothPrinterSettings())
            {
				var bluetoothPrinterDeviceAddressSetting = Settings.FirstOrDefault(s => s.Key == nameof(IConfigurationCollection.BluetoothPrinterDeviceAddress));
				var bluetoothPrinterDeviceSetting = Settings.FirstOrDefault(s => s.Key == nameof(IConfigurationCollection.BluetoothPrinterDevice));
				// A blank name leaves the stored address unchanged. A name that matches no paired
				// device, such as the placeholder entry, sets the address to an empty string.
				if(!string.IsNullOrWhiteSpace(bluetoothPrinterDeviceSetting.Value))
                {
					bluetoothPrinterDeviceAddressSetting.Value = GetDeviceAddressByName(bluetoothPrinterDeviceSetting.Value);
					configHelper.UpdateSetting(bluetoothPrinterDeviceAddressSetting);
                }
			}
		}

		private void RefreshBluetoothDevices()
		{
			// The callback is the only place in this class that assigns PairedDevices.
			Broadcast(new GetPairedDevicesMessage(this, pairedDevices =>
			{
				PairedDevices = pairedDevices;
			}));
		}

		/// <summary>
		/// Returns the address of the first paired device whose name equals deviceName, using an
		/// exact, case-sensitive comparison, or an empty string if none matches; when two devices
		/// share a name, the first one wins.
		/// </summary>
		private string GetDeviceAddressByName(string deviceName)
        {
			var deviceAddress = string.Empty;
			foreach(var pairedDevice in PairedDevices)
            {
                if (pairedDevice.Name == deviceName)
                {
					deviceAddress = pairedDevice.Address;
					break;
                }
            }

			return deviceAddress;
        }

		/// <summary>
		/// Mirror of GetDeviceAddressByName: returns the name of the first paired device with this
		/// address, or an empty string if none matches.
		/// </summary>
		private string GetDeviceNameByAddress(string deviceAddress)
		{
			var deviceName = string.Empty;
			foreach (var pairedDevice in PairedDevices)
			{
				if (pairedDevice.Address == deviceAddress)
				{
					deviceName = pairedDevice.Name;
					break;
				}
			}

			return deviceName;
		}
	}
}
