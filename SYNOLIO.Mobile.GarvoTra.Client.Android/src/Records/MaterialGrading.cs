/*
 * Declares a vehicle event tag carrying a material name and integer composition.
 */
namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Records;

#pragma warning disable CS0659, CS8765
/// <summary>
/// The base always receives the fixed tag name "MaterialGrading".
/// </summary>
public record MaterialGrading(string Material, int Composition) : VehicleEventTag("MaterialGrading") { }
