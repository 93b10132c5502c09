/*
 * Shows a dialog where the user picks a disposal site and then one of that site's materials, and
 * reports the choice to the hosting activity. The host must implement the nested context
 * interface: it supplies the site list and, on save, receives the site name, material description
 * and waste-flow number. Filter texts and selected ids live in one Bundle, which is saved under a
 * single key and restored in OnCreate, so after recreation the cached site and material entities
 * are looked up again from their stored ids. OnCreateContentView wires both lists and their search
 * views: clicking a site resets the material choice and reloads that site's materials, the search
 * texts narrow each list, and clicking a material enables Save.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using SYNOLIO.Mobile.GarvoTra.Client;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Adapter;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Util;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Android;
using SYNOLIO.Mobile.Client.Android.Widgets;
using Java.Lang;
using Timer = System.Timers.Timer;


namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Dialog
{
    using View = global::Android.Views.View;
    public class SelectSiteAndMaterialDialog : MobileDialogFragment
    {
        /// <summary>
        /// Key under which the whole state bundle is nested inside the saved instance state.
        /// </summary>
        private const string StateKey = "SelectSiteAndMaterialDialog_State";
        private View view;
        protected MaterialEntity selectedMaterial;

        private List<MaterialEntity> materialsAndWasteflows;

        /// <summary>
        /// Backing store for the filter-text and id properties below; OnCreate replaces it with the
        /// restored bundle. A missing key reads as null for strings and 0 for ints, and 0 is
        /// treated as no selection.
        /// </summary>
        private Bundle state = new Bundle();

        /// <summary>
        /// Casts the hosting activity on every access; NewInstance rejects an activity without this
        /// interface, so the cast holds for the activity it was created with.
        /// </summary>
        protected ISelectSiteAndMaterialDialogContext DataContext => (ISelectSiteAndMaterialDialogContext)Activity;

        protected string FilterSiteText
        {
            get { return state.GetString("FilterSiteText"); }
            set { state.PutString("FilterSiteText", value); }
        }

        protected MaterialEntity SelectedMaterial
        {
            get
            {
                // After restoration the field is null but the id survives, so the material is
                // found again among the selected site's materials; the result stays null if
                // nothing matches.
                if (selectedMaterial == null && SelectedMaterialItemId > 0 && selectedDisposalSite != null)
                {
                    selectedMaterial = selectedDisposalSite.SiteMaterials.FirstOrDefault(p => p.MaterialId == SelectedMaterialItemId);
                }
                return selectedMaterial;
            }
            set
            {
                selectedMaterial = value;
                // Clearing the selection stores 0, which the lazy getter reads as nothing
                // selected.
                SelectedMaterialItemId = value?.MaterialId ?? 0;
            }
        }

        protected int SelectedMaterialItemId
        {
            get { return state.GetInt("SelectedMaterialItemId"); }
            set { state.PutInt("SelectedMaterialItemId", value); }
        }

        protected string FilterMaterialText
        {
            get { return state.GetString("FilterMaterialText"); }
            set { state.PutString("FilterMaterialText", value); }
        }

        protected string SelectedSiteName
        {
            get { return state.GetString("SelectedSiteName"); }
            set { state.PutString("SelectedSiteName", value); }
        }

        protected int SelectedDisposalSiteId
        {
            get { return state.GetInt("SelectedDisposalSiteId"); }
            set { state.PutInt("SelectedDisposalSiteId", value); }
        }

        protected DisposalSupplierSiteEntity SelectedDisposalSite
        {
            get
            {
                // Lazy lookup by stored id, like SelectedMaterial; it only resolves once
                // disposalSites has been filled in OnCreateContentView.
                if (selectedDisposalSite == null && SelectedDisposalSiteId > 0 && disposalSites.Count > 0)
                {
                    selectedDisposalSite = disposalSites.FirstOrDefault(p => p.SupplierSiteId == SelectedDisposalSiteId);
                }
                return selectedDisposalSite;
            }
            set
            {
                selectedDisposalSite = value;
                SelectedDisposalSiteId = value?.SupplierSiteId ?? 0;
            }
        }

        private List<DisposalSupplierSiteEntity> disposalSites;
        protected DisposalSupplierSiteEntity selectedDisposalSite;
        readonly List<(DisposalSupplierSiteEntity disposalSupplierSiteEntity, List<MaterialEntity> materialList)> data = new List<(DisposalSupplierSiteEntity disposalSupplierSiteEntity, List<MaterialEntity> materialList)>();

        private DisposalSiteAdapter siteListAdapter;
        private SiteMaterialsAdapter materialListAdapter;

        public SelectSiteAndMaterialDialog()
        {
        }

        public static SelectSiteAndMaterialDialog NewInstance(Activity context)
        {
            // Fails early with ArgumentException, because DataContext and the save handler depend
            // on the activity implementing the interface.
            if (!(context is ISelectSiteAndMaterialDialogContext))
                throw new ArgumentException("context must implement ISelectSiteAndMaterialDialogContext");

            var dialog = new SelectSiteAndMaterialDialog();
            dialog.SetStyle(DialogFragment.StyleNoTitle, Resource.Style.BaseDialogFragment);
            // Not cancelable, so the dialog closes only through its own Cancel or Save buttons.
            dialog.Cancelable = false;

            return dialog;
        }

        public override View OnCreateContentView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            view = inflater.Inflate(Resource.Layout.select_site_and_material_dialog, null, false);

            if (view != null)
            {
                var siteList = view.FindViewById<ListView>(Resource.Id.siteList);
                var materialList = view.FindViewById<ListView>(Resource.Id.materialList);
                var filterMaterialSearchView = view.FindViewById<SearchView>(Resource.Id.filterMaterialSearchView);
                var filterSiteTextView = view.FindViewById<SearchView>(Resource.Id.filterSiteSearchView);
                var cancelButton = view.FindViewById<Button>(Resource.Id.cancelButton);
                var saveButton = view.FindViewById<Button>(Resource.Id.saveButton);
                var cancelSearchIcon = view.FindViewById<ImageView>(Resource.Id.imgCancelEntityList);

                IsKeyboardAddedFromTheChild = true;

                cancelSearchIcon.Click += delegate { HideKeyboard((Activity)Activity, view); };

                // When saved filter text exists, the first QueryTextChange must not overwrite it
                // with the empty query. That first event clears its flag and calls SetQuery with
                // the stored text, which raises the event again and filters normally. Example:
                // FilterSiteText "north" is restored, the first event sets the query to "north",
                // and the second event filters the sites by "north".
                var isInitialMaterialSearchTrigger = false;
                var isInitialSiteSearchTrigger = false;

                // Update Search text if fields not empty
                if (!string.IsNullOrEmpty(FilterSiteText) || !string.IsNullOrEmpty(FilterMaterialText))
                {
                    isInitialSiteSearchTrigger = true;
                    isInitialMaterialSearchTrigger = true;
                }

                // A null site list from the context becomes an empty list. When the configuration
                // asks for it, sites are ordered nearest first by Distance.
                disposalSites = DataContext.DisposalSites ?? new List<DisposalSupplierSiteEntity>();
                if (ApplicationManager.Instance.GetConfiguration().ReorderNearDisposalSites)
                {
                    disposalSites = disposalSites.OrderBy(o => o.Distance).ToList();
                }

                // Set default disposal site in case this dialog is called without a default disposal site set
                if (disposalSites.Count > 0)
                {
                    // Restores the site kept in state, or defaults to the first site so the
                    // material list opens with content.
                    if (SelectedDisposalSiteId > 0)
                    {
                        SelectedDisposalSite = disposalSites.First(ds => ds.SupplierSiteId == SelectedDisposalSiteId);
                    }
                    else
                    {
                        SelectedDisposalSite = disposalSites.First();
                    }
                }

                // The initial materials are ordered by SearchText, and the list is empty when no
                // site is selected.
                var sortedMaterials = SelectedDisposalSite?.SiteMaterials?.OrderBy(o => o.SearchText).ToList() ?? new List<MaterialEntity>();
                materialListAdapter = new SiteMaterialsAdapter(ParentContext, sortedMaterials);
                materialList.Adapter = materialListAdapter;

                siteListAdapter = new DisposalSiteAdapter(ParentContext, disposalSites);
                siteList.Adapter = siteListAdapter;

                // Switching site clears the material search, checked row and selection, and
                // disables Save, so a material from the previous site can't be saved.
                siteList.ItemClick += (s, e) =>
                {
                    filterMaterialSearchView?.SetQuery(string.Empty, true);
                    materialList.ClearChoices();
                    SelectedMaterial = null;
                    saveButton.Enabled = false;

                    if (FilterSiteText == null)
                    {
                        FilterSiteText = string.Empty;
                    }

                    // Ignores positions beyond the adapter's current, possibly filtered, item
                    // count.
                    if (e.Position >= siteListAdapter.Count)
                        return;

                    SelectedDisposalSite = siteListAdapter[e.Position];
                    // After a site click the materials are ordered by Description, while the
                    // initial list and the filtered list use SearchText.
                    materialsAndWasteflows = SelectedDisposalSite?.SiteMaterials?.OrderBy(o => o.Description).ToList();
                    materialListAdapter.SetItems(materialsAndWasteflows);
                };

                filterSiteTextView.QueryTextChange += (s, e) =>
                {
                    if (!isInitialSiteSearchTrigger)
                    {
                        // Lowercases the query and keeps the sites whose lowercased name contains
                        // it.
                        FilterSiteText = filterSiteTextView.Query.ToString().ToLower();
                        siteList.ClearTextFilter();

                        var filterSites = disposalSites.Where(n => n.SiteName.ToLower().Contains(FilterSiteText)).ToList();
                        // Re-checks the selected site at its index in the filtered list. Example:
                        // with sites A, B, C, C selected and a filter giving [B, C], row 1 is
                        // checked.
                        if (filterSites.Count > 0 && SelectedDisposalSite != null && SelectedDisposalSite.SiteName.ContainsIgnoreCase(FilterSiteText))
                        {
                            var item = filterSites.IndexOf(SelectedDisposalSite);
                            if (item >= 0)
                            {
                                siteList.SetItemChecked(item, true);
                            }
                        }

                        siteListAdapter.SetItems(filterSites);
                    }
                    else
                    {
                        isInitialSiteSearchTrigger = false;
                        filterSiteTextView.SetQuery(FilterSiteText, true);
                    }
                };

                siteListAdapter.NotifyDataSetChanged();
                materialList.ItemClick += (s, e) =>
                {
                    if (e.Position >= materialListAdapter.Count)
                        return;

                    SelectedMaterial = materialListAdapter[e.Position];
                    saveButton.Enabled = true;
                };

                filterMaterialSearchView.QueryTextChange += (s, e) =>
                {
                    // Material filtering runs only while a site is selected. Otherwise the event
                    // is ignored, and the initial-trigger flag stays set.
                    if (SelectedDisposalSiteId > 0)
                    {
                        if (!isInitialMaterialSearchTrigger)
                        {
                            FilterMaterialText = filterMaterialSearchView.Query?.ToLower() ?? string.Empty;

                            // Matches against e.NewText without regard to case, then orders by
                            // SearchText. The stored FilterMaterialText is the lowercased query.
                            materialsAndWasteflows = SelectedDisposalSite.SiteMaterials
                                .Where(m => m.SearchText.ContainsIgnoreCase(e.NewText))
                                .OrderBy(o => o.SearchText)
                                .ToList();

                            // Keeps the current material checked at its new position when it
                            // survives the filter.
                            if (materialsAndWasteflows.Count > 0 && SelectedMaterial != null && SelectedMaterial.SearchText.ContainsIgnoreCase(e.NewText))
                            {
                                var item = materialsAndWasteflows.IndexOf(SelectedMaterial);
                                if (item >= 0)
                                {
                                    materialList.SetItemChecked(item, true);
                                }
                            }

                            materialListAdapter.SetItems(materialsAndWasteflows);
                        }
                        else
                        {
                            isInitialMaterialSearchTrigger = false;
                            filterMaterialSearchView.SetQuery(FilterMaterialText, true);
                        }
                    }
                };

                // Save starts disabled unless a material object is already held in the field.
                saveButton.Enabled = selectedMaterial != null;

                cancelButton.Click += (s, e) =>
                {
                    Dismiss();
                };
                saveButton.Click += (s, e) =>
                {
                    // Sends site name, material description and waste-flow number to the host,
                    // then closes the dialog.
                    DataContext.OnItemSelected(SelectedDisposalSite.SiteName, SelectedMaterial.Description, SelectedMaterial.WasteFlowNumber);
                    Dismiss();
                };
            }

            return view;
        }


        /// <summary>
        /// Nests the whole state bundle so that every property survives recreation under one key.
        /// </summary>
        public override void OnSaveInstanceState(Bundle outState)
        {
            outState.PutBundle(StateKey, state);
            base.OnSaveInstanceState(outState);
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            // The restored bundle replaces the fresh one, so the property getters read the saved
            // values. The cached entity fields start null and are looked up again on demand.
            if (savedInstanceState != null)
            {
                state = savedInstanceState.GetBundle(StateKey);
            }

            // Needs to be called last
            base.OnCreate(savedInstanceState);
        }

        public override void Dismiss()
        {
            // Hides the soft keyboard only when a view in the dialog holds focus, using the dialog
            // view's window token.
            if (view.FindFocus() != null)
            {
                var imm = (global::Android.Views.InputMethods.InputMethodManager)Activity.GetSystemService(Context.InputMethodService);
                imm.HideSoftInputFromWindow(view.WindowToken, global::Android.Views.InputMethods.HideSoftInputFlags.None);
            }
            base.Dismiss();
        }


        public override void OnResume()
        {
            base.OnResume();

            // Skips sizing when the dialog has no window.
            if (Dialog.Window == null)
                return;

            if (Resources.DisplayMetrics != null)
            {
                double height;
                double width;

                // Sizes the dialog relative to the screen: 80% of the height and 70% of the width
                // in landscape, 60% and 90% in portrait. Example: a 1080×1920 portrait screen
                // gives 972×1152 pixels, and the int cast truncates fractions.
                if (Resources.Configuration.Orientation == global::Android.Content.Res.Orientation.Landscape)
                {
                    height = Resources.DisplayMetrics.HeightPixels * 0.8;
                    width = Resources.DisplayMetrics.WidthPixels * 0.7;
                }
                else
                {
                    height = Resources.DisplayMetrics.HeightPixels * 0.6;
                    width = Resources.DisplayMetrics.WidthPixels * 0.9;
                }
                Dialog.Window.SetLayout((int)width, (int)height);
            }
        }

        /// <summary>
        /// Contract for the hosting activity: it provides the sites to choose from and receives the
        /// chosen site name, material description and waste-flow number.
        /// </summary>
        public interface ISelectSiteAndMaterialDialogContext
        {
            void OnItemSelected(string selectedSite, string selectedMaterial, string selectedWorkFlowNumber);
            List<DisposalSupplierSiteEntity> DisposalSites { get; }
        }
    }
}
