/*
 * Repair screen: hooks report repaired tag, serial and notes edits, warranty toggles, and
 * consumable updates as an integer with an optional decimal. The caller writes back the tag, hint,
 * serial, serial validity and the parts list.
 */
using SYNOLIO.Mobile.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.RouteJob.View
{
    public interface IRouteJobRepairView : IRouteJobView
    {
        Action<string> RepairedTagChanged { get; set; }
        Action<string> RepairedSerialNumberChanged { get; set; }
        Action<string> RepairedContainerNotesChanged { get; set; }
        Action<bool> WarrantyChanged { get; set; }
        Action<int, decimal?> UpdateConsumable { get; set; }
        void SetRepairedTagHint(string formattedTag);
        void SetRepairedTag(string tag);
        void SetRepairedSerialNumber(string serialNumber);
        void SetRepairedSerialValidation(bool isValid);
        void SetParts(List<IConsumable> parts);
    }
}
