namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Records;

/// <summary>
/// A tag attached to a vehicle event, named by its kind.
/// </summary>
public abstract record VehicleEventTag(string Name);
