/*
 * Contract for the vehicle check screen. The view invokes the Action properties on user input:
 * submitting or cancelling, signature and photo capture, the pass or fail buttons and odometer
 * changes. The driving code pushes the check, route, user, crew, photos, container pick list items
 * and feature switches in through the Set methods.
 */
using SYNOLIO.Mobile.Client.IO;
using SYNOLIO.Mobile.Client.View;
using SYNOLIO.Mobile.GarvoTra.Client.ContainerPickList;
using SYNOLIO.Mobile.GarvoTra.Client.View;
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.VehicleCheck.View
{
    public interface IVehicleCheckView : IView
    {
        Action SubmitCheck { get; set; }
        Action CancelCheck { get; set; }
        Action CaptureSignature { get; set; }
        Action TakePhoto { get; set; }
        Action<ImageFile> DeletePhoto { get; set; }
        Action<bool> DisplayPhotos { get; set; }
        Action<int> ClickSafetyCheckPassButton { get; set; }
        Action<int> ClickSafetyCheckFailButton { get; set; }
        Action<int> OdometerValueChanged { get; set; }
        /// <summary>
        /// These Func hooks let the view ask whether the safety check, the signature or both are
        /// valid before it goes on.
        /// </summary>
        Func<bool> ValidateSafetyCheck { get; set; }
        Func<bool> ValidateSafetyCheckAndSignature { get; set; }
        Func<bool> ValidateSignature { get; set; }
        void SetVehicleCheck(VehicleCheckEntity newVehicleCheck);
        void SetRoute(CollectionRouteEntity route);
        void SetLoggedInUser(SysUserEntity loggedInUser);
        void SetBackEnabled(bool isBackEnabled);
        void SetCrewAvailable(List<SysUserEntity> crewAvailable);
        void SetShowCrewMembersOnVehicleCheck(bool showCrewMembersOnVehicleCheck);
        void SetDisplayPhotos(bool displayPhotos);
        void SetIsShiftCaptureEnabled(bool isShiftCaptureEnabled);
        void SetRouteStartDialogEnabled(bool isRouteStartDialogEnabled);
        /// <summary>
        /// Returns the check as edited in the view, the counterpart of SetVehicleCheck.
        /// </summary>
        VehicleCheckEntity GetVehicleCheck();
        void RefreshSignature();
        void RefreshSafetyCheck();
        void SetPhotos(IList<ImageFile> images, SetPhotoRequestType setPhotoRequestType);
        void SetOdometerValue(int odometerData);
        void SetPassFailOptionsOnVehicleSafetyChecksEnabled(bool enablePassFailOptionsOnVehicleSafetyChecks);
        void SetIsDigitalContainerPickListEnabled(bool isDigitalContainerPickListEnabled);
        void SetHasContainersToLoad(bool hasContainersToLoad);
        void SetContainerPickListItems(IList<ContainerPickListItem> containerPickListItems);
        void InitializeChildViews();
        void SetAllowDriverTimeEdit(bool allowDriverTimeEdit);
    }
}
