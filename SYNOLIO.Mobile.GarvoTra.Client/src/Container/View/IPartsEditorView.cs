/*
 * Contract for a view whose parts, held as container job details, can be set and read back.
 */
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.Container.View
{
    public interface IPartsEditorView
    {
        IList<ContainerJobDetailEntity> GetParts();
        void SetParts(IList<ContainerJobDetailEntity> parts);
    }
}
