/*
 * Adds job parts that can be read and replaced as a list, and a container type change hook, to the
 * container job editor.
 */
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.Container.View
{
    public interface IPartEditableContainerJobView : IContainerJobEditorView
    {
        Action ContainerTypeChanged { get; set; }
        IList<ContainerJobDetailEntity> GetParts();
        void SetParts(IList<ContainerJobDetailEntity> jobParts);
    }
}
