/*
 * Collects the inputs for printing manifests. The driving code fills the choice lists and the job.
 * On Print it reads back the chosen material profile, count, container type, manifest container
 * type, unit and an optional tracking quantity through the getters. Cancel and Print are the only
 * callbacks.
 */
using SYNOLIO.Mobile.Client.View;
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.View
{
    public interface IManifestPrintView : IView
    {
        Action Cancel { get; set; }
        Action Print { get; set; }
        void SetManifestContainerTypes(IList<ManifestContainerTypeEntity> manifestContainerTypes);
        void SetUnitsOfMeasure(List<UnitOfMeasurement> unitsOfMeasure);
        void SetMaterialProfiles(IList<CustomerSiteManifestMaterialProfileEntity> profiles);
        void SetContainerTypes(IList<ContainerTypeEntity> containerTypes);
        void SetMaterialProfile(CustomerSiteManifestMaterialProfileEntity profile);
        void SetJob(JobEntity job);
        void SetCount(int count);
        CustomerSiteManifestMaterialProfileEntity GetMaterialProfile();
        int GetCount();
        ContainerTypeEntity GetContainerType();
        ManifestContainerTypeEntity GetManifestContainerType();
        UnitOfMeasurement GetUnitOfMeasure();
        decimal? GetTrackingQuantity();
    }
}
