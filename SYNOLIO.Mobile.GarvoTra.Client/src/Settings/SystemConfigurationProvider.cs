/*
 * Builds a SystemConfiguration from the name/value entities fetched through the async broadcaster.
 * Each setting is looked up by name, ignoring case, and parsed with the matching TryParse. The
 * property is written only when the value is present and parses, so missing or invalid entries
 * keep the property's initial value. The writes go through expression trees that turn a
 * property-read lambda into an assignment. Any exception produces a notification and a fresh
 * default SystemConfiguration.
 */
namespace SYNOLIO.Mobile.GarvoTra.Client.Settings;

using System.Linq.Expressions;

public class SystemConfigurationProvider : ISystemConfigurationProvider
{
    private readonly SYNOLIO.Mobile.Client.Broadcast.IAsyncBroadcaster asyncBroadcaster;

    public SystemConfigurationProvider(SYNOLIO.Mobile.Client.Broadcast.IAsyncBroadcaster asyncBroadcaster)
    {
        this.asyncBroadcaster = asyncBroadcaster;
    }

    public async Task<SystemConfiguration> GetConfigurationAsync()
    {
        try
        {
            // All configuration entities are fetched in one broadcast, then searched in memory for
            // each key.
            var systemConfiguration =
                await this.asyncBroadcaster
                    .BroadcastAsync(new SYNOLIO.Mobile.Client.Broadcast.Entity.GetAllEntitiesMessage<SYNOLIO.Mobile.GarvoTra.Entity.SystemConfigurationEntity>());

            var config = new SystemConfiguration();

            // For example, a Value of TRUE parses to true because bool.TryParse ignores case,
            // while abc for an int key gives null and leaves that property untouched.
            this.AssignIfNotDefault(() => config.EnableVehicleChecks, this.GetValue<bool>(systemConfiguration, SYNOLIO.Mobile.GarvoTra.Entity.SystemConfigurationEntity.Key_EnableVehicleChecks, bool.TryParse));
            this.AssignIfNotDefault(() => config.AutoAcceptCalloutCount, this.GetValue<int>(systemConfiguration, SYNOLIO.Mobile.GarvoTra.Entity.SystemConfigurationEntity.Key_ObcAutoAcceptCalloutCount, int.TryParse));
            this.AssignIfNotDefault(() => config.QueuedItemGracePeriod, this.GetValue<int>(systemConfiguration, SYNOLIO.Mobile.GarvoTra.Entity.SystemConfigurationEntity.Key_MobileAcceptedWorkItemGracePeriod, int.TryParse));
            // The string overload returns an empty string when the key is missing, and
            // AssignIfNotDefault skips that just like a missing key.
            this.AssignIfNotDefault(() => config.ERPIdentifier, this.GetValue(systemConfiguration, SYNOLIO.Mobile.GarvoTra.Entity.SystemConfigurationEntity.Key_ErpIdentifier));
            // Enum.TryParse binds as the generic two-argument overload for VehicleIdentifier,
            // which matches names case-sensitively and also accepts numeric text.
            this.AssignIfNotDefault(() => config.VehicleIdentifier, this.GetValue<SYNOLIO.Mobile.Entity.VehicleIdentifier>(systemConfiguration, SYNOLIO.Mobile.GarvoTra.Entity.SystemConfigurationEntity.Key_VehicleIdentifier, Enum.TryParse));
            this.AssignIfNotDefault(() => config.FilterVehiclesByLinkedOutlets, this.GetValue<bool>(systemConfiguration, SYNOLIO.Mobile.GarvoTra.Entity.SystemConfigurationEntity.Key_FilterVehiclesByLinkedOutlets, bool.TryParse));
            this.AssignIfNotDefault(() => config.FilterDisposalSitesByLinkedOutlets, this.GetValue<bool>(systemConfiguration, SYNOLIO.Mobile.GarvoTra.Entity.SystemConfigurationEntity.Key_FilterDisposalSitesByLinkedOutlets, bool.TryParse));
            this.AssignIfNotDefault(() => config.MaxExpectedNetWeight, this.GetValue<int>(systemConfiguration, SYNOLIO.Mobile.GarvoTra.Entity.SystemConfigurationEntity.Key_MaxExpectedNetWeight, int.TryParse));
            this.AssignIfNotDefault(() => config.HelperMobileAppsEnabled, this.GetValue<bool>(systemConfiguration, SYNOLIO.Mobile.GarvoTra.Entity.SystemConfigurationEntity.Key_HelperMobileAppsEnabled, bool.TryParse));
            this.AssignIfNotDefault(() => config.MobileGeoFenceEnabled, this.GetValue<bool>(systemConfiguration, SYNOLIO.Mobile.GarvoTra.Entity.SystemConfigurationEntity.Key_MobileGeoFenceEnabled, bool.TryParse));
            this.AssignIfNotDefault(() => config.MobileGeoFenceDefaultCustomerRadiusMetres, this.GetValue<int>(systemConfiguration, SYNOLIO.Mobile.GarvoTra.Entity.SystemConfigurationEntity.Key_MobileGeoFenceDefaultCustomerRadiusMetres, int.TryParse));
            this.AssignIfNotDefault(() => config.MobileGeoFenceDwellSeconds, this.GetValue<int>(systemConfiguration, SYNOLIO.Mobile.GarvoTra.Entity.SystemConfigurationEntity.Key_MobileGeoFenceDwellSeconds, int.TryParse));
            this.AssignIfNotDefault(() => config.ShowCrewMembersOnVehicleCheck, this.GetValue<bool>(systemConfiguration, SYNOLIO.Mobile.GarvoTra.Entity.SystemConfigurationEntity.Key_ShowCrewMembersOnVehicleCheck, bool.TryParse));
            this.AssignIfNotDefault(() => config.PreventOverwriteOfWeight, this.GetValue<bool>(systemConfiguration, SYNOLIO.Mobile.GarvoTra.Entity.SystemConfigurationEntity.Key_PreventOverwriteOfWeight, bool.TryParse));
            this.AssignIfNotDefault(() => config.SendCalloutsToPendingListInMobile, this.GetValue<bool>(systemConfiguration, SYNOLIO.Mobile.GarvoTra.Entity.SystemConfigurationEntity.Key_SendCalloutsToPendingListInMobile, bool.TryParse));
            this.AssignIfNotDefault(() => config.AttachSignatureToRouteVisit, this.GetValue<bool>(systemConfiguration, SYNOLIO.Mobile.GarvoTra.Entity.SystemConfigurationEntity.Key_AttachSignatureToRouteVisit, bool.TryParse));
            this.AssignIfNotDefault(() => config.LockPhotoCaptureAfterSignatureCapture, this.GetValue<bool>(systemConfiguration, SYNOLIO.Mobile.GarvoTra.Entity.SystemConfigurationEntity.Key_LockPhotoCaptureAfterSignatureCapture, bool.TryParse));
            this.AssignIfNotDefault(() => config.WakeUpCalvariaEnabled, this.GetValue<bool>(systemConfiguration, SYNOLIO.Mobile.GarvoTra.Entity.SystemConfigurationEntity.Key_WakeUpCalvariaEnabled, bool.TryParse));
            this.AssignIfNotDefault(() => config.HelperAppPhotoOnly, this.GetValue<bool>(systemConfiguration, SYNOLIO.Mobile.GarvoTra.Entity.SystemConfigurationEntity.Key_HelperAppPhotoOnly, bool.TryParse));
            this.AssignIfNotDefault(() => config.RoutingProfileDistanceIsInInches, GetValue<bool>(systemConfiguration, SYNOLIO.Mobile.GarvoTra.Entity.SystemConfigurationEntity.Key_RoutingProfileDistanceIsInInches, bool.TryParse));
            this.AssignIfNotDefault(() => config.UseServiceLocationForContainerDeliveries, GetValue<bool>(systemConfiguration, SYNOLIO.Mobile.GarvoTra.Entity.SystemConfigurationEntity.Key_UseServiceLocationForContainerDeliveries, bool.TryParse));

            return config;
        }
        catch (Exception e)
        {
            // Values already filled in are discarded: after any failure the caller gets all
            // defaults, and the notification is not awaited.
            this.asyncBroadcaster.BroadcastAndForget(new  SYNOLIO.Mobile.Broadcast.Notification.NotificationMessage(e, nameof(this.GetConfigurationAsync)));
        }

        return new SystemConfiguration();

    }

    /// <summary>
    /// The lambda body config.X is a member access on the captured config. Wrapping it in
    /// Expression.Assign with the value as a constant and invoking the compiled lambda therefore
    /// sets that property on the same object. A new delegate is compiled on every call.
    /// </summary>
    private void AssignIfNotDefault<T>(Expression<Func<T>> assignExpression, T? value)
        where T : struct
    {
        // A null value means the key was missing, empty or unparseable, so the property keeps its
        // initial value.
        if (!value.HasValue)
        {
            return;
        }

        Expression.Lambda(
                Expression.Assign(assignExpression.Body, Expression.Constant(value.Value)))
            .Compile()
            .DynamicInvoke();
    }

    /// <summary>
    /// Uses the same assignment technique for string-typed properties, skipping null or empty
    /// values.
    /// </summary>
    private void AssignIfNotDefault<T>(Expression<Func<T>> assignExpression, string value)
    {
        if (string.IsNullOrEmpty(value))
        {
            return;
        }

        Expression.Lambda(
                Expression.Assign(assignExpression.Body, Expression.Constant(value)))
            .Compile()
            .DynamicInvoke();
    }

    /// <summary>
    /// Returns the parsed value of the first entity whose Name matches name ignoring case, so later
    /// duplicates are never read. Missing, empty or unparseable values return null.
    /// </summary>
    private T? GetValue<T>(
        IEnumerable<SYNOLIO.Mobile.GarvoTra.Entity.SystemConfigurationEntity> systemConfiguration,
        string name,
        TryParseHandler<T> convertFunc)
        where T : struct
    {
        var configValue = systemConfiguration.FirstOrDefault(config =>
            name.Equals(config.Name, StringComparison.OrdinalIgnoreCase));

        if (string.IsNullOrEmpty(configValue?.Value))
        {
            return null;
        }

        if (convertFunc(configValue.Value, out T value))
        {
            return value;
        }

        return null;
    }

    /// <summary>
    /// Returns the raw value of the first entity whose Name matches ignoring case, or an empty
    /// string when the entity is missing or its value is empty.
    /// </summary>
    private string GetValue(
        IEnumerable<SYNOLIO.Mobile.GarvoTra.Entity.SystemConfigurationEntity> systemConfiguration, string name)
    {
        var configValue = systemConfiguration.FirstOrDefault(config =>
            name.Equals(config.Name, StringComparison.OrdinalIgnoreCase));

        if (!string.IsNullOrEmpty(configValue?.Value))
        {
            return configValue.Value;
        }

        return string.Empty;
    }

    /// <summary>
    /// Needed because Func cannot declare out parameters; the TryParse methods bind to it as method
    /// groups.
    /// </summary>
    private delegate bool TryParseHandler<T>(string value, out T result);

}
