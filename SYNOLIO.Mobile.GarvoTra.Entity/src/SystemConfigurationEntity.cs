/*
 * Holds one configuration setting as a pair of Name and Value strings, and keeps known setting
 * names as static Key_ strings. GetValue reads Value as an int or a string and rejects other
 * types. SystemConfigurationId is the entity id, GetDescription returns Name, and the record
 * reports driver sync, persistence and notification on arrival.
 */
using System;
using SYNOLIO.Mobile.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Entity
{
    public class SystemConfigurationEntity : SYNOLIO.Mobile.Entity.MobileEntity
    {
        /// <summary>
        /// A key's text and its field name can differ, as with Key_DefaultUnitOfMeasureId, whose
        /// text is "DefaultUnitOfMeasure", and Key_RoutingProfileDistanceIsInInches, whose text is
        /// "DefaultRoutingProfileDistanceUnitOfMeasure". To match a Name, search by the text, not
        /// the field name.
        /// </summary>
        public static readonly string Key_ManifestLabelZPL = "ManifestLabelZPL";

        public static readonly string Key_ObcAutoAcceptCalloutCount = "ObcAutoAcceptCalloutCount";

        public static readonly string Key_DeviceSendWorkStatus = "DeviceSendWorkStatus";

        public static readonly string Key_MobileJobDocketPrinting = "MobileJobDocketPrinting";

        public static readonly string Key_EnableVehicleChecks = "EnableVehicleChecks";

        public static readonly string Key_DefaultUnitOfMeasureId = "DefaultUnitOfMeasure";

        public static readonly string Key_MobileAcceptedWorkItemGracePeriod = "MobileAcceptedWorkItemGracePeriod";

        public static readonly string Key_MaxExpectedNetWeight = "MaxExpectedNetWeight";

        public static readonly string Key_ErpIdentifier = "ErpIdentifier";

        public static readonly string Key_EnablePassFailOptionsOnVehicleSafetyChecks = "EnablePassFailOptionsOnVehicleSafetyChecks";

        public static readonly string Key_VehicleIdentifier = "VehicleIdentifier";

        public static readonly string Key_FilterVehiclesByLinkedOutlets = "FilterVehiclesByLinkedOutlets";

        public static readonly string Key_FilterDisposalSitesByLinkedOutlets = "FilterDisposalSitesByLinkedOutlets";

        public static readonly string Key_HelperMobileAppsEnabled = "HelperMobileAppsEnabled";

        public static readonly string Key_MobileGeoFenceEnabled = "MobileGeoFenceEnabled";

        public static readonly string Key_MobileGeoFenceDefaultCustomerRadiusMetres = "MobileGeoFenceDefaultCustomerRadiusMetres";

        public static readonly string Key_MobileGeoFenceDwellSeconds = "MobileGeoFenceDwellSeconds";

        public static readonly string Key_ShowCrewMembersOnVehicleCheck = "ShowCrewMembersOnVehicleCheck";

        public static readonly string Key_PreventOverwriteOfWeight = "PreventOverwriteOfWeight";

        public static readonly string Key_SendCalloutsToPendingListInMobile = "SendCalloutsToPendingListInMobile";

        public static readonly string Key_AttachSignatureToRouteVisit = "AttachSignatureToRouteVisit";

        public static readonly string Key_LockPhotoCaptureAfterSignatureCapture = "LockPhotoCaptureAfterSignatureCapture";

        public static readonly string Key_WakeUpCalvariaEnabled = "WakeSleepHWSFromMobile";

        public static readonly string Key_HelperAppPhotoOnly = "HelperAppPhotoOnly";

        public static readonly string Key_RoutingProfileDistanceIsInInches = "DefaultRoutingProfileDistanceUnitOfMeasure";

        public static readonly string Key_UseServiceLocationForContainerDeliveries = "UseServiceLocationForContainerDeliveries";

        public static readonly string Key_Android_FlagEnableDigitalContainerPickList = "Android_FlagEnableDigitalContainerPickList";

        public int SystemConfigurationId { get; set; }

        public string Name { get; set; }

        public string Value { get; set; }

        public override bool NotifyOnArrival()
        {
            return true;
        }

        public override bool Persist()
        {
            return true;
        }

        public override int GetId()
        {
            return SystemConfigurationId;
        }

        public override void SetId(int id)
        {
            SystemConfigurationId = id;
        }

        public override SyncTypeEnum GetSyncType()
        {
            return SyncTypeEnum.DriverSync;
        }

        public override string GetDescription()
        {
            return Name;
        }

        /// <summary>
        /// Only int and string are handled. For int, Value is parsed with int.TryParse: "30" gives
        /// 30, while null, empty or "abc" give defaultValue, which is 0 unless one is supplied. For
        /// string, Value is returned as it is. Any other T, including bool or double, throws
        /// InvalidCastException.
        /// </summary>
        public T GetValue<T>(T defaultValue = default(T)) where T: IConvertible
        {
            if (typeof(T) == typeof(int))
            {
                // Convert.ChangeType boxes the parsed int so it can be cast back to the generic T,
                // which cannot be assigned an int directly.
                if (int.TryParse(Value, out int parsedValue))
                    return (T)Convert.ChangeType(parsedValue, typeof(T));
                else
                    return defaultValue;
            }
            else if (typeof(T) == typeof(string))
            {
                return (T)Convert.ChangeType(Value, typeof(T));
            }
            else
            {
                throw new InvalidCastException();
            }
        }
    }
}
