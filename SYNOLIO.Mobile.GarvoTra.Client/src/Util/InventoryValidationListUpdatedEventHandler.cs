/*
 * Parameterless delegate for signalling that an inventory validation list was updated.
 */
namespace SYNOLIO.Mobile.GarvoTra.Client.Util
{
    public delegate void InventoryValidationListUpdatedEventHandler();
}
