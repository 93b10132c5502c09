using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client.Configuration;
using SYNOLIO.Mobile.Client.IO;
using PhotoFile = SYNOLIO.Mobile.Client.IO.ImageFile;

namespace SYNOLIO.Mobile.GarvoTra.Client.View
{
    /// <summary>
    /// View for choosing a material.
    /// </summary>
    public interface IMaterialView
    {
        IList<MaterialEntity> GetMaterials();
        MaterialEntity GetSelectedMaterial();
        void SetMaterials(IList<MaterialEntity> materials);
        /// <summary>
        /// Sets the material from code; SelectedMaterialChanged reports changes made by the user.
        /// </summary>
        void SetSelectedMaterial(MaterialEntity material);

        /// <summary>
        /// Action that is called when the user changes the selected material
        /// </summary>
        Action<MaterialEntity> SelectedMaterialChanged { get; set; }
    }
}

namespace SYNOLIO.Mobile.GarvoTra.Client.View
{
    /// <summary>
    /// Fills the list of no-signature reasons.
    /// </summary>
    public interface INoSignatureReasonView
    {
        /// <summary>
        /// Provides a view <see cref="ReasonEntity"/> that describes why signature(s) were not captured
        /// </summary>
        void SetNoSignatureReasons(IList<ReasonEntity> reasons);
    }
}

namespace SYNOLIO.Mobile.GarvoTra.Client.View
{
    /// <summary>
    /// Selection of a reason when no weight is recorded.
    /// </summary>
    public interface INoWeightReasonView
    {
        IList<ReasonEntity> GetNoWeightReasons();
        ReasonEntity GetSelectedNoWeightReason();
        void SetNoWeightReasons(IList<ReasonEntity> reasons);
        /// <summary>
        /// Sets the reason from code; SelectedNoWeightReasonChanged reports changes made by the
        /// user.
        /// </summary>
        void SetSelectedNoWeightReason(ReasonEntity reason);

        /// <summary>
        /// Action that is called when the user changes the selected no weight reason
        /// </summary>
        Action<ReasonEntity> SelectedNoWeightReasonChanged { get; set; }
    }
}

namespace SYNOLIO.Mobile.GarvoTra.Client.View
{
    /// <summary>
    /// Photo list with asynchronous capture and delete.
    /// </summary>
    public interface IPhotoGalleryView
    {
        Func<PhotoFile, Task> TakePhoto { get; set; }
        Func<PhotoFile, Task> DeletePhoto { get; set; }
        /// <summary>
        /// The request type tells the view why the list changed.
        /// </summary>
        void SetPhotos(IList<PhotoFile> photos, SetPhotoRequestType setPhotoRequestType);
    }
}
