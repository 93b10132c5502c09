/*
 * Gives the shared settings screen this app's own labels. After the base controller attaches a
 * view, Localize runs the shared wording first. It then walks the inherited Settings list and, for
 * each setting whose Key equals a member name of the configuration collection, assigns Name and
 * Description from this app's resource strings. The items are edited in place, the list itself is
 * left unchanged, and values are never read or written. A Key with no matching case, including a
 * null Key, keeps the wording the base gave it. A separate override tells the base which type to
 * use for demo configuration.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.GarvoTra.Client.Resources;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Controller;
using SYNOLIO.Mobile.Client.Resources;
using SYNOLIO.Mobile.Client.View;
using SYNOLIO.Mobile.Entity;
using System;
using System.ComponentModel;
using ConfigurationSettings = SYNOLIO.Mobile.GarvoTra.Client.GarvoTraConfigurationCollection;

namespace SYNOLIO.Mobile.GarvoTra.Client
{
    /// <summary>
    /// Settings controller for this app. It relies on the shared SettingsController to build the
    /// Settings list. This class only replaces the display name and description of known keys with
    /// strings from this app's own resource file, and names the demo configuration controller.
    /// </summary>
    public class GarvoTraSettingsController : SettingsController
    {
        /// <summary>
        /// The configuration helper is handed on to the base, which loads and saves the settings through it.
        /// </summary>
        public GarvoTraSettingsController(IBroadcastController broadcastController, IToaster toaster, SYNOLIO.Mobile.Client.Configuration.IConfigurationHelper<GroupedConfigurationSetting> configHelper) : base(broadcastController, toaster, configHelper)
        {
        }

        /// <summary>
        /// Attaching a view re-runs localization after the base attach. Names and descriptions are
        /// then set again each time a view is attached, not only once per controller.
        /// </summary>
        public override void AttachView(ISettingsView viewType)
        {
            // The base attach must come first. The loop below works over this.Settings, so any
            // list the base fills or replaces during attach has to be in place before localization
            // reads it.
            base.AttachView(viewType);

            // Localize these settings

            this.Localize();
        }

        /// <summary>
        /// Applies this app's wording on top of the shared wording. Because the base runs first,
        /// any key matched below ends up with this app's text. Keys with no case keep whatever the
        /// base assigned.
        /// </summary>
        protected override void Localize()
        {
            // Must stay before the switch. Moving it after would let the shared strings overwrite
            // this app's strings for every key the base also handles.
            base.Localize();

            // Settings are changed in place, and the collection itself is not altered during the
            // loop. An empty list makes this a no-op. Each setting is matched on Key alone, so a
            // duplicate key receives the same name and description each time.
            foreach (GroupedConfigurationSetting setting in this.Settings)
            {
                // Keys are compared against nameof() of ConfigurationSettings members, a plain
                // ordinal string match. Renaming a property on ConfigurationSettings changes both
                // sides together. A setting whose Key was produced some other way must match the
                // member name exactly, case included, or it drops to the implicit default and
                // keeps the base text.
                switch (setting.Key)
                {
                    // Each case sets Name and Description from resource entries that usually share
                    // the key's name, with "_Description" added for the description. Adding a
                    // setting here needs both resource entries, or the reference will not compile.
                    case nameof(ConfigurationSettings.DefaultSelectedTab):
                        // Both assignments overwrite whatever base.Localize left on this setting
                        // object. nameof is resolved at compile time to a constant string, so the
                        // ConfigurationSettings alias only supplies member names here: no
                        // collection instance is created or read to work out a key.
                        setting.Name = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.DefaultSelectedTab;
                        // Name and Description are set independently of each other. That is why a
                        // case can pair a name and a description from differently named resource
                        // entries, as several cases further down do. The full namespace on each
                        // reference ties the lookup to this app's strings class, whatever other
                        // types the imported namespaces hold.
                        setting.Description = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.DefaultSelectedTab_Description;
                        // C# does not allow control to fall through from a non-empty case, so
                        // every break here is required. Dropping one stops compilation rather than
                        // letting the next case overwrite this setting's text.
                        break;
                    // Only the label text changes here. Whether units are shown as imperial
                    // depends on code that reads this setting's value, and Localize never reads
                    // any setting's value.
                    case nameof(ConfigurationSettings.IsUnitsDisplayedAsImperial):
                        setting.Name = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.IsUnitsDisplayedAsImperial;
                        setting.Description = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.IsUnitsDisplayedAsImperial_Description;
                        break;
                    // Case order has no effect on matching, because a string switch picks the one
                    // label equal to Key. The grouping of cases only helps reading. For example,
                    // Key "DefaultAddressBookSearchProximityRadius" reaches this case wherever it
                    // sits in the list.
                    case nameof(ConfigurationSettings.DefaultAddressBookSearchProximityRadius):
                        setting.Name = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.DefaultAddressBookSearchProximityRadius;
                        setting.Description = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.DefaultAddressBookSearchProximityRadius_Description;
                        break;
                    // Matching compares the whole key, ordinally. Key
                    // "CollectionSchedulesByVehicle" lands here. The same text in another casing,
                    // or with a trailing space, matches nothing and keeps the base wording.
                    case nameof(ConfigurationSettings.CollectionSchedulesByVehicle):
                        setting.Name = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.CollectionSchedulesByVehicle;
                        setting.Description = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.CollectionSchedulesByVehicle_Description;
                        break;
                    // Each case label has to be a distinct constant, so writing the same nameof
                    // twice is a compile error. This switch can therefore never hand one key two
                    // competing labels.
                    case nameof(ConfigurationSettings.PersistentVehicleChecks):
                        setting.Name = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.PersistentVehicleChecks;
                        setting.Description = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.PersistentVehicleChecks_Description;
                        break;
                    // This case labels the image-capture flag and nothing more. How images are
                    // captured is not set or read in this method.
                    case nameof(ConfigurationSettings.IsHighQualityImageCaptureEnabled):
                        setting.Name = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.IsHighQualityImageCaptureEnabled;
                        setting.Description = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.IsHighQualityImageCaptureEnabled_Description;
                        break;
                    // Only what the Settings screen shows next to this key changes. The hint value
                    // the setting holds passes through unchanged.
                    case nameof(ConfigurationSettings.RefuelEventsUnitOfMeasureHint):
                        setting.Name = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.RefuelEventsUnitOfMeasureHint;
                        setting.Description = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.RefuelEventsUnitOfMeasureHint_Description;
                        break;
                    // The unit in this key comes only from the member name. No conversion or range
                    // check on the distance happens in this switch.
                    case nameof(ConfigurationSettings.VehicleIdleDistanceInMetres):
                        setting.Name = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.VehicleIdleDistanceInMetres;
                        setting.Description = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.VehicleIdleDistanceInMetres_Description;
                        break;
                    // This key and the next one, BluetoothBarcodeDeviceEnabled, are separate.
                    // Matching compares whole strings, so Key "BluetoothBarcodeDeviceEnabled"
                    // never stops at this shorter label even though it starts with it.
                    case nameof(ConfigurationSettings.BluetoothBarcodeDevice):
                        setting.Name = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.BluetoothBarcodeDevice;
                        setting.Description = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.BluetoothBarcodeDevice_Description;
                        break;
                    // The enabled flag gets its own pair of resource strings. Its label is not
                    // built from the device entry above and does not depend on whether that entry
                    // is present in the list.
                    case nameof(ConfigurationSettings.BluetoothBarcodeDeviceEnabled):
                        setting.Name = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.BluetoothBarcodeDeviceEnabled;
                        setting.Description = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.BluetoothBarcodeDeviceEnabled_Description;
                        break;
                    // The printer is described by three keys: device, address and type. Each is
                    // matched on its own, so a list holding only some of them still gets those
                    // labelled, and the missing ones are simply never visited.
                    case nameof(ConfigurationSettings.BluetoothPrinterDevice):
                        setting.Name = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.BluetoothPrinterDevice;
                        setting.Description = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.BluetoothPrinterDevice_Description;
                        break;
                    // Only the address's label and help text are assigned. Any address stored in
                    // the setting's value stays as the base loaded it.
                    case nameof(ConfigurationSettings.BluetoothPrinterDeviceAddress):
                        setting.Name = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.BluetoothPrinterDeviceAddress;
                        setting.Description = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.BluetoothPrinterDeviceAddress_Description;
                        break;
                    // As with the printer address, this case does not read the printer type value.
                    // It only supplies wording for the type entry.
                    case nameof(ConfigurationSettings.BluetoothPrinterDeviceType):
                        setting.Name = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.BluetoothPrinterDeviceType;
                        setting.Description = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.BluetoothPrinterDeviceType_Description;
                        break;
                    // The RFID device and its type case are split by the
                    // DefaultSentQueueArchiveInDays case. Their position in the switch makes no
                    // difference to which case runs for either key.
                    case nameof(ConfigurationSettings.BluetoothRFIDDevice):
                        setting.Name = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.BluetoothRFIDDevice;
                        setting.Description = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.BluetoothRFIDDevice_Description;
                        break;
                    // A day-count setting placed among the device cases. It receives only its own
                    // name and description. A zero or negative count is neither checked nor
                    // reflected in the label.
                    case nameof(ConfigurationSettings.DefaultSentQueueArchiveInDays):
                        setting.Name = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.DefaultSentQueueArchiveInDays;
                        setting.Description = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.DefaultSentQueueArchiveInDays_Description;
                        break;
                    // The type entry for the RFID device is matched independently of the device
                    // entry two cases above. Each needs its own resource pair.
                    case nameof(ConfigurationSettings.BluetoothRFIDDeviceType):
                        setting.Name = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.BluetoothRFIDDeviceType;
                        setting.Description = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.BluetoothRFIDDeviceType_Description;
                        break;
                    // This case and the four after it label options for handling tag values.
                    // Localize applies none of these transformations to any tag. It only names
                    // them for display.
                    case nameof(ConfigurationSettings.ChangeFdxToBdeStandard):
                        setting.Name = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.ChangeFdxToBdeStandard;
                        setting.Description = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.ChangeFdxToBdeStandard_Description;
                        break;
                    // The trailing 00 is part of both the member name and the resource entry
                    // names. It has to match character for character on both sides.
                    case nameof(ConfigurationSettings.StripLeading00):
                        setting.Name = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.StripLeading00;
                        setting.Description = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.StripLeading00_Description;
                        break;
                    // ReverseNibbleOrder here and ChangeNibbleBitOrder below are different keys
                    // with different resource entries, even though their names are close. Each
                    // gets only its own text.
                    case nameof(ConfigurationSettings.ReverseNibbleOrder):
                        setting.Name = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.ReverseNibbleOrder;
                        setting.Description = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.ReverseNibbleOrder_Description;
                        break;
                    // Any length the user chooses lives in the setting's value. This case neither
                    // reads it nor limits it.
                    case nameof(ConfigurationSettings.TruncateTagToLength):
                        setting.Name = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.TruncateTagToLength;
                        setting.Description = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.TruncateTagToLength_Description;
                        break;
                    // Conversion of tags is not done here. Only the option's label and description
                    // are assigned.
                    case nameof(ConfigurationSettings.ConvertTagToDecimal):
                        setting.Name = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.ConvertTagToDecimal;
                        setting.Description = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.ConvertTagToDecimal_Description;
                        break;
                    // This is the last of the tag-handling cases. Keys outside this group are
                    // unaffected by it.
                    case nameof(ConfigurationSettings.ChangeNibbleBitOrder):
                        setting.Name = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.ChangeNibbleBitOrder;
                        setting.Description = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.ChangeNibbleBitOrder_Description;
                        break;

                    // The resource names here are spelled differently from the setting key. The
                    // switch key comes from ConfigurationSettings, while the text comes from the
                    // resource entries exactly as named in the resource file.
                    case nameof(ConfigurationSettings.IsSchedulesEnabled):
                        setting.Name = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.IsSchdulesEnabled;
                        setting.Description = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.IsSchdulesEnabled_Description;
                        break;
                    // The usual pairing applies here: both resource entries carry exactly the
                    // key's name, with _Description added for the description.
                    case nameof(ConfigurationSettings.IsRouteStartBeforeDownload):
                        setting.Name = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.IsRouteStartBeforeDownload;
                        setting.Description = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.IsRouteStartBeforeDownload_Description;
                        break;
                    // "Syncronize" is spelled the same way in the key and in both resource entry
                    // names. nameof and the resource properties therefore line up exactly as
                    // written.
                    case nameof(ConfigurationSettings.CollectionRouteConstantlySyncronizeRouteVisits):
                        setting.Name = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.CollectionRouteConstantlySyncronizeRouteVisits;
                        setting.Description = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.CollectionRouteConstantlySyncronizeRouteVisits_Description;
                        break;
                    // Frequency, full-sort intervals and highlight distance are three separate
                    // proximity keys, each labelled by its own case. No number from their values
                    // is read here.
                    case nameof(ConfigurationSettings.CollectionRouteProximityFrequency):
                        setting.Name = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.CollectionRouteProximityFrequency;
                        setting.Description = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.CollectionRouteProximityFrequency_Description;
                        break;
                    // Matched only when Key equals this full member name. The shorter
                    // CollectionRouteProximityFrequency case above does not catch it.
                    case nameof(ConfigurationSettings.CollectionRouteProximityFullSortIntervals):
                        setting.Name = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.CollectionRouteProximityFullSortIntervals;
                        setting.Description = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.CollectionRouteProximityFullSortIntervals_Description;
                        break;
                    // The metres unit appears only in the key and resource names. The distance
                    // value itself is not used here.
                    case nameof(ConfigurationSettings.CollectionRouteProximityHighlightDistanceMeters):
                        setting.Name = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.CollectionRouteProximityHighlightDistanceMeters;
                        setting.Description = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.CollectionRouteProximityHighlightDistanceMeters_Description;
                        break;
                    // This label is a string literal, not a nameof. Renaming a member of
                    // ConfigurationSettings will not update it, and the compiler will not flag the
                    // rename. A setting reaches this case only if its Key is exactly
                    // "CollectionRouteSimulateRouteEnabled".
                    case "CollectionRouteSimulateRouteEnabled":
                        setting.Name = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.CollectionRouteSimulateRouteEnabled;
                        setting.Description = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.CollectionRouteSimulateRouteEnabled_Description;
                        break;
                    // The key contains "MapsPoints", but both strings come from the
                    // CollectionRoutePathBetweenPointsEnabled resource entries, which leave out
                    // "Maps". If those entries are renamed to match the key, the two references
                    // below must change with them, or compilation fails.
                    case nameof(ConfigurationSettings.CollectionRoutePathBetweenMapsPointsEnabled):
                        setting.Name = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.CollectionRoutePathBetweenPointsEnabled;
                        setting.Description = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.CollectionRoutePathBetweenPointsEnabled_Description;
                        break;
                    // This description comes from a resource entry whose name does not follow the
                    // key. It reads CollectionRouteDisposalSiteMarkersMaxDistanceInKm_Description,
                    // while the name uses CollectionRouteDisposalSiteMarkersRadius. Renaming
                    // either resource entry must keep this pairing.
                    case nameof(ConfigurationSettings.CollectionRouteDisposalSiteMarkersRadius):
                        setting.Name = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.CollectionRouteDisposalSiteMarkersRadius;
                        setting.Description = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.CollectionRouteDisposalSiteMarkersMaxDistanceInKm_Description;
                        break;
                    // Unlike the collection-route case above, this schedule-route key and its
                    // resource entries share the full "MapsPoints" name.
                    case nameof(ConfigurationSettings.ScheduleRoutePathBetweenMapsPointsEnabled):
                        setting.Name = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.ScheduleRoutePathBetweenMapsPointsEnabled;
                        setting.Description = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.ScheduleRoutePathBetweenMapsPointsEnabled_Description;
                        break;
                    // The count held in this setting's value is not read. Only the text shown for
                    // the setting changes.
                    case nameof(ConfigurationSettings.CollectionRouteToggleClosestVisitsCount):
                        setting.Name = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.CollectionRouteToggleClosestVisitsCount;
                        setting.Description = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.CollectionRouteToggleClosestVisitsCount_Description;
                        break;
                    // Text only. Whether a capture starts automatically on reject is decided by
                    // whatever reads this setting's value.
                    case nameof(ConfigurationSettings.CollectionRouteVisitAutoCaptureOnReject):
                        setting.Name = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.CollectionRouteVisitAutoCaptureOnReject;
                        setting.Description = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.CollectionRouteVisitAutoCaptureOnReject_Description;
                        break;
                    // Labels the route-completion option. Its value passes through untouched.
                    case nameof(ConfigurationSettings.CompleteLastActiveRoute):
                        setting.Name = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.CompleteLastActiveRoute;
                        setting.Description = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.CompleteLastActiveRoute_Description;
                        break;
                    // The camera choice is stored in the setting's value. This case only supplies
                    // the wording for that choice.
                    case nameof(ConfigurationSettings.DefaultCamera):
                        setting.Name = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.DefaultCamera;
                        setting.Description = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.DefaultCamera_Description;
                        break;
                    // The key and the resource entries have different names. The key is
                    // IsAutomaticCrashReportingEnabled, while both strings come from the
                    // EnableCrashReporting entries.
                    case nameof(ConfigurationSettings.IsAutomaticCrashReportingEnabled):
                        setting.Name = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.EnableCrashReporting;
                        setting.Description = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.EnableCrashReporting_Description;
                        break;
                    // The update frequency value is not parsed or bounded here. Any limits belong
                    // to the code that consumes it.
                    case nameof(ConfigurationSettings.RouteCalculationUpdateFrequency):
                        setting.Name = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.RouteCalculationUpdateFrequency;
                        setting.Description = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.RouteCalculationUpdateFrequency_Description;
                        break;

                    // Map, event-duration and order-default settings follow. Each still maps only
                    // to its own pair of resource strings.
                    case nameof(ConfigurationSettings.ShowLiftsOnMap):
                        // The map-display cases start here and are independent of one another. A
                        // missing key just means its case never runs during this loop.
                        setting.Name = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.ShowLiftsOnMap;
                        setting.Description = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.ShowLiftsOnMap_Description;
                        break;
                    // A zero or negative day count would not be caught here, because the value is
                    // never inspected. Only the label and description are set.
                    case nameof(ConfigurationSettings.DaysBeforeExpiry):
                        setting.Name = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.DaysBeforeExpiry;
                        setting.Description = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.DaysBeforeExpiry_Description;
                        break;
                    // Preview mode gets its own resource pair. Nothing in this case depends on
                    // other route settings.
                    case nameof(ConfigurationSettings.RoutePreviewModeEnabled):
                        setting.Name = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.RoutePreviewModeEnabled;
                        setting.Description = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.RoutePreviewModeEnabled_Description;
                        break;
                    // The five event default cases that start here each use resource entries named
                    // after their own key. Adding a sixth event type means one more case and two
                    // more resource entries.
                    case nameof(ConfigurationSettings.DisposalTripEventDefaultTimeSpan):
                        setting.Name = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.DisposalTripEventDefaultTimeSpan;
                        setting.Description = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.DisposalTripEventDefaultTimeSpan_Description;
                        break;
                    // Same pattern as the disposal trip case: the duration value stays as the base
                    // loaded it.
                    case nameof(ConfigurationSettings.MiscEventDefaultTimeSpan):
                        setting.Name = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.MiscEventDefaultTimeSpan;
                        setting.Description = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.MiscEventDefaultTimeSpan_Description;
                        break;
                    // Not to be confused with RefuelEventsUnitOfMeasureHint earlier. The two keys
                    // differ, so each gets its own text.
                    case nameof(ConfigurationSettings.RefuelEventDefaultTimeSpan):
                        setting.Name = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.RefuelEventDefaultTimeSpan;
                        setting.Description = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.RefuelEventDefaultTimeSpan_Description;
                        break;
                    // Only display text for this event default is assigned here.
                    case nameof(ConfigurationSettings.RoadBlockageEventDefaultTimeSpan):
                        setting.Name = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.RoadBlockageEventDefaultTimeSpan;
                        setting.Description = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.RoadBlockageEventDefaultTimeSpan_Description;
                        break;
                    // This is the last of the event default cases. Key matching stays exact, so
                    // similar names elsewhere do not interfere.
                    case nameof(ConfigurationSettings.TravelTimeEventDefaultTimeSpan):
                        setting.Name = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.TravelTimeEventDefaultTimeSpan;
                        setting.Description = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.TravelTimeEventDefaultTimeSpan_Description;
                        break;
                    // Labels the order-creation flag. The flag's value is neither read nor
                    // changed.
                    case nameof(ConfigurationSettings.NewOrderEnabled):
                        setting.Name = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.NewOrderEnabled;
                        setting.Description = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.NewOrderEnabled_Description;
                        break;
                    // The id cases that follow carry identifiers as values. Only their labels are
                    // set, so an empty or unknown id is not detected here.
                    case nameof(ConfigurationSettings.CompanyOutletId):
                        setting.Name = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.CompanyOutletId;
                        setting.Description = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.CompanyOutletId_Description;
                        break;
                    // Destination identifiers are labelled like the outlet id above. The value
                    // itself is passed through untouched.
                    case nameof(ConfigurationSettings.DestinationId):
                        setting.Name = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.DestinationId;
                        setting.Description = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.DestinationId_Description;
                        break;
                    // MaterialClassId and the MaterialId case below are separate keys. The longer
                    // name never matches the shorter label.
                    case nameof(ConfigurationSettings.MaterialClassId):
                        setting.Name = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.MaterialClassId;
                        setting.Description = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.MaterialClassId_Description;
                        break;
                    case nameof(ConfigurationSettings.MaterialId):
                        setting.Name = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.MaterialId;
                        setting.Description = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.MaterialId_Description;
                        break;
                    // Labels the additional-job flag. This is the last of the order default cases.
                    case nameof(ConfigurationSettings.AdditionalJobEnabled):
                        setting.Name = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.AdditionalJobEnabled;
                        setting.Description = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.AdditionalJobEnabled_Description;
                        break;
                    // The key and resource names are used exactly as they are spelled in
                    // ConfigurationSettings and the resource file. Correcting the spelling in one
                    // place but not the other breaks either compilation or the key match.
                    case nameof(ConfigurationSettings.StreetSweeepingRouteSegmentsEnabled):
                        setting.Name = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.StreetSweeepingRouteSegmentsEnabled;
                        setting.Description = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.StreetSweeepingRouteSegmentsEnabled_Description;
                        break;
                    // StoreRouteSegmentsInSingleFile and the three single-file cases after it all
                    // follow the one-key-to-two-strings rule. None of them changes how anything is
                    // stored; they only name the options.
                    case nameof(ConfigurationSettings.StoreRouteSegmentsInSingleFile):
                        setting.Name = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.StoreRouteSegmentsInSingleFile;
                        setting.Description = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.StoreRouteSegmentsInSingleFile_Description;
                        break;
                    // This key is separate from StoreRouteSegmentsInSingleFile above. Both need
                    // their own case, because each key gets only its own case's text.
                    case nameof(ConfigurationSettings.StoreRouteRouteSegmentsInSingleFile):
                        setting.Name = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.StoreRouteRouteSegmentsInSingleFile;
                        setting.Description = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.StoreRouteRouteSegmentsInSingleFile_Description;
                        break;
                    // Customer site locations have their own single-file option and resource pair.
                    case nameof(ConfigurationSettings.StoreCustomerSiteLocationsInSingleFile):
                        setting.Name = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.StoreCustomerSiteLocationsInSingleFile;
                        setting.Description = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.StoreCustomerSiteLocationsInSingleFile_Description;
                        break;
                    // The route visits option finishes the single-file group. Its case is reached
                    // only on an exact Key match.
                    case nameof(ConfigurationSettings.StoreRouteVisitsInSingleFile):
                        setting.Name = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.StoreRouteVisitsInSingleFile;
                        setting.Description = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.StoreRouteVisitsInSingleFile_Description;
                        break;

                    // From here on the cases cover navigation, ad hoc search and the download
                    // filters for service container types. Every entry again pairs one key with
                    // one name and one description.
                    case nameof(ConfigurationSettings.EnableNavigation):
                        // Navigation's label is set regardless of whether navigation is on. Every
                        // present key is labelled whatever its value.
                        setting.Name = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.EnableNavigation;
                        setting.Description = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.EnableNavigation_Description;
                        break;

                    // Hours, max results and the seconds timeout below are three separate keys.
                    // Each unit comes only from its key name, and no number is parsed or limited
                    // here.
                    case nameof(ConfigurationSettings.AdhocSearchResultTimeoutHours):
                        setting.Name = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.AdhocSearchResultTimeoutHours;
                        setting.Description = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.AdhocSearchResultTimeoutHours_Description;
                        break;
                    // The result cap in the setting's value is not applied in this method. Only
                    // its wording is assigned.
                    case nameof(ConfigurationSettings.AdhocSearchResultMaxResults):
                        setting.Name = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.AdhocSearchResultMaxResults;
                        setting.Description = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.AdhocSearchResultMaxResults_Description;
                        break;
                    // The key and resource names are spelled the same way, so they stay consistent
                    // with each other as written.
                    case nameof(ConfigurationSettings.AdhocSearchResponseTimoutSeconds):
                        setting.Name = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.AdhocSearchResponseTimoutSeconds;
                        setting.Description = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.AdhocSearchResponseTimoutSeconds_Description;
                        break;
                    // This flag heads the container type download filters. Localize labels every
                    // filter key that is present, whether this flag is on or off, because matching
                    // looks at Key alone.
                    case nameof(ConfigurationSettings.ContainerTypeServiceTypeFiltersEnabled):
                        setting.Name = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.ContainerTypeServiceTypeFiltersEnabled;
                        setting.Description = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.ContainerTypeServiceTypeFiltersEnabled_Description;
                        break;
                    // Each download filter below pairs one key with its own two resource entries.
                    // None of them shares text with another filter.
                    case nameof(ConfigurationSettings.DownloadIsUnScheduledMaterialServiceContainerTypes):
                        setting.Name = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.DownloadIsUnScheduledMaterialServiceContainerTypes;
                        setting.Description = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.DownloadIsUnScheduledMaterialServiceContainerTypes_Description;
                        break;
                    // Labels this filter only. The filter's value is left as loaded.
                    case nameof(ConfigurationSettings.DownloadIsMaterialOutServiceContainerTypes):
                        setting.Name = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.DownloadIsMaterialOutServiceContainerTypes;
                        setting.Description = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.DownloadIsMaterialOutServiceContainerTypes_Description;
                        break;
                    // Same pattern as the neighbouring filter cases.
                    case nameof(ConfigurationSettings.DownloadIsCollectionServiceContainerTypes):
                        setting.Name = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.DownloadIsCollectionServiceContainerTypes;
                        setting.Description = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.DownloadIsCollectionServiceContainerTypes_Description;
                        break;
                    // Scheduled and unscheduled filters are distinct keys. Exact matching keeps
                    // "DownloadIsScheduled..." from catching "DownloadIsUnScheduled...".
                    case nameof(ConfigurationSettings.DownloadIsScheduledServiceContainerTypes):
                        setting.Name = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.DownloadIsScheduledServiceContainerTypes;
                        setting.Description = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.DownloadIsScheduledServiceContainerTypes_Description;
                        break;
                    // Work order filter text only.
                    case nameof(ConfigurationSettings.DownloadIsWorkOrderServiceContainerTypes):
                        setting.Name = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.DownloadIsWorkOrderServiceContainerTypes;
                        setting.Description = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.DownloadIsWorkOrderServiceContainerTypes_Description;
                        break;
                    // Route weighing filter text only.
                    case nameof(ConfigurationSettings.DownloadIsRouteWeighingServiceContainerTypes):
                        setting.Name = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.DownloadIsRouteWeighingServiceContainerTypes;
                        setting.Description = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.DownloadIsRouteWeighingServiceContainerTypes_Description;
                        break;
                    // Transfer-out filter text only.
                    case nameof(ConfigurationSettings.DownloadIsTransferOutServiceContainerTypes):
                        setting.Name = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.DownloadIsTransferOutServiceContainerTypes;
                        setting.Description = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.DownloadIsTransferOutServiceContainerTypes_Description;
                        break;
                    // A map option placed among the download filters. Its position does not group
                    // it with them for matching purposes.
                    case nameof(ConfigurationSettings.IsMapFunctionalityEnabledOnRoutes):
                        setting.Name = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.IsMapFunctionalityEnabledOnRoutes;
                        setting.Description = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.IsMapFunctionalityEnabledOnRoutes_Description;
                        break;
                    // Brokerage-only filter. Like the others, it changes only the displayed
                    // wording.
                    case nameof(ConfigurationSettings.DownloadIsBrokerageOnlyServiceContainerTypes):
                        setting.Name = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.DownloadIsBrokerageOnlyServiceContainerTypes;
                        setting.Description = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.DownloadIsBrokerageOnlyServiceContainerTypes_Description;
                        break;
                    // The last download filter case.
                    case nameof(ConfigurationSettings.DownloadIsManagementServiceContainerTypes):
                        setting.Name = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.DownloadIsManagementServiceContainerTypes;
                        setting.Description = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.DownloadIsManagementServiceContainerTypes_Description;
                        break;
                    // The proximity in metres and the polling setting below are separate keys.
                    // Neither value is read here.
                    case nameof(ConfigurationSettings.DeviceWorkStatusOnSiteProximityInMeters):
                        setting.Name = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.DeviceWorkStatusOnSiteProximityInMeters;
                        setting.Description = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.DeviceWorkStatusOnSiteProximityInMeters_Description;
                        break;
                    // Labels the polling option. No interval is derived from it in this method.
                    case nameof(ConfigurationSettings.DeviceWorkStatusProximityPolling):
                        setting.Name = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.DeviceWorkStatusProximityPolling;
                        setting.Description = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.DeviceWorkStatusProximityPolling_Description;
                        break;

                    // Hardware integration settings begin here. This switch only sets their
                    // display text. The value of each setting, including the password entry, is
                    // never read or written here.
                    case nameof(ConfigurationSettings.IsHardwareIntegrationEnabled):
                        setting.Name = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.IsHardwareIntegrationEnabled;
                        setting.Description = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.IsHardwareIntegrationEnabled_Description;
                        break;
                    // Labels this hardware option. What it does to lifting behaviour is decided by
                    // code that reads the value.
                    case nameof(ConfigurationSettings.NoManualLift):
                        setting.Name = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.NoManualLift;
                        setting.Description = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.NoManualLift_Description;
                        break;
                    // The services location and the server domain name below are different keys,
                    // each with its own help text.
                    case nameof(ConfigurationSettings.HardwareServicesLocation):
                        setting.Name = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.HardwareServicesLocation;
                        setting.Description = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.HardwareServicesLocation_Description;
                        break;
                    // Only the label for the domain name is set. The domain string stored in the
                    // value is not checked here.
                    case nameof(ConfigurationSettings.HardwareIntegrationServerDomainName):
                        setting.Name = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.HardwareIntegrationServerDomainName;
                        setting.Description = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.HardwareIntegrationServerDomainName_Description;
                        break;
                    // Only the label and help text for this setting are assigned. The setting's
                    // stored value is not touched by this controller.
                    case nameof(ConfigurationSettings.HardwareIntegrationServerUserPassword):
                        setting.Name = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.HardwareIntegrationServerUserPassword;
                        setting.Description = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.HardwareIntegrationServerUserPassword_Description;
                        break;
                    // The seconds unit appears only in the key and resource names. No timing is
                    // derived here.
                    case nameof(ConfigurationSettings.HardwareIntegrationProcessingFrequencyInSeconds):
                        setting.Name = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.HardwareIntegrationProcessingFrequencyInSeconds;
                        setting.Description = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.HardwareIntegrationProcessingFrequencyInSeconds_Description;
                        break;
                    // The timeout value is not read. Only its display text is replaced.
                    case nameof(ConfigurationSettings.HardwareIntegrationAutoAcceptTimeoutInSeconds):
                        setting.Name = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.HardwareIntegrationAutoAcceptTimeoutInSeconds;
                        setting.Description = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.HardwareIntegrationAutoAcceptTimeoutInSeconds_Description;
                        break;
                    // The minutes unit comes from the key name. The number itself is left as the
                    // base loaded it.
                    case nameof(ConfigurationSettings.HardwareIntegrationAcceptLiftsFromPreviousDayInMinutes):
                        setting.Name = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.HardwareIntegrationAcceptLiftsFromPreviousDayInMinutes;
                        setting.Description = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.HardwareIntegrationAcceptLiftsFromPreviousDayInMinutes_Description;
                        break;
                    // Labels the sync enforcement flag and nothing more.
                    case nameof(ConfigurationSettings.EnforceStopListSync):
                        setting.Name = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.EnforceStopListSync;
                        setting.Description = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.EnforceStopListSync_Description;
                        break;
                    // Only the label for the service address is assigned. The URL in the value is
                    // not validated or altered here.
                    case nameof(ConfigurationSettings.ERPServiceURL):
                        setting.Name = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.ERPServiceURL;
                        setting.Description = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.ERPServiceURL_Description;
                        break;

                    // The logon, startup, fixed-mount, DVR and photo-limit settings that follow
                    // use the same one-key-to-two-strings pattern.
                    case nameof(ConfigurationSettings.IsAutoLogonEnabled):
                        setting.Name = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.IsAutoLogonEnabled;
                        setting.Description = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.IsAutoLogonEnabled_Description;
                        break;
                    // The logon expiry here and the route expiry two cases below are independent
                    // keys. Each gets its own wording.
                    case nameof(ConfigurationSettings.AutoLogonExpiryPeriodInHours):
                        setting.Name = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.AutoLogonExpiryPeriodInHours;
                        setting.Description = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.AutoLogonExpiryPeriodInHours_Description;
                        break;
                    // Reload of the last route is only named here. Nothing is reloaded as a side
                    // effect of localization.
                    case nameof(ConfigurationSettings.AutoReloadLastKnownRoute):
                        setting.Name = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.AutoReloadLastKnownRoute;
                        setting.Description = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.AutoReloadLastKnownRoute_Description;
                        break;
                    // Expiry hours for the last known route, label only.
                    case nameof(ConfigurationSettings.LastKnownRouteExpiryTimeInHours):
                        setting.Name = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.LastKnownRouteExpiryTimeInHours;
                        setting.Description = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.LastKnownRouteExpiryTimeInHours_Description;
                        break;
                    // The startup flag and its timeout below are separate keys. Labelling one does
                    // not depend on the other being present.
                    case nameof(ConfigurationSettings.AutoStartupEnabled):
                        setting.Name = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.AutoStartupEnabled;
                        setting.Description = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.AutoStartupEnabled_Description;
                        break;
                    // Text only. No startup timing is set here.
                    case nameof(ConfigurationSettings.AutoStartupTimeoutInSeconds):
                        setting.Name = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.AutoStartupTimeoutInSeconds;
                        setting.Description = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.AutoStartupTimeoutInSeconds_Description;
                        break;
                    // Labels the route auto-open option. Its value is left untouched.
                    case nameof(ConfigurationSettings.AutoOpenRoute):
                        setting.Name = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.AutoOpenRoute;
                        setting.Description = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.AutoOpenRoute_Description;
                        break;
                    // Labels the pass/fail option for vehicle safety checks.
                    case nameof(ConfigurationSettings.EnablePassFailOptionsOnVehicleSafetyChecks):
                        setting.Name = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.EnablePassFailOptionsOnVehicleSafetyChecks;
                        setting.Description = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.EnablePassFailOptionsOnVehicleSafetyChecks_Description;
                        break;
                    // The fixed-mount flag and the vehicle case below are matched independently. A
                    // fixed-mount vehicle is labelled even when the flag's value is off.
                    case nameof(ConfigurationSettings.IsFixedMountDevice):
                        setting.Name = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.IsFixedMountDevice;
                        setting.Description = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.IsFixedMountDevice_Description;
                        break;
                    case nameof(ConfigurationSettings.FixedMountVehicle):
                        setting.Name = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.FixedMountVehicle;
                        setting.Description = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.FixedMountVehicle_Description;
                        break;
                    // Compression is only named here. No data is compressed by this controller.
                    case nameof(ConfigurationSettings.IsDataCompressionEnabled):
                        setting.Name = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.IsDataCompressionEnabled;
                        setting.Description = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.IsDataCompressionEnabled_Description;
                        break;
                    // The ratio value is not read or bounded. Only its display text is replaced.
                    case nameof(ConfigurationSettings.MapUpdateRatio):
                        setting.Name = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.MapUpdateRatio;
                        setting.Description = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.MapUpdateRatio_Description;
                        break;
                    // The geofence limit value is left as loaded.
                    case nameof(ConfigurationSettings.MaxGeofenceAllowed):
                        setting.Name = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.MaxGeofenceAllowed;
                        setting.Description = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.MaxGeofenceAllowed_Description;
                        break;
                    // This key and WarnMaxQuantityGpsMatch below differ by the leading "Warn".
                    // Whole-string matching keeps each on its own case.
                    case nameof(ConfigurationSettings.MaxQuantityGpsMatch):
                        setting.Name = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.MaxQuantityGpsMatch;
                        setting.Description = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.MaxQuantityGpsMatch_Description;
                        break;
                    case nameof(ConfigurationSettings.WarnMaxQuantityGpsMatch):
                        setting.Name = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.WarnMaxQuantityGpsMatch;
                        setting.Description = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.WarnMaxQuantityGpsMatch_Description;
                        break;
                    // Another literal label in place of a nameof. A rename in
                    // ConfigurationSettings will not reach it, so the Key must be exactly
                    // "IsWifiDvrEnabled" for this text to apply.
                    case "IsWifiDvrEnabled":
                        setting.Name = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.IsWifiDvrEnabled;
                        setting.Description = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.IsWifiDvrEnabled_Description;
                        break;
                    // The API address in the value is not read or checked here. Only the label and
                    // help text change.
                    case nameof(ConfigurationSettings.DvrApiUrl):
                        setting.Name = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.DvrApiUrl;
                        setting.Description = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.DvrApiUrl_Description;
                        break;
                    // The RTSP address is labelled like the API URL above, as a separate key with
                    // its own resource entries.
                    case nameof(ConfigurationSettings.DvrRtspAddress):
                        setting.Name = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.DvrRtspAddress;
                        setting.Description = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.DvrRtspAddress_Description;
                        break;
                    // The per-job limit and the per-quantity limit below are separate keys.
                    // Neither number is applied here.
                    case nameof(ConfigurationSettings.PerJobPhotoLimit):
                        setting.Name = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.PerJobPhotoLimit;
                        setting.Description = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.PerJobPhotoLimit_Description;
                        break;
                    case nameof(ConfigurationSettings.VisitPhotoLimitPerQuantity):
                        setting.Name = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.VisitPhotoLimitPerQuantity;
                        setting.Description = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.VisitPhotoLimitPerQuantity_Description;
                        break;
                    // This is the last case. With no default, any Key not listed above, including
                    // null, falls out of the switch and keeps the base wording.
                    case nameof(ConfigurationSettings.ReorderNearDisposalSites):
                        setting.Name = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.ReorderNearDisposalSites;
                        setting.Description = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.ReorderNearDisposalSites_Description;
                        // The final section still needs its break, because C# requires the end of
                        // every switch section, the last one included, to be unreachable.
                        break;
                }
            }
        }

        /// <summary>
        /// Supplies the type that the base uses for demo configuration. Returning a Type rather
        /// than an instance leaves creating the object to the caller.
        /// </summary>
        protected override Type GetDemoConfigurationControllerType()
        {
            // typeof is resolved at compile time, so this method only reports the type; it does
            // not create an instance. If the class is renamed or removed, this line fails to
            // compile.
            return typeof(GarvoTraDemoConfigurationController);
        }
    }
}
