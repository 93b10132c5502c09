namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Records;

/// <summary>
/// The additional info of a load inspection event: the tags recorded for the load.
/// </summary>
public record VehicleInspectionData(IReadOnlyList<VehicleEventTag> Tags);
