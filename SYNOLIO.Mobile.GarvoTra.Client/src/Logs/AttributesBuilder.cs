/*
 * Gathers application, device, memory and user details into a list of name/value attributes for
 * telemetry records. Build calls CreateAttribute for each entry, and CreateAttribute runs the
 * entry's getter right away. As a result, every call reads current values, and a getter that
 * throws yields an error text instead of breaking the whole list.
 */
using System;
using System.Collections.Generic;
using SYNOLIO.Mobile.GarvoTra.Client.Services;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.DeviceInformation;
using SYNOLIO.Mobile.Entity.Util;

namespace SYNOLIO.Mobile.GarvoTra.Client.Logs;

public class AttributesBuilder(IApplicationBootstrapper applicationBootstrapper, IDeviceService deviceService, IUserService userService) : IAttributesBuilder
{
    /// <summary>
    /// Builds a new list on every call, with 23 entries in this fixed order. Values are read when
    /// Build runs and are not cached.
    /// </summary>
    public IList<KeyValuePair<string, object?>> Build()
    {
        // A null AppMemoryInfo gives a null value for the six memory entries through the ?.
        // operator. Of all the entries, only LoggedInUser is coalesced to an empty string.
        return new List<KeyValuePair<string, object?>>()
        {
            CreateAttribute("ApplicationName", () => applicationBootstrapper.ApplicationName),
            CreateAttribute("ApplicationVersion", () => applicationBootstrapper.ApplicationVersion),
            CreateAttribute("DeviceFriendlyName", () => applicationBootstrapper.DeviceFriendlyName),
            CreateAttribute("DeviceId", () => applicationBootstrapper.DeviceName),
            CreateAttribute("ServerAddress", () => applicationBootstrapper.GetConfiguration().ServerAddress),
            CreateAttribute("LoggedInUser", () => userService.LoggedInUser ?? string.Empty),
            CreateAttribute("Platform", () => "Android"),
            CreateAttribute("AndroidVersion", () => deviceService.AndroidVersion),
            CreateAttribute("DeviceArchitecture", () => deviceService.DeviceArchitecture),
            CreateAttribute("DeviceTotalMemory", () => deviceService.DeviceTotalMemory),
            CreateAttribute("DeviceAvailableMemory", () => deviceService.DeviceAvailableMemory ),
            CreateAttribute("TotalRamMemory", () => deviceService.TotalRamMemory),
            CreateAttribute("FreeRamMemory", () => deviceService.FreeRamMemory),
            CreateAttribute("DeviceResolutionDpi", () => deviceService.DeviceResolutionDpi),
            CreateAttribute("Manufacturer", () => deviceService.Manufacturer),
            CreateAttribute("ManagedMemory", () => deviceService.AppMemoryInfo?.ManagedMemory.ToDataStorageUnit()),
            CreateAttribute("UnmanagedMemory", () => deviceService.AppMemoryInfo?.UnmanagedMemory.ToDataStorageUnit()),
            CreateAttribute("DalvikMemroy", () => deviceService.AppMemoryInfo?.DalvikMemory.ToDataStorageUnit()),
            CreateAttribute("NativePss", () => deviceService.AppMemoryInfo?.NativePss.ToDataStorageUnit()),
            CreateAttribute("OtherPss", () => deviceService.AppMemoryInfo?.OtherPss.ToDataStorageUnit()),
            CreateAttribute("TotalAppMemory", () => deviceService.AppMemoryInfo?.TotalMemory.ToDataStorageUnit()),
            CreateAttribute("Model", () => deviceService.DeviceName),
            CreateAttribute("SDKVersion", () => deviceService.SDKVersion),
        };
    }

    private KeyValuePair<string, object?> CreateAttribute(string name, Func<string?> valueFunc)
    {
        string value = string.Empty;
        try
        {
            // A getter that returns null leaves the value null; only a thrown exception replaces
            // it.
            value = valueFunc.Invoke();
        } catch (Exception ex)
        {
            // The exception's full ToString, with type, message and stack trace, becomes the
            // value, e.g. "Error: System.NullReferenceException: ...".
            value = $"Error: {ex}";
        }
        return new KeyValuePair<string, object?>(name, value);
    }
}
