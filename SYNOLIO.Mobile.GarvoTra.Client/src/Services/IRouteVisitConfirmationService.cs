/*
 * Backs confirmation of a route visit: it exposes the visit with its owning controller and
 * location manager, groups lift events as extra, unmatched, matched or all, loads reject reasons
 * and photos asynchronously, and confirms, rejects or saves the validation.
 */
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Controller;
using SYNOLIO.Mobile.Client.IO;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace SYNOLIO.Mobile.GarvoTra.Client.Services
{
    public interface IRouteVisitConfirmationService
    {
        IController Owner { get; }
        RouteVisitEntity RouteVisit { get; }
        ILocationManager LocationManager { get; }

        List<LiftEventEntity> GetExtraLifts();
        List<LiftEventEntity> GetUnmatchLifts();
        List<LiftEventEntity> GetMatchedLifts();
        List<LiftEventEntity> GetAllLifts();
        Task<IReadOnlyCollection<ReasonEntity>> GetRejectReasons();
        Task<List<ImageFile>> GetPhotos();
        Task<bool> DeletePhoto(ImageFile photoFile);
        void ConfirmValidation();
        void SaveChanges();
        void RejectValidation();
        void RejectRouteVisit();
    }
}
