/*
 * Abstract fragment that builds a WizardPager from the page fragments a subclass supplies and
 * passes every IContainerJobContext member on to the hosting activity. This lets the pages use the
 * fragment as their context. The start page is written into the arguments by NewInstance and read
 * back when the view is created. Helpers find pages through the adapter by position or by type.
 * Signature pages are added only when the job's requirement levels call for them.
 */
using System;
using System.Collections.Generic;
using Android.OS;
using Android.Views;
using SYNOLIO.Mobile.Client.Android.Widgets;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Container.Adapter;
using SYNOLIO.Mobile.GarvoTra.Entity;
using Fragment = AndroidX.Fragment.App.Fragment;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Container.Fragments
{
    using View = global::Android.Views.View;

    /// <summary>
    /// Hosts the wizard pages of a container job and is their context, passing every call on to
    /// the activity.
    /// </summary>
    public abstract class ContainerJobDetailsFragment : Fragment, IContainerJobContext
    {
        private const string StartAtPageKey = "StartAtPage";

        protected WizardPager Wizard { get; private set; }

        /// <summary>
        /// The hosting activity must implement IContainerJobContext, or this cast throws
        /// InvalidCastException. While the fragment is detached, Activity is null, so member access
        /// through this fails.
        /// </summary>
        public IContainerJobContext DataContext => (IContainerJobContext)Activity;

        public ContainerJobEntity ContainerJob => DataContext.ContainerJob;

        protected static ContainerJobDetailsFragment NewInstance(ContainerJobDetailsFragment fragment, int startAtPage = 0)
        {
            // ??= keeps a bundle that is already set and only adds the start-page entry.
            fragment.Arguments ??= new Bundle();
            fragment.Arguments.PutInt(StartAtPageKey, startAtPage);
            return fragment;
        }

        protected abstract IList<ContainerJobDetailsPageFragment> CreatePages();

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // A new pager and a fresh set of pages from CreatePages are built each time the view
            // is created.
            Wizard = new WizardPager(Activity) { Id = Resource.Id.container_job_details_container };
            Wizard.Adapter = new ContainerJobDetailsPageAdapter(this, CreatePages());
            // Falls back to page 0 when Arguments is null; Bundle.GetInt also returns 0 for a
            // missing key.
            Wizard.CurrentItem = Arguments?.GetInt(StartAtPageKey) ?? 0;
            return Wizard;
        }

        /// <summary>
        /// Returns null when the pager does not exist yet, when the adapter is of another type, or
        /// when the page at that position is not a T.
        /// </summary>
        public T GetWizardPage<T>(int position) where T : WizardPagerPage
        {
            return (Wizard?.Adapter as ContainerJobDetailsPageAdapter)?.GetPage(position) as T;
        }

        protected bool IsWizardOnPage<T>() where T : WizardPagerPage
        {
            // True only while the current page is of type T.
            return Wizard != null && GetWizardPage<T>(Wizard.CurrentItem) != null;
        }

        protected T GetWizardPage<T>() where T : WizardPagerPage
        {
            return (Wizard?.Adapter as ContainerJobDetailsPageAdapter)?.GetPageByType(typeof(T)) as T;
        }

        protected void AddSignaturePages(IList<ContainerJobDetailsPageFragment> pages)
        {
            // With a null job, null != None is true, so both signature pages are added.
            if (ContainerJob?.CustomerSignatureRequirement != SYNOLIO.Mobile.Entity.RequirementLevelEnum.None)
                pages.Add(CustomerSignaturePageFragment.NewCustomerSignaturePageInstance(Resources.GetString(Resource.String.containerJobCustomerSignatureTitle)));

            if (ContainerJob?.DriverSignatureRequirement != SYNOLIO.Mobile.Entity.RequirementLevelEnum.None)
                pages.Add(DriverSignaturePageFragment.NewDriverSignaturePageInstance(Resources.GetString(Resource.String.containerJobDriverSignatureTitle)));
        }

        /// <summary>
        /// Assigning any of these on the fragment stores the delegate on the activity, where the
        /// activity's setters raise it.
        /// </summary>
        public Action<ContainerTypeEntity> SelectedContainerTypeChanged { get => DataContext.SelectedContainerTypeChanged; set => DataContext.SelectedContainerTypeChanged = value; }
        public Action<ReasonEntity> SelectedRepairReasonChanged { get => DataContext.SelectedRepairReasonChanged; set => DataContext.SelectedRepairReasonChanged = value; }
        public Action RefreshContainerTypes { get => DataContext.RefreshContainerTypes; set => DataContext.RefreshContainerTypes = value; }
        public Action RefreshMaterials { get => DataContext.RefreshMaterials; set => DataContext.RefreshMaterials = value; }
        public Action<ActionEntity> SelectedActionChanged { get => DataContext.SelectedActionChanged; set => DataContext.SelectedActionChanged = value; }
        public Action<MaterialEntity> SelectedMaterialChanged { get => DataContext.SelectedMaterialChanged; set => DataContext.SelectedMaterialChanged = value; }

        public IList<ContainerTypeEntity> GetContainerTypes() => DataContext.GetContainerTypes();
        public void SetSelectedContainerType(ContainerTypeEntity containerType) => DataContext.SetSelectedContainerType(containerType);
        public IList<ReasonEntity> GetRepairReasons() => DataContext.GetRepairReasons();
        public ReasonEntity GetSelectedRepairReason() => DataContext.GetSelectedRepairReason();
        public void SetSelectedRepairReason(ReasonEntity repairReason) => DataContext.SetSelectedRepairReason(repairReason);
        public void SetSelectedAction(ActionEntity action) => DataContext.SetSelectedAction(action);
        public ActionEntity GetSelectedAction() => DataContext.GetSelectedAction();
        public IList<ActionEntity> GetActions() => DataContext.GetActions();
        public void SetSelectedMaterial(MaterialEntity material) => DataContext.SetSelectedMaterial(material);
        public MaterialEntity GetSelectedMaterial() => DataContext.GetSelectedMaterial();
        public IList<MaterialEntity> GetMaterials() => DataContext.GetMaterials();
        /// <summary>
        /// Goes through the activity, which updates the job location and then raises Complete.
        /// </summary>
        public void CompleteJob() => DataContext.CompleteJob();
        public IList<PaymentTypeEntity> GetPaymentTypes() => DataContext.GetPaymentTypes();
    }
}
