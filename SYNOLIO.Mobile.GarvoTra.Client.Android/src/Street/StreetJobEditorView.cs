/*
 * Runs an Android activity that turns the generic job editor into a street collection-job editor.
 * It swaps the base details tab for a street-job details tab and adds a tab for booking additional
 * jobs from service agreement prices. Outside callers push lists of materials, no-weight reasons
 * and payment types in through the Set methods and read selections back through the Get methods.
 * Setting a selection finds the matching item by id, writes that id onto the job and then fires
 * the matching change callback. The lists and fragments are created in OnCreate, so the setters
 * and getters only work after it has run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Street;
using SYNOLIO.Mobile.GarvoTra.Client.Street.View;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client.Android;
using AndroidX.AppCompat.App;
using AndroidX.Fragment.App;
using SYNOLIO.Mobile.GarvoTra.Client.View;
using Android.Content;
using ActionBar = AndroidX.AppCompat.App.ActionBar;
using FragmentTransaction = AndroidX.Fragment.App.FragmentTransaction;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Street
{
    public class StreetJobEditorView : JobEditorView, IStreetJobEditorView, IStreetJobContext
    {
        /// <summary>
        /// Fragment that shows the stored service agreement prices as a checkable list, plus a
        /// submit button. It reads the prices once, when its view is created, so prices set later
        /// appear only after the view is rebuilt.
        /// </summary>
        private class JobAdditionalJobsFragment : StreetJobEditorFragment
        {
            public JobAdditionalJobsFragment()
            {
            }

            public override global::Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
            {
                global::Android.Views.View view = base.OnCreateView(inflater, container, savedInstanceState);

                // Without a job, the layout is returned as inflated: the list is not filled and
                // the button gets no handler.
                if (EditorActivity.Job == null)
                    return view;

                // Multiple choice lets several prices be ticked;
                // GetSelectedOrderServiceAgreementPrices reads them back from this same list view.
                view.FindViewById<CheckableEntityListView>(Resource.Id.checkableOrderServiceAgreementPriceListview).ChoiceMode = ChoiceMode.Multiple;

                if (EditorActivity.serviceAgreementPrices != null)
                {
                    view.FindViewById<CheckableEntityListView>(Resource.Id.checkableOrderServiceAgreementPriceListview)
                        .SetItems(EditorActivity, EditorActivity.serviceAgreementPrices.ToArray(), "Description");
                }

                // The click reads SubmitJobs when it happens, so a callback assigned after the
                // view was built is still used.
                view.FindViewById<Button>(Resource.Id.btnSubmitJobs).Click += (s, e) =>
                {
                    if (EditorActivity.SubmitJobs != null)
                    {
                        EditorActivity.SubmitJobs();
                    }
                };

                return view;
            }

            protected override int GetLayoutResourceId() => Resource.Layout.ActivityJobEditorAdditionalJobs;
        }

        protected abstract class StreetJobEditorFragment : JobEditorView.JobFragment
        {
            protected StreetJobEditorFragment()
            {
            }

            protected StreetJobEditorFragment(IntPtr javaReference, JniHandleOwnership transfer)
                : base(javaReference, transfer)
            {
            }

            /// <summary>
            /// Null when the fragment is not attached to a StreetJobEditorView, because of the "as"
            /// cast.
            /// </summary>
            protected StreetJobEditorView EditorActivity => Activity as StreetJobEditorView;
        }

        /// <summary>
        /// These names are written to _currentTabName by OnTabSelected and matched in
        /// SetCurrentTab.
        /// </summary>
        private const string TABNAME_ADDITIONALJOBS = "AdditionalJobs";
        private const string TABNAME_STREETJOBDETAILS = "StreetJobDetails";

        private IList<ServiceAgreementPriceEntity> serviceAgreementPrices;

        private ActionBar.Tab additionalJobsTab;
        private ActionBar.Tab streetJobDetailsTab;

        private StreetJobEditorFragment additionalJobsFragment;
        private StreetJobDetailsFragment streetJobDetailsFragment;

        /// <summary>
        /// Reads Job as a CollectionJobEntity and yields null for any other job type; the setter
        /// writes straight to Job.
        /// </summary>
        public CollectionJobEntity StreetJob { 
            get => Job as CollectionJobEntity; 
            set
            {
                Job = value;
            }
        }

        private DisposalSupplierSiteEntity disposalSite;
        public DisposalSupplierSiteEntity DisposalSite { 
            get => disposalSite; 
            set
            {
                this.disposalSite = value;
            }
        }

        public Action SubmitJobs { get; set; }
        public Action<MaterialEntity> SelectedMaterialChanged { get; set; }
        private List<MaterialEntity> Materials { get; set; }
        private MaterialEntity SelectedMaterial { get; set; }

        protected List<ReasonEntity> NoWeightReasons { get; set; }
        protected ReasonEntity SelectedNoWeightReason { get; set; }
        public Action<ReasonEntity> SelectedNoWeightReasonChanged { get; set; }

        protected List<PaymentTypeEntity> PaymentTypes { get; set; }
        protected PaymentTypeEntity SelectedPaymentType { get; set; }

        /// <summary>
        /// Returns an empty list when the fragment's view does not exist yet or nothing is
        /// selected. Otherwise it casts each selected entity, and Cast throws InvalidCastException
        /// if one is not a ServiceAgreementPriceEntity.
        /// </summary>
        public IList<ServiceAgreementPriceEntity> GetSelectedOrderServiceAgreementPrices()
        {
            if (additionalJobsFragment == null || additionalJobsFragment.View == null)
                return new List<ServiceAgreementPriceEntity>();

            var sapSelectionListView = additionalJobsFragment.View.FindViewById<CheckableEntityListView>(Resource.Id.checkableOrderServiceAgreementPriceListview);
            var items = sapSelectionListView.SelectedEntities;

            if (items == null)
                return new List<ServiceAgreementPriceEntity>();

            return items.Cast<ServiceAgreementPriceEntity>().ToList();
        }

        /// <summary>
        /// Stores the reference only; the additional-jobs fragment reads it when its view is next
        /// created.
        /// </summary>
        public void SetOrderServiceAgreementPrices(IList<ServiceAgreementPriceEntity> serviceAgreementPrices)
        {
            this.serviceAgreementPrices = serviceAgreementPrices;
        }

        /// <summary>
        /// Acts only when the requested state differs from the current one. For example, false
        /// while the tab exists removes it and nulls the field, so a later true adds a fresh tab;
        /// repeating the same value does nothing.
        /// </summary>
        public void SetSubmitJobsVisibility(bool submitJobsEnabled)
        {
            if (submitJobsEnabled && additionalJobsTab == null)
            {
                AddAdditionalJobsTab();
            }
            else if (!submitJobsEnabled && additionalJobsTab != null)
            {
                SupportActionBar.RemoveTab(additionalJobsTab);
                additionalJobsTab = null;
            }
        }

        public void SetSelectedMaterial(MaterialEntity material)
        {
            // Looks up by MaterialId so that the stored selection is the instance from Materials,
            // not the argument. A null argument or no match clears the selection but leaves
            // DeviceMaterialId on the job unchanged and fires no callback.
            SelectedMaterial = material == null ? null : Materials.FirstOrDefault(m => m.MaterialId == material.MaterialId);
            if (SelectedMaterial != null)
            {
                StreetJob.DeviceMaterialId = SelectedMaterial.MaterialId;
                StreetJob.MaterialDescription = SelectedMaterial.Description;

                if (SelectedMaterialChanged != null)
                {
                    // The callback gets the argument passed in, not the matched list instance.
                    SelectedMaterialChanged(material);
                }
            }
        }

        public void SetDisposalSite(DisposalSupplierSiteEntity disposalSite)
        {
            DisposalSite = disposalSite;
        }

        public MaterialEntity GetSelectedMaterial()
        {
            return SelectedMaterial;
        }

        public IList<MaterialEntity> GetMaterials()
        {
            return Materials;
        }

        public void SetMaterials(IList<MaterialEntity> materials)
        {
            // Clears and refills the existing list instead of replacing it, so a list returned
            // earlier by GetMaterials sees the new items.
            Materials.Clear();
            Materials.AddRange(materials);
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

			Window.SetSoftInputMode(SoftInput.StateUnchanged);

			// Fragments are built once per activity instance and reused each time their tab is
			// selected.
			additionalJobsFragment = new JobAdditionalJobsFragment();
            streetJobDetailsFragment = new StreetJobDetailsFragment();

            Materials = new List<MaterialEntity>();

            NoWeightReasons = new List<ReasonEntity>();

            PaymentTypes = new List<PaymentTypeEntity>();
        }

        /// <summary>
        /// The base details tab is removed in AddStreetJobDetailsTab. Its name is therefore mapped
        /// to the street details tab before base.OnResume, so any use of _currentTabName there
        /// names a tab that still exists.
        /// </summary>
        protected override void OnResume()
        {
            if (_currentTabName == TABNAME_DETAILS)
            {
                _currentTabName = TABNAME_STREETJOBDETAILS;
            }

            base.OnResume();
        }

        protected override void AddTabs()
        {
            // Base tabs come first so that _detailsTab exists when AddStreetJobDetailsTab removes
            // it.
            base.AddTabs();

            AddStreetJobDetailsTab();

            AddAdditionalJobsTab();
        }

        protected override void SetCurrentTab(string tabName)
        {
            // Only the two street tab names are handled here; every name, including these, is then
            // passed on to the base.
            switch (tabName)
            {
                case TABNAME_ADDITIONALJOBS:
                    SupportActionBar.SelectTab(additionalJobsTab);
                    break;
                case TABNAME_STREETJOBDETAILS:
                    SupportActionBar.SelectTab(streetJobDetailsTab);
                    break;
            }

            base.SetCurrentTab(tabName);
        }

        public override void OnTabSelected(ActionBar.Tab tab, FragmentTransaction ft)
        {
            // Each street tab swaps its own fragment into fragmentContainer and records its name.
            // Tabs not owned here go to the base handler.
            if (tab == additionalJobsTab)
            {
                if (additionalJobsFragment != null)
                {
                    ft.Replace(Resource.Id.fragmentContainer, additionalJobsFragment);
                }

                _currentTabName = TABNAME_ADDITIONALJOBS;
            }
            else if (tab == streetJobDetailsTab)
            {
                if (streetJobDetailsFragment != null)
                {
                    ft.Replace(Resource.Id.fragmentContainer, streetJobDetailsFragment);
                }

                _currentTabName = TABNAME_STREETJOBDETAILS;
            }
            else
            {
                base.OnTabSelected(tab, ft);
            }
        }

        private void AddStreetJobDetailsTab()
        {
            // Replaces the base details tab: the new tab is inserted at position 0 and then
            // selected.
            SupportActionBar.RemoveTab(_detailsTab);
            streetJobDetailsTab = SupportActionBar.NewTab();
            streetJobDetailsTab.SetIcon(Resource.Drawable.icon_job);
            streetJobDetailsTab.SetTabListener(this);
            SupportActionBar.AddTab(streetJobDetailsTab, 0);

            SetCurrentTab(TABNAME_STREETJOBDETAILS);
        }

        private void AddAdditionalJobsTab()
        {
            additionalJobsTab = SupportActionBar.NewTab();
            additionalJobsTab.SetIcon(Resource.Drawable.icon_material);
            additionalJobsTab.SetTabListener(this);
            // Added without being selected, so the details tab stays current.
            SupportActionBar.AddTab(additionalJobsTab, false);
        }

		public IList<ReasonEntity> GetNoWeightReasons()
		{
			return NoWeightReasons;
		}

		public ReasonEntity GetSelectedNoWeightReason()
		{
			return SelectedNoWeightReason;
		}

		public void SetNoWeightReasons(IList<ReasonEntity> reasons)
		{
            NoWeightReasons.Clear();

            NoWeightReasons.AddRange(reasons);
        }

		public void SetSelectedNoWeightReason(ReasonEntity reason)
		{
			// Follows the same lookup-by-id rule as SetSelectedMaterial, but writes
			// DeviceNoWeightReasonId onto Job itself, which needs no cast to CollectionJobEntity.
			SelectedNoWeightReason = reason == null ? null : NoWeightReasons.FirstOrDefault(m => m.ReasonId == reason.ReasonId);

			if (SelectedNoWeightReason != null)
			{
				Job.DeviceNoWeightReasonId = SelectedNoWeightReason.ReasonId;

                if (SelectedNoWeightReasonChanged != null)
				{
                    SelectedNoWeightReasonChanged(reason);
                }
			}
		}

		public IList<PaymentTypeEntity> GetPaymentTypes()
		{
			return PaymentTypes;
		}

		public PaymentTypeEntity GetSelectedPaymentType()
		{
			return SelectedPaymentType;
		}

		public void SetPaymentTypes(IList<PaymentTypeEntity> paymentTypes)
		{
			PaymentTypes.Clear();

			PaymentTypes.AddRange(paymentTypes);
            // Hands the same list instance to the details fragment, so the fragment must already
            // exist, as it does after OnCreate.
            streetJobDetailsFragment.PaymentTypes = PaymentTypes;
        }
	}
}
