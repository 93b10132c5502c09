/*
 * Adds a removal's tag and serial number, and a tip location list whose selection can be set and
 * read back.
 */
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.Container.View
{
    public interface IRemovalContainerJobEditorView : IContainerJobEditorView
    {
        void SetTag(string tag);
        void SetRemovedSerialNumber(string serialNo);
        void SetSelectedTipLocation(TipLocationEntity tipLocation);
        TipLocationEntity GetSelectedTipLocation();
        void SetTipLocations(IList<TipLocationEntity> tipLocations);
    }
}
