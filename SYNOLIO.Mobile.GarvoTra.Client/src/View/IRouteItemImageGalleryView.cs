/*
 * Photo gallery for a route item whose take and delete callbacks return tasks for the view to
 * await. It adds a photo limit, control over its buttons, a mandatory-photo message, and Done and
 * Cancel actions.
 */
using SYNOLIO.Mobile.Client.IO;
using SYNOLIO.Mobile.Client.View;

namespace SYNOLIO.Mobile.GarvoTra.Client.View
{
    public interface IRouteItemImageGalleryView : IView, IPhotoGalleryView
    {
        Action<bool> Cancel { get; set; }
        Func<ImageFile, Task> DeletePhoto { get; set; }
        Func<ImageFile, Task> TakePhoto { get; set; }
        int PhotoLimit { get; set; }
        void HideButtons();
        bool DisableButtons { get; set; }
        int ButtonId { get; set; }
        IList<ImageFile> photos { get; }
        void ShowMandatoryMessage();
        Action Done { get; set; }
    }
}
