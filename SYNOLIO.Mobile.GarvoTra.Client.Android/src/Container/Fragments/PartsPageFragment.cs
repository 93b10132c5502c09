/*
 * Shows a job's parts in a list sorted by planned quantity (highest first) and then by container
 * type description, and lets the user change a part's quantity through an editor dialog. The list
 * is rebuilt from the data context's GetParts when the fragment resumes, after each save in the
 * dialog, and whenever the context raises PartsChanged. The fragment listens for PartsChanged only
 * between OnStart and OnStop. The next and back buttons hand navigation to the base page's OnNext
 * and OnBack.
 */
using SYNOLIO.Mobile.GarvoTra.Client.Android.Container.Adapter;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Container.Dialog;
using SYNOLIO.Mobile.GarvoTra.Entity;
using System.Linq;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using System.Collections.Generic;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Container.Fragments
{
    using View = global::Android.Views.View;
    public class PartsPageFragment : ContainerJobDetailsPageFragment
    {
        /// <summary>
        /// An explicit cast, so reading this throws InvalidCastException if the base context does
        /// not implement IPartsEditorJobContext.
        /// </summary>
        protected new IPartsEditorJobContext DataContext
        {
            get { return (IPartsEditorJobContext)base.DataContext; }
        }

        /// <summary>
        /// Looked up from the fragment's root view on every read rather than cached.
        /// </summary>
        private ListView PartList
        {
            get { return View.FindViewById<ListView>(Resource.Id.partList); }
        }

        /// <summary>
        /// Replaced by a newly sorted list on each refresh, so it always holds the same items, in
        /// the same order, that the current adapter was built from.
        /// </summary>
        protected List<ContainerJobDetailEntity> Parts = new List<ContainerJobDetailEntity>();

        #region Fragment Functions: Construction & Create View

        public static PartsPageFragment NewPartsPageInstance(string title)
        {
            var fragment = new PartsPageFragment();
            fragment.Arguments = new Bundle();
            // The empty bundle gives the shared base factory an arguments object to work with, and
            // the result is cast back with as.
            return ContainerJobDetailsPageFragment.NewInstance(fragment, title) as PartsPageFragment;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.container_parts_page, container, false);

            // set up parts listing
            var partList = view.FindViewById<ListView>(Resource.Id.partList);
            partList.ItemClick += (s, e) =>
            {
                int position = e.Position;
                // The position indexes Parts in its sorted order, so tapping the first row edits
                // the part with the highest planned quantity.
                this.EditPart(Parts[position]);
            };

            // set up next
            var nextButton = view.FindViewById<Button>(Resource.Id.partNextButton);
            nextButton.Click += (s, e) =>
            {
                this.OnNext();
            };

            // set up back
            var backButton = view.FindViewById<Button>(Resource.Id.partBackButton);
            backButton.Click += (s, e) =>
            {
                this.OnBack();
            };

            return view;
        }

        #endregion



        #region Fragment Functions: Fragment Lifecyle Handling

        public override void OnResume()
        {
            base.OnResume();
            // Rebuilding here picks up any changes made to the parts while the fragment was not in
            // the foreground.
            this.RefreshPartList();
        }

        public override void OnStart()
        {
            base.OnStart();
            // Subscribing here and unsubscribing in OnStop pairs the two, so the handler is
            // attached at most once and is removed before the fragment stops.
            this.DataContext.PartsChanged += OnPartsChanged;
        }

        public override void OnStop()
        {
            this.DataContext.PartsChanged -= OnPartsChanged;
            base.OnStop();
        }

        #endregion



        /// <summary>
        /// Clears and refills Parts, sorts them, then gives the list view a new adapter rather than
        /// updating the old one. For example, planned quantities 2, 5, 5 with descriptions B, C, A
        /// come out as 5 A, 5 C, 2 B.
        /// </summary>
        private void RefreshPartList()
        {
            // add to parts list
            this.Parts.Clear();
            this.Parts.AddRange(this.DataContext.GetParts());

            // order by planned quantity so highest one first
            this.Parts = this.Parts
                .OrderByDescending(p => p.PlannedQuantity)
                .ThenBy(p => p.ContainerTypeDescription)
                .ToList();

            // refresh the adapter
            if (this.PartList != null)
            {
                // The adapter takes the parent fragment's activity as its context, so this
                // fragment must be attached under a parent fragment.
                this.PartList.Adapter = new ContainerJobPartAdapter(this.ParentFragment.Activity, this.Parts);
            }
        }

        private void EditPart(ContainerJobDetailEntity containerJobDetailEntity)
        {
            // create the dialog
            var dialog = PartEditorDialog.NewInstance(this.ParentFragment.Activity, containerJobDetailEntity);
            // A new handler for each dialog. It writes the quantity back onto the tapped entity,
            // passes that entity to the context, and then refreshes so the new quantity and order
            // show.
            dialog.Saved += (s, e) =>
            {
                // set quantity
                containerJobDetailEntity.Quantity = e.Quantity;

                // send the new part data
                this.DataContext.SetPart(containerJobDetailEntity);

                this.RefreshPartList();
            };

            // display it
            dialog.Show(this.ChildFragmentManager, "PartEditor");
        }

        /// <summary>
        /// Has no parameters, to match the PartsChanged event it is attached to.
        /// </summary>
        private void OnPartsChanged()
        {
            this.RefreshPartList();
        }
    }
}
