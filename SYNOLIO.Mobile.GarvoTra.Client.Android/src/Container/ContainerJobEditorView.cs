/*
 * Activity that serves both as the container-job editor view, which outside code fills through its
 * Set methods and delegates, and as the IContainerJobContext that the wizard pages read. Each list
 * is kept in one instance for the activity's lifetime, and the setters clear and refill it. A list
 * handed out earlier by a getter therefore shows the new contents. SetJob stores the job and
 * attaches the details fragment, or reuses one that is already there. Selection setters store the
 * value and raise the matching Changed delegate only for non-null values. Container-type and
 * material updates also post a refresh delegate to the UI thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Media;
using Android.OS;
using SYNOLIO.Mobile.Client.Android;
using SYNOLIO.Mobile.Client.IO;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Container.Fragments;
using SYNOLIO.Mobile.GarvoTra.Client.Container.View;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SetPhotoRequestType = SYNOLIO.Mobile.GarvoTra.Client.View.SetPhotoRequestType;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Container
{
    /// <summary>
    /// Screen of a container job: holds the lists and selections its controller sets and hosts the
    /// job's wizard fragment, which reads them back through IContainerJobContext.
    /// </summary>
    public abstract class ContainerJobEditorView : MobileActionBarActivity, IContainerJobEditorView, IContainerJobContext
    {
        /// <summary>
        /// The lookup key in SetJob. When Android recreates the activity and restores its
        /// fragments, the fragment restored under this tag is reused and a second one is not added.
        /// </summary>
        private const string DetailsFragmentTag = "ContainerJobDetailsFragment";

        /// <summary>
        /// Null until the UI-thread part of SetJob has run.
        /// </summary>
        protected ContainerJobDetailsFragment ContainerJobDetailsFragment { get; private set; }

        /// <summary>
        /// Null when SetJob receives a JobEntity that is not a ContainerJobEntity, because of the
        /// `as` cast.
        /// </summary>
        public ContainerJobEntity ContainerJob { get; private set; }

        /// <summary>
        /// Unlike the other lists, RepairReasons has a protected setter; replacing it leaves any
        /// list returned earlier by GetRepairReasons holding the old entries.
        /// </summary>
        protected List<ContainerTypeEntity> ContainerTypes { get; } = new List<ContainerTypeEntity>();
        protected List<ReasonEntity> RepairReasons { get; set; } = new List<ReasonEntity>();
        protected List<ActionEntity> Actions { get; } = new List<ActionEntity>();
        protected List<MaterialEntity> Materials { get; } = new List<MaterialEntity>();
        protected List<PaymentTypeEntity> PaymentTypes { get; } = new List<PaymentTypeEntity>();
        public List<ReasonEntity> NoSignatureReasons { get; } = new List<ReasonEntity>();

        protected ContainerTypeEntity SelectedContainerType { get; set; }
        protected ReasonEntity SelectedRepairReason { get; set; }
        protected ActionEntity SelectedAction { get; set; }
        protected MaterialEntity SelectedMaterial { get; set; }

        /// <summary>
        /// Assigned from outside. This class invokes only UpdateActionedJobLocation, Complete and
        /// the Changed and Refresh delegates below, each with ?. so an unassigned one is skipped.
        /// </summary>
        public Action Cancel { get; set; }
        public Action Save { get; set; }
        public Action TakePhoto { get; set; }
        public Action CaptureCustomerSignature { get; set; }
        public Action CaptureDriverSignature { get; set; }
        public Action<ReasonEntity> NoCustomerSignatureReasonSelected { get; set; }
        public Action<ReasonEntity> NoDriverSignatureReasonSelected { get; set; }
        public Action<ImageFile> DeletePhoto { get; set; }
        public Action Complete { get; set; }
        public Action<string> BarcodeScanComplete { get; set; }
        public Action UpdateActionedJobLocation { get; set; }

        /// <summary>
        /// The details fragment's properties of the same names read and write these, so a handler
        /// assigned through the fragment is stored here.
        /// </summary>
        public Action<ContainerTypeEntity> SelectedContainerTypeChanged { get; set; }
        public Action<ReasonEntity> SelectedRepairReasonChanged { get; set; }
        public Action<ActionEntity> SelectedActionChanged { get; set; }
        public Action<MaterialEntity> SelectedMaterialChanged { get; set; }
        public Action RefreshContainerTypes { get; set; }
        public Action RefreshMaterials { get; set; }

        /// <summary>
        /// startAtPage is the zero-based wizard page to open on; SetJob calls this with the default
        /// of 0.
        /// </summary>
        protected abstract ContainerJobDetailsFragment CreateContainerJobDetailsFragment(int startAtPage = 0);

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            // The layout must contain container_job_details_container, because SetJob places the
            // details fragment there.
            SetContentView(Resource.Layout.container_job_editor_view);
        }

        /// <summary>
        /// The wizard is built once the controller has handed over the job.
        /// </summary>
        public void SetJob(JobEntity job)
        {
            // The job is stored on the calling thread, but the fragment work is posted to the UI
            // thread because fragment transactions must run there.
            ContainerJob = job as ContainerJobEntity;
            RunOnUiThread(() =>
            {
                ContainerJobDetailsFragment = SupportFragmentManager.FindFragmentByTag(DetailsFragmentTag) as ContainerJobDetailsFragment;
                if (ContainerJobDetailsFragment == null)
                {
                    ContainerJobDetailsFragment = CreateContainerJobDetailsFragment();
                    // Replace swaps out whatever the container holds. Commit is asynchronous, so
                    // the fragment's views do not exist yet when SetJob returns.
                    SupportFragmentManager.BeginTransaction()
                        .Replace(Resource.Id.container_job_details_container, ContainerJobDetailsFragment, DetailsFragmentTag)
                        .Commit();
                }
            });
        }

        public void CompleteJob()
        {
            // The location update runs before Complete, so whatever Complete does happens after
            // it.
            UpdateActionedJobLocation?.Invoke();
            Complete?.Invoke();
        }

        public void ActivateJobPage()
        {
        }

        public void ActivateImagesPage()
        {
        }

        public void ActivateCustomerSignaturePage()
        {
        }

        public void ActivateDriverSignaturePage()
        {
        }

        public void SetPhotos(IList<ImageFile> images, SetPhotoRequestType setPhotoRequestType)
        {
        }

        public void SetNoSignatureReasons(IList<ReasonEntity> noSignatureReasons)
        {
            // Clearing and refilling keeps the same list object. A null argument makes AddRange
            // throw after the list has already been emptied.
            NoSignatureReasons.Clear();
            NoSignatureReasons.AddRange(noSignatureReasons);
        }

        public void PlayTagReadSoundNotification()
        {
            // Each call creates its own player, which releases itself on completion, so tags read
            // in quick succession each play a full sound.
            MediaPlayer player = MediaPlayer.Create(this, Resource.Raw.success);
            player.Completion += (s, e) => player.Release();
            player.Start();
        }

        public IList<ContainerTypeEntity> GetContainerTypes() => ContainerTypes;

        public void SetContainerTypes(List<ContainerTypeEntity> containerTypes)
        {
            ContainerTypes.Clear();
            ContainerTypes.AddRange(containerTypes);
            // The list is filled on the calling thread, and the refresh is posted to the UI thread
            // because its handlers may touch views.
            RunOnUiThread(() => RefreshContainerTypes?.Invoke());
        }

        public ContainerTypeEntity GetSelectedContainerType() => SelectedContainerType;

        public virtual void SetSelectedContainerType(ContainerTypeEntity containerType)
        {
            SelectedContainerType = containerType;
            // A null clears the selection without raising SelectedContainerTypeChanged, so its
            // handlers never receive null; the other selection setters follow the same rule.
            if (containerType == null)
                return;

            SelectedContainerTypeChanged?.Invoke(containerType);
        }

        public IList<ReasonEntity> GetRepairReasons() => RepairReasons;

        /// <summary>
        /// Unlike SetContainerTypes and SetMaterials, this raises no refresh delegate, so pages
        /// only see the new reasons when they next read the list.
        /// </summary>
        public void SetRepairReasons(List<ReasonEntity> repairReasons)
        {
            RepairReasons.Clear();
            RepairReasons.AddRange(repairReasons);
        }

        public ReasonEntity GetSelectedRepairReason() => SelectedRepairReason;

        public void SetSelectedRepairReason(ReasonEntity repairReason)
        {
            SelectedRepairReason = repairReason;
            if (repairReason == null)
                return;

            SelectedRepairReasonChanged?.Invoke(repairReason);
        }

        public IList<ActionEntity> GetActions() => Actions;

        public void SetActions(List<ActionEntity> filteredActions)
        {
            Actions.Clear();
            Actions.AddRange(filteredActions);
        }

        public ActionEntity GetSelectedAction() => SelectedAction;

        public void SetSelectedAction(ActionEntity action)
        {
            SelectedAction = action;
            if (action == null)
                return;

            SelectedActionChanged?.Invoke(action);
        }

        public IList<MaterialEntity> GetMaterials() => Materials;

        /// <summary>
        /// Accepts any IList, since AddRange takes an IEnumerable.
        /// </summary>
        public void SetMaterials(IList<MaterialEntity> materials)
        {
            Materials.Clear();
            Materials.AddRange(materials);
            RunOnUiThread(() => RefreshMaterials?.Invoke());
        }

        public MaterialEntity GetSelectedMaterial() => SelectedMaterial;

        public void SetSelectedMaterial(MaterialEntity material)
        {
            SelectedMaterial = material;
            if (material == null)
                return;

            SelectedMaterialChanged?.Invoke(material);
        }

        public IList<PaymentTypeEntity> GetPaymentTypes() => PaymentTypes;

        public void SetPaymentTypes(IList<PaymentTypeEntity> paymentTypes)
        {
            PaymentTypes.Clear();
            PaymentTypes.AddRange(paymentTypes);
        }
    }
}
