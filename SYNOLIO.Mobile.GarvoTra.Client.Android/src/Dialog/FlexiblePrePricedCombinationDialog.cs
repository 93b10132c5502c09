/*
 * Shows a dialog for picking one container type and material pair from a fixed list of allowed
 * combinations and entering its quantities, then hands the result to the hosting activity through
 * IFlexiblePrePricedDialogContext. NewInstance copies the inputs into a set of Bundle-backed
 * properties, with the lists stored as JSON, and OnSaveInstanceState and OnCreate carry that
 * bundle across recreation. OnCreateContentView builds two linked lists, where choosing a
 * container filters the materials. It replays the stored selection through the same click handlers
 * and picks one of three quantity layouts from the combination type and flags. The OK button
 * validates in DeliveryOrUncollectedOkDialogClick or PrePricedOkDialogClick, asks the context to
 * drop the starting combination when a different one was chosen, and sends the new combination for
 * update.
 */
namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Dialog
{
    using global::Android.App;
    using global::Android.Content;
    using global::Android.OS;
    using global::Android.Text;
    using global::Android.Views;
    using global::Android.Views.InputMethods;
    using global::Android.Widget;
    using SYNOLIO.Mobile.GarvoTra.Client.Android.Adapter;
    using SYNOLIO.Mobile.GarvoTra.Client.Android.Util;
    using SYNOLIO.Mobile.GarvoTra.Client.View;
    using SYNOLIO.Mobile.GarvoTra.Entity;
    using SYNOLIO.Mobile.Client.Android.Widgets;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    /// <summary>
    /// A dialog fragment that is also its own button listener; all its data lives in the state
    /// bundle, and the selection positions are rebuilt from it whenever the view is created.
    /// </summary>
    public class FlexiblePrePricedCombinationDialog : MobileDialogFragment, MobileDialogFragment.IMobileDialogEventListener
    {
        /// <summary>
        /// Tag given to the OK button in AddButton and matched in DialogButtonClicked; the cancel
        /// button uses the literal "CANCEL" in both places instead.
        /// </summary>
        private const string OkButtonTag = "BUTTON_OK";
        /// <summary>
        /// Key under which the whole state bundle is nested in the saved-instance bundle;
        /// OnSaveInstanceState writes it and OnCreate reads it, so both must use the same key.
        /// </summary>
        private const string StateKey = "FlexiblePrePricedCombinationDialogEditor_State";

        /// <summary>
        /// Single store behind every property below. Each setter writes straight into it, so
        /// anything assigned here is what OnSaveInstanceState saves and OnCreate restores; a fresh
        /// instance starts empty, where ints read as 0, bools as false and strings as null.
        /// </summary>
        private Bundle state = new Bundle();

        /// <summary>
        /// Root of the inflated layout, kept so the helper methods and the OK and cancel paths can
        /// look up views and the window token after OnCreateContentView returns.
        /// </summary>
        private View view;

        /// <summary>
        /// Casts whatever activity the fragment is attached to, so that activity must implement
        /// IFlexiblePrePricedDialogContext or the cast throws; NewInstance only checks the activity
        /// it is given.
        /// </summary>
        protected IFlexiblePrePricedDialogContext DataContext
        {
            get { return (IFlexiblePrePricedDialogContext)Activity; }
        }

        /// <summary>
        /// When true, the quantity is entered on the step-button panel even for pre-priced
        /// combinations, and PrePricedOkDialogClick takes the actual quantity from EnteredQuantity
        /// only.
        /// </summary>
        private bool IsRecordSummaryQuantity
        {
            get { return state.GetBoolean(nameof(IsRecordSummaryQuantity)); }
            set { state.PutBoolean(nameof(IsRecordSummaryQuantity), value); }
        }

        /// <summary>
        /// Combination id the dialog was opened with, or 0 when opened without one; compared with
        /// CombinationId on OK to decide whether the host must remove the old combination before
        /// the new one is applied.
        /// </summary>
        protected int OriginalCombinationId
        {
            get { return state.GetInt(nameof(OriginalCombinationId)); }
            set { state.PutInt(nameof(OriginalCombinationId), value); }
        }

        /// <summary>
        /// Id of the allowed pair matching the current container and material selection. It is
        /// cleared to 0 when either selection is removed or the container changes, and is sent as
        /// the id of the resulting combination.
        /// </summary>
        protected int CombinationId
        {
            get { return state.GetInt(nameof(CombinationId)); }
            set { state.PutInt(nameof(CombinationId), value); }
        }

        /// <summary>
        /// Currently selected container type, 0 when none; the container click handler compares
        /// against it to tell a change of container from a reselection of the same one.
        /// </summary>
        protected int ContainerTypeId
        {
            get { return state.GetInt(nameof(ContainerTypeId)); }
            set { state.PutInt(nameof(ContainerTypeId), value); }
        }

        protected int MaterialId
        {
            get { return state.GetInt(nameof(MaterialId)); }
            set { state.PutInt(nameof(MaterialId), value); }
        }

        /// <summary>
        /// Expected quantity as text, mirrored from the expected field by its TextChanged handler
        /// and parsed on OK by the pre-priced path only.
        /// </summary>
        protected string ExpectedQuantity
        {
            get { return state.GetString(nameof(ExpectedQuantity)); }
            set { state.PutString(nameof(ExpectedQuantity), value); }
        }

        /// <summary>
        /// Actual quantity as text from the editable actual field; forced to "0" when that field is
        /// hidden, and read only by the pre-priced OK path.
        /// </summary>
        protected string ActualQuantity
        {
            get { return state.GetString(nameof(ActualQuantity)); }
            set { state.PutString(nameof(ActualQuantity), value); }
        }

        /// <summary>
        /// Quantity from the step-button panel. It is stored under the key "UncollectedQuantity"
        /// rather than its own name, so anything reading the bundle directly must use that key.
        /// </summary>
        protected string EnteredQuantity
        {
            get { return state.GetString("UncollectedQuantity"); }
            set { state.PutString("UncollectedQuantity", value); }
        }

        /// <summary>
        /// Only consulted when the type is neither Delivery nor Uncollected and summary mode is
        /// off; the step-button panel takes precedence over it.
        /// </summary>
        protected bool HideActualQuantityField
        {
            get { return state.GetBoolean(nameof(HideActualQuantityField)); }
            set { state.PutBoolean(nameof(HideActualQuantityField), value); }
        }

        /// <summary>
        /// Stored as its integer value and cast back on read, so the enum's numeric values must
        /// stay stable between save and restore.
        /// </summary>
        protected MaterialCombinationType MaterialCombinationType
        {
            get { return (MaterialCombinationType)state.GetInt(nameof(MaterialCombinationType)); }
            set { state.PutInt(nameof(MaterialCombinationType), (int)value); }
        }

        /// <summary>
        /// Each read deserializes the stored JSON into a new list, so changing the returned list or
        /// its items has no effect until the list is assigned back. An empty or absent string, or
        /// JSON that parses to null, yields an empty list.
        /// </summary>
        protected List<ContainerTypeEntity> Containers
        {
            get
            {
                var containersJson = state.GetString(nameof(Containers));

                var containers = new List<ContainerTypeEntity>();
                
                if (!string.IsNullOrEmpty(containersJson))
                {
                    // Parsed as loose objects and copied field by field into new entities, so only
                    // the properties named below are carried over; each key is read by indexer and
                    // converted with ToObject.
                    var deserializedContainers = Newtonsoft.Json.JsonConvert.DeserializeObject<List<Newtonsoft.Json.Linq.JObject>>(containersJson);

                    if (deserializedContainers != null)
                    {
                        foreach (var deserializedContainer in deserializedContainers)
                        {
                            var container = new ContainerTypeEntity();
                            container.ContainerTypeId = deserializedContainer["ContainerTypeId"].ToObject<int>();
                            container.Description = deserializedContainer["Description"].ToObject<string>();
                            container.ShortName = deserializedContainer["ShortName"].ToObject<string>();
                            container.HideFromTopLevel = deserializedContainer["HideFromTopLevel"].ToObject<bool>();
                            container.Size = deserializedContainer["Size"].ToObject<double>();
                            container.ServiceIsUnScheduledMaterial = deserializedContainer["ServiceIsUnScheduledMaterial"].ToObject<bool>();
                            container.ServiceIsMaterialOut = deserializedContainer["ServiceIsMaterialOut"].ToObject<bool>();
                            container.ServiceIsCollection = deserializedContainer["ServiceIsCollection"].ToObject<bool>();
                            container.ServiceIsScheduled = deserializedContainer["ServiceIsScheduled"].ToObject<bool>();
                            container.ServiceIsWorkOrder = deserializedContainer["ServiceIsWorkOrder"].ToObject<bool>();
                            container.ServiceIsRouteWeighing = deserializedContainer["ServiceIsRouteWeighing"].ToObject<bool>();
                            container.ServiceIsTransferOut = deserializedContainer["ServiceIsTransferOut"].ToObject<bool>();
                            container.ServiceIsBrokerageOnly = deserializedContainer["ServiceIsBrokerageOnly"].ToObject<bool>();
                            container.ServiceIsManagement = deserializedContainer["ServiceIsManagement"].ToObject<bool>();
                            containers.Add(container);
                        }
                    }
                }

                return containers;
            }
            set
            {
                // Serializes the whole list as given; the getter reads back only the fields it
                // names.
                var containersJson = Newtonsoft.Json.JsonConvert.SerializeObject(value);
                state.PutString(nameof(Containers), containersJson);
            }
        }

        /// <summary>
        /// Same round trip as Containers, but materials read back carry only MaterialId and
        /// Description; every other MaterialEntity property is left at its default.
        /// </summary>
        protected List<MaterialEntity> Materials
        {
            get
            {
                var materialsJson = state.GetString(nameof(Materials));

                var materials = new List<MaterialEntity>();

                if (!string.IsNullOrEmpty(materialsJson))
                {
                    var deserializedMaterials = Newtonsoft.Json.JsonConvert.DeserializeObject<List<Newtonsoft.Json.Linq.JObject>>(materialsJson);

                    if (deserializedMaterials != null)
                    {
                        foreach (var deserializedMaterial in deserializedMaterials)
                        {
                            var material = new MaterialEntity();
                            material.MaterialId = deserializedMaterial["MaterialId"].ToObject<int>();
                            material.Description = deserializedMaterial["Description"].ToObject<string>();
                            materials.Add(material);
                        }
                    }
                }

                return materials;
            }
            set
            {
                var materialsJson = Newtonsoft.Json.JsonConvert.SerializeObject(value);
                state.PutString(nameof(Materials), materialsJson);
            }
        }

        /// <summary>
        /// Allowed container and material pairs; they drive the material filtering and supply the
        /// combination id and expected quantity for a selected pair. ActualQuantity is read back as
        /// a nullable int, so a null actual survives the round trip.
        /// </summary>
        protected List<JobContainerTypeMaterialCombination> ExtraCombinations
        {
            get
            {
                var combinationsJson = state.GetString(nameof(ExtraCombinations));

                var combinations = new List<JobContainerTypeMaterialCombination>();

                if (!string.IsNullOrEmpty(combinationsJson))
                {
                    var serializedCombinations = Newtonsoft.Json.JsonConvert.DeserializeObject<List<Newtonsoft.Json.Linq.JObject>>(combinationsJson);

                    if (serializedCombinations != null)
                    {
                        foreach (var serializedCombination in serializedCombinations)
                        {
                            var combination = new JobContainerTypeMaterialCombination();
                            combination.ContainerTypeMaterialCombinationId = serializedCombination["ContainerTypeMaterialCombinationId"].ToObject<int>();
                            combination.ContainerTypeId = serializedCombination["ContainerTypeId"].ToObject<int>();
                            combination.MaterialId = serializedCombination["MaterialId"].ToObject<int>();
                            combination.ExpectedQuantity = serializedCombination["ExpectedQuantity"].ToObject<int>();
                            combination.ActualQuantity = serializedCombination["ActualQuantity"].ToObject<int?>();
                            combination.ContainerTypeDescription = serializedCombination["ContainerTypeDescription"].ToObject<string>();
                            combination.MaterialDescription = serializedCombination["MaterialDescription"].ToObject<string>();

                            combinations.Add(combination);
                        }
                    }
                }

                return combinations;
            }
            set
            {
                var combinationsJson = Newtonsoft.Json.JsonConvert.SerializeObject(value);
                state.PutString(nameof(ExtraCombinations), combinationsJson);
            }
        }

        /// <summary>
        /// Builds a dialog whose state bundle holds everything needed to rebuild it;
        /// extraCombinations must not be null, since AddRange throws on null. A given
        /// containerJobCombination seeds the selection and is appended to the allowed pairs, so it
        /// can be reselected even when absent from extraCombinations. Example: expected 4 and
        /// actual null give ExpectedQuantity "4", ActualQuantity "0" and EnteredQuantity "4";
        /// actual 2 gives EnteredQuantity "2".
        /// </summary>
        public static FlexiblePrePricedCombinationDialog NewInstance(Activity context, JobContainerTypeMaterialCombination containerJobCombination, List<JobContainerTypeMaterialCombination> extraCombinations, List<ContainerTypeEntity> flexiblePrePricedContainers, List<MaterialEntity> flexiblePrePricedMaterials, bool hideActualQuantity = false, bool isRecordSummaryQuantity = false, MaterialCombinationType materialCombinationType = MaterialCombinationType.PrePriced)
        {
            // Fails as soon as the dialog is created when the activity cannot receive the results,
            // rather than when OK is pressed.
            if (!(context is IFlexiblePrePricedDialogContext))
            {
                throw new ArgumentException("context must implement IFlexiblePrePricedDialogContext");
            }

            // Copies into a new list so appending the starting combination does not change the
            // caller's list.
            var combinations = new List<JobContainerTypeMaterialCombination>();
            combinations.AddRange(extraCombinations);
            
            var dialog = new FlexiblePrePricedCombinationDialog();
            dialog.Title = GetDialogTitle(context, materialCombinationType, isRecordSummaryQuantity);
            dialog.IsRecordSummaryQuantity = isRecordSummaryQuantity;

            if (containerJobCombination != null)
            {
                // Original and current ids start equal, so pressing OK without changing the pair
                // triggers no removal.
                dialog.OriginalCombinationId = containerJobCombination.ContainerTypeMaterialCombinationId;
                dialog.CombinationId = containerJobCombination.ContainerTypeMaterialCombinationId;
                dialog.ContainerTypeId = containerJobCombination.ContainerTypeId;
                dialog.MaterialId = containerJobCombination.MaterialId;
                dialog.ExpectedQuantity = containerJobCombination.ExpectedQuantity.ToString();
                // The step panel starts at the actual quantity, with null treated as 0.
                dialog.EnteredQuantity = containerJobCombination.ActualQuantity.GetValueOrDefault(0).ToString();

                // A zero or missing actual falls back to the expected quantity, so the panel opens
                // prefilled with the expected amount instead of 0.
                if (dialog.EnteredQuantity == "0")
                {
                    dialog.EnteredQuantity = containerJobCombination.ExpectedQuantity.ToString();
                }

                dialog.ActualQuantity = containerJobCombination.ActualQuantity.GetValueOrDefault(0).ToString();

                combinations.Add(containerJobCombination);
            }

            dialog.Containers = flexiblePrePricedContainers;
            dialog.Materials = flexiblePrePricedMaterials;
            dialog.ExtraCombinations = combinations;
            dialog.HideActualQuantityField = hideActualQuantity;
            dialog.MaterialCombinationType = materialCombinationType;
            
            return dialog;
        }

        /// <summary>
        /// Wires the lists and quantity fields, then replays the stored container and material
        /// selection through the click handlers. A newly opened or restored dialog therefore shows
        /// the same highlight and filtering as if the user had tapped the rows. Everything except
        /// the buttons depends on the four main views being found.
        /// </summary>
        public override View OnCreateContentView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Inflate the layout for this fragment
            view = inflater.Inflate(Resource.Layout.custom_dialog_flexible_preprice_combination, null);

            if (view != null)
            {
                var containerList = view.FindViewById<ListView>(Resource.Id.flexiblePrePriceComboListView1);
                var materialList = view.FindViewById<ListView>(Resource.Id.flexiblePrePriceComboListView2);
                var expectedQuantity = view.FindViewById<TextView>(Resource.Id.flexiblePrepriceComboExpectedAmountEditText);
                var actualQuantity = view.FindViewById<EditText>(Resource.Id.flexiblePrepriceComboActualAmountEditText);

                // Get filtered lists of predefined combinations, and list of all materials
                var filteredCombos = ExtraCombinations;
                // filteredMaterials starts as every material and is replaced whenever a container
                // is chosen; the material click handler indexes it, so it has to match the list
                // the material adapter was built from.
                var filteredMaterials = Materials;
                // Positions of the highlighted rows, -1 for none; a click on the tracked position
                // is treated as deselection. They live only in this method's closures and are not
                // saved, so after recreation the replayed clicks rebuild them.
                var containerListSelectedPosition = -1;
                var materialListSelectedPosition = -1;

                if (containerList != null && materialList != null && expectedQuantity != null && actualQuantity != null)
                {
                    containerList.Adapter = new FlexiblePrePricedCombinationDialog_ContainerAdapter(ParentContext, Containers);
                    materialList.Adapter = new FlexiblePrePricedCombinationDialog_MaterialAdapter(ParentContext, Materials);
                    // Materials stay disabled until a container is chosen, since the list shown
                    // here is unfiltered.
                    materialList.Enabled = false;

                    containerList.ItemClick += (s, e) =>
                    {
                        // Positions outside the current Containers list are ignored; Containers is
                        // re-read here and keeps the same order as the list given to the adapter.
                        if (e.Position >= 0 && e.Position < Containers.Count)
                        {
                            // Check if clicking the same item that is currently selected, if so selection is to be removed
                            if (e.Position == containerListSelectedPosition)
                            {
                                //Remove Item Id
                                CombinationId = 0;
                                //Clear Container Type Id
                                ContainerTypeId = 0;
                                //Clear Material Id
                                MaterialId = 0;
                                //Clear Expected Quantity
                                expectedQuantity.Text = string.Empty;
                                //Clear Actual Quantity
                                actualQuantity.Text = string.Empty;

                                //Remove highlight on Container + revert to original list of Materials
                                containerListSelectedPosition = -1;
                                containerList.SetItemChecked(e.Position, false);
                                // Falls back to the unfiltered, disabled material list, matching
                                // the state before any container was chosen.
                                materialList.Adapter = new FlexiblePrePricedCombinationDialog_MaterialAdapter(ParentContext, Materials);
                                materialList.Enabled = false;

                                //Show error message
                                ShowValidationMessage(ParentContext.Resources.GetString(Resource.String.ERROR_CONTAINER_TYPE_NOT_SELECTED));
                            }
                            else
                            {
                                //Set Container Type Id
                                var selectedContainer = Containers[e.Position];
                                // Switching to another container drops the material and
                                // combination, which belonged to the old container. Reselecting
                                // the same container id, as the setup replay does, keeps them so
                                // the stored material can still be reselected.
                                if (selectedContainer.ContainerTypeId != ContainerTypeId)
                                {
                                    MaterialId = 0;
                                    CombinationId = 0;
                                }
                                ContainerTypeId = selectedContainer.ContainerTypeId;

                                //Filter Materials only to those in Combination
                                filteredCombos = ExtraCombinations.Where(ec => ec.ContainerTypeId.Equals(ContainerTypeId)).ToList();
                                // Keeps only materials that appear in a pair with this container,
                                // in Materials order. Example: with pairs (c1,m1), (c1,m2) and
                                // (c2,m3), choosing c1 leaves m1 and m2.
                                filteredMaterials = Materials.Where(m => filteredCombos.Select(fc => fc.MaterialId).Contains(m.MaterialId)).ToList();

                                //Update Container list highlight
                                containerListSelectedPosition = e.Position;
                                containerList.SetItemChecked(e.Position, true);
                                containerList.SmoothScrollToPosition(e.Position);

                                //Update Material list on Container Selection
                                materialList.Adapter = new FlexiblePrePricedCombinationDialog_MaterialAdapter(ParentContext, filteredMaterials);
                                materialList.Enabled = true;

                                //Clear any material highlight which may have been applied
                                materialListSelectedPosition = -1;
                                // Checking row 0 and then unchecking it leaves no row checked when
                                // the list allows a single choice, since checking one row unchecks
                                // the previously checked one.
                                materialList.SetItemChecked(0, true);
                                materialList.SetItemChecked(0, false);

                                //Clear any previous errors
                                ShowValidationMessage(string.Empty);
                            }

                            ((FlexiblePrePricedCombinationDialog_ContainerAdapter)containerList.Adapter).NotifyDataSetChanged();
                        }
                    };

                    // Handles material taps against filteredMaterials, the same list the current
                    // material adapter was built from.
                    materialList.ItemClick += (s, e) =>
                    {
                        if (e.Position >= 0 && e.Position < filteredMaterials.Count)
                        {
                            // Tapping the highlighted material deselects it; the container stays
                            // selected and the material list stays enabled.
                            if (e.Position == materialListSelectedPosition)
                            {
                                //Remove Item Id
                                CombinationId = 0;
                                //Clear Material Id
                                MaterialId = 0;
                                //Clear Expected Quantity
                                expectedQuantity.Text = string.Empty;
                                //Clear Actual Quantity
                                actualQuantity.Text = string.Empty;

                                //Remove highlight on Material
                                materialListSelectedPosition = -1;
                                materialList.SetItemChecked(e.Position, false);

                                //Show warning message
                                ShowValidationMessage(ParentContext.Resources.GetString(Resource.String.ERROR_MATERIAL_TYPE_NOT_SELECTED));
                            }
                            else
                            {
                                //Set Material Id
                                var selectedMaterial = filteredMaterials[e.Position];
                                MaterialId = selectedMaterial.MaterialId;

                                //Get combination
                                var combination = ExtraCombinations.FirstOrDefault(ec => ec.ContainerTypeId.Equals(ContainerTypeId) && ec.MaterialId.Equals(MaterialId));

                                // When no allowed pair matches, CombinationId keeps its current
                                // value and the expected field keeps its text. Otherwise the
                                // pair's id is taken and its expected quantity is written into the
                                // field, which also updates ExpectedQuantity once the field's
                                // handler is attached.
                                if (combination != null)
                                {
                                    CombinationId = combination.ContainerTypeMaterialCombinationId;
                                    expectedQuantity.Text = combination.ExpectedQuantity.ToString();
                                }

                                //Update Material list highlight
                                materialListSelectedPosition = e.Position;
                                materialList.SetItemChecked(e.Position, true);
                                materialList.SmoothScrollToPosition(e.Position);

                                //Clear any previous errors
                                ShowValidationMessage(string.Empty);
                            }

                            ((FlexiblePrePricedCombinationDialog_MaterialAdapter)materialList.Adapter).NotifyDataSetChanged();
                        }
                    };

                    // Reselect the ContainerType, as if the user had selected it from the list, via the handler
                    var containerPosition = ((FlexiblePrePricedCombinationDialog_ContainerAdapter)containerList.Adapter).GetItemPosition(ContainerTypeId);
                    // A negative position is treated as not found, and the dialog opens with the
                    // missing-container message instead of a selection.
                    if (containerPosition >= 0)
                    {
                        // Runs the container click handler, which also swaps in the filtered
                        // material adapter that the material lookup below searches.
                        containerList.PerformItemClick(containerList, containerPosition, containerPosition);
                    }
                    else
                    {
                        ShowValidationMessage(ParentContext.Resources.GetString(Resource.String.ERROR_CONTAINER_TYPE_NOT_SELECTED));
                    }

                    // Reselect the Material, as if the user had selected it from the list, via the handler
                    var materialPosition = ((FlexiblePrePricedCombinationDialog_MaterialAdapter)materialList.Adapter).GetItemPosition(MaterialId);
                    // Looked up in the adapter left by the replayed container click, so the stored
                    // material is found only when it is in that list.
                    if (materialPosition >= 0)
                    {
                        materialList.PerformItemClick(materialList, materialPosition, materialPosition);
                    }

                    // Update additional UI elements
                    expectedQuantity.Text = ExpectedQuantity;
                    // Attached only after the stored text is put back, so the expected quantity
                    // written by the replayed material click never reaches ExpectedQuantity and
                    // the saved value, including any earlier user edit, is what shows. Later
                    // edits, including text written by material taps, update ExpectedQuantity.
                    expectedQuantity.TextChanged += (s, e) =>
                    {
                        ExpectedQuantity = e.Text.ToString();
                    };

                    // Delivery, uncollected and summary entries use the step-button panel and
                    // EnteredQuantity; otherwise the actual field is either hidden or editable.
                    if (MaterialCombinationType == MaterialCombinationType.Delivery ||
                        MaterialCombinationType == MaterialCombinationType.Uncollected ||
                        IsRecordSummaryQuantity)
                    {
                        SetUncollectedActualQuantityListeners();

                        // Only the uncollected panel is left visible; the plain actual field and
                        // the other amount container are hidden.
                        var actualAmountContainer = view.FindViewById<LinearLayout>(Resource.Id.flexiblePrePriceComboActualAmountContainer);
                        var uncollectedAmountContainer = view.FindViewById<LinearLayout>(Resource.Id.flexiblePrePriceComboUncollectedAmountContainer);
                        var uncollectedContainer = view.FindViewById<LinearLayout>(Resource.Id.flexiblePrePriceComboUncollectedContainer);

                        actualAmountContainer.Visibility = ViewStates.Gone;
                        uncollectedAmountContainer.Visibility = ViewStates.Gone;
                        uncollectedContainer.Visibility = ViewStates.Visible;
                    }
                    else if (HideActualQuantityField)
                    {
                        var actualQuantityField = view.FindViewById<LinearLayout>(Resource.Id.flexiblePrePriceComboActualAmountContainer);
                        actualQuantityField.Visibility = ViewStates.Gone;

                        // With the field hidden, the actual quantity is fixed at "0", which parses
                        // on OK and so passes the quantity check with an actual of 0.
                        this.ActualQuantity = "0";
                    }
                    else
                    {
                        // The field is restored before its handler is attached, so restoring an
                        // empty value does not immediately show the missing-quantity message.
                        actualQuantity.Text = ActualQuantity;
                        actualQuantity.SetFilters(new IInputFilter[] { new MaxValueDecimalDigitsInputFilter(0, 1000000, 2) });

                        // Each edit updates ActualQuantity; clearing the field shows the
                        // missing-quantity message and any other text clears it.
                        actualQuantity.TextChanged += (s, e) =>
                        {
                            ActualQuantity = e.Text.ToString();
                            if (string.IsNullOrWhiteSpace(ActualQuantity))
                            {
                                ShowValidationMessage(ParentContext.Resources.GetString(Resource.String.ERROR_QUANTITY_NOT_ENTERED));
                                return;
                            }

                            ShowValidationMessage(string.Empty);
                        };
                    }
                }
            }

            if (savedInstanceState == null)
            {
                // Only add buttons first time round.
                AddButton(ParentContext.Resources.GetString(Resource.String.CANCEL), "CANCEL", true);
                AddButton(ParentContext.Resources.GetString(Resource.String.OK), OkButtonTag, true);
            }

            return view;
        }

        /// <summary>
        /// Nests the state bundle under StateKey so every property value, including the JSON lists,
        /// survives recreation.
        /// </summary>
        public override void OnSaveInstanceState(Bundle outState)
        {
            outState.PutBundle(StateKey, state);
            base.OnSaveInstanceState(outState);
        }

        /// <summary>
        /// Replaces the bundle from NewInstance with the saved one before the base class runs, so
        /// the properties read restored values from here on.
        /// </summary>
        public override void OnCreate(Bundle savedInstanceState)
        {
            // Restore if we have state.
            if (savedInstanceState != null)
            {
                state = savedInstanceState.GetBundle(StateKey);
            }

            base.OnCreate(savedInstanceState);
        }

        /// <summary>
        /// Supplies this dialog as its own listener, so DialogButtonClicked receives the tags
        /// passed to AddButton.
        /// </summary>
        protected override MobileDialogFragment.IMobileDialogEventListener DialogEventListener
        {
            get { return this; }
        }

        /// <summary>
        /// OK with Delivery or Uncollected goes to the step-panel path; every other type, summary
        /// pre-priced included, goes to PrePricedOkDialogClick. Cancel hides the keyboard and
        /// dismisses without calling the data context, and any other tag is ignored.
        /// </summary>
        public void DialogButtonClicked(MobileDialogFragment dialog, string buttonTag)
        {
            switch (buttonTag)
            {
                case OkButtonTag:
                    if (MaterialCombinationType == MaterialCombinationType.Uncollected ||
                        MaterialCombinationType == MaterialCombinationType.Delivery)
                    {
                        DeliveryOrUncollectedOkDialogClick();
                    }
                    else
                    {
                        PrePricedOkDialogClick();
                    }
                    break;
                case "CANCEL":
                    this.HideSoftInput(view);
                    this.Dismiss();
                    break;
            }
        }

        /// <summary>
        /// Validates container, material and a positive whole quantity in that order, showing the
        /// first failure and leaving the dialog open. On success it asks the context to remove the
        /// starting combination if a different pair was chosen, sends the update, and dismisses.
        /// Example: opened with combination 12 and closed with 15 and EnteredQuantity "3" gives a
        /// removal of 12, then an update with id 15 and actual 3.
        /// </summary>
        private void DeliveryOrUncollectedOkDialogClick()
        {
            //Validation
            var selectedContainer = Containers.FirstOrDefault(c => c.ContainerTypeId.Equals(ContainerTypeId));
            var selectedMaterial = Materials.FirstOrDefault(m => m.MaterialId.Equals(MaterialId));
            // A failed parse leaves 0, so empty or non-numeric text fails the quantity check below
            // just like 0 or a negative value.
            int.TryParse(EnteredQuantity, out int enteredUncollected);

            if (selectedContainer == null)
            {
                ShowValidationMessage(ParentContext.Resources.GetString(Resource.String.ERROR_CONTAINER_TYPE_NOT_SELECTED));
                return;
            }

            if (selectedMaterial == null)
            {
                ShowValidationMessage(ParentContext.Resources.GetString(Resource.String.ERROR_MATERIAL_TYPE_NOT_SELECTED));
                return;
            }

            if (enteredUncollected <= 0)
            {
                ShowValidationMessage(ParentContext.Resources.GetString(Resource.String.ERROR_QUANTITY_NOT_ENTERED));
                return;
            }

            // ExpectedQuantity is not set on this combination; only the actual quantity is sent,
            // along with the combination type.
            var combination = new JobContainerTypeMaterialCombination
            {
                ContainerTypeMaterialCombinationId = this.CombinationId,
                ContainerTypeId = selectedContainer.ContainerTypeId,
                ContainerTypeDescription = selectedContainer.Description,
                MaterialId = selectedMaterial.MaterialId,
                MaterialDescription = selectedMaterial.Description,
                ActualQuantity = enteredUncollected,
                MaterialCombinationType = MaterialCombinationType
            };

            // Removal runs before the update, using the combination type to pick the remove
            // callback. When opened without a combination the original id is 0, so choosing any
            // matched pair requests removal of id 0.
            if (this.OriginalCombinationId != this.CombinationId)
            {
                if(MaterialCombinationType == MaterialCombinationType.Uncollected)
                {
                    this.DataContext.RemoveUncollectedCombination?.Invoke(this.OriginalCombinationId);
                }
                else
                {
                    this.DataContext.RemoveDeliveryCombination?.Invoke(this.OriginalCombinationId);
                }

            }

            if (MaterialCombinationType == MaterialCombinationType.Uncollected)
            {
                this.DataContext?.UpdateUncollectedCombination?.Invoke(combination);
            }
            else
            {
                this.DataContext?.UpdateDeliveryCombination?.Invoke(combination);
            }

            this.HideSoftInput(view);
            this.Dismiss();
        }

        /// <summary>
        /// Same validation order and removal-then-update sequence as the delivery path, but it
        /// sends expected and actual quantities and accepts an actual of 0. A missing or unparsable
        /// expected quantity becomes 0.
        /// </summary>
        private void PrePricedOkDialogClick()
        {
            //Validation
            var selectedContainer = Containers.FirstOrDefault(c => c.ContainerTypeId.Equals(ContainerTypeId));
            var selectedMaterial = Materials.FirstOrDefault(m => m.MaterialId.Equals(MaterialId));

            var parsedExpected = 0;
            int? parsedActual = null;

            if (int.TryParse(ExpectedQuantity, out int expected))
            {
                parsedExpected = expected;
            }

            // In summary mode the actual quantity always comes from the entry panel. Otherwise the
            // actual field is used, with EnteredQuantity as a fallback when it is empty; any other
            // value that does not parse as a whole number leaves the actual unset.
            if (!IsRecordSummaryQuantity && int.TryParse(ActualQuantity, out int actual))
            {
                // Examples: outside summary mode, ActualQuantity "2" gives 2; ActualQuantity ""
                // with EnteredQuantity "5" gives 5; ActualQuantity "x" leaves null. In summary
                // mode EnteredQuantity "6" gives 6 whatever ActualQuantity holds.
                parsedActual = actual;
            }
            else if (IsRecordSummaryQuantity || string.IsNullOrWhiteSpace(ActualQuantity))
            {
                // no actual
                if (int.TryParse(EnteredQuantity, out int _actual))
                {
                    parsedActual = _actual;
                }
            }

            if (selectedContainer == null)
            {
                ShowValidationMessage(ParentContext.Resources.GetString(Resource.String.ERROR_CONTAINER_TYPE_NOT_SELECTED));
                return;
            }

            if (selectedMaterial == null)
            {
                ShowValidationMessage(ParentContext.Resources.GetString(Resource.String.ERROR_MATERIAL_TYPE_NOT_SELECTED));
                return;
            }

            // Null means neither source parsed; an actual of 0 passes.
            if (parsedActual == null)
            {
                ShowValidationMessage(ParentContext.Resources.GetString(Resource.String.ERROR_QUANTITY_NOT_ENTERED));
                return;
            }

            var combination = new JobContainerTypeMaterialCombination
            {
                ContainerTypeMaterialCombinationId = this.CombinationId,
                ContainerTypeId = selectedContainer.ContainerTypeId,
                ContainerTypeDescription = selectedContainer.Description,
                MaterialId = selectedMaterial.MaterialId,
                MaterialDescription = selectedMaterial.Description,
                ExpectedQuantity = parsedExpected,
                ActualQuantity = parsedActual,
            };

            // Removal of the starting combination precedes the update, as in the delivery path,
            // but through the generic remove and update callbacks.
            if (this.OriginalCombinationId != this.CombinationId)
            {
                this.DataContext.RemoveCombination?.Invoke(this.OriginalCombinationId);
            }

            this.DataContext.UpdateCombination?.Invoke(combination);

            this.HideSoftInput(view);
            this.Dismiss();
        }

        /// <summary>
        /// Hides the keyboard only when some view in the dialog layout holds focus, using the
        /// layout's window token.
        /// </summary>
        private void HideSoftInput(View view)
        {
            if (view.FindFocus() != null)
            {
                var imm = (InputMethodManager)Activity.GetSystemService(Context.InputMethodService);
                imm.HideSoftInputFromWindow(view.WindowToken, HideSoftInputFlags.None);
            }
        }

        /// <summary>
        /// Writes the text into the message view; an empty string clears the current message, which
        /// is how the handlers reset earlier errors.
        /// </summary>
        private void ShowValidationMessage(string validationMessage)
        {
            var validationMessageView = view.FindViewById<TextView>(Resource.Id.flexiblePrePriceComboDialogMessageTextView);

            if (validationMessageView != null)
            {
                validationMessageView.Text = validationMessage;
            }
        }

        /// <summary>
        /// Wires the step panel to EnteredQuantity. Every button parses the current text, treating
        /// unparsable text as 0, applies its step, and writes the result to both the property and
        /// the field; the field's own handler then stores the same value again. Subtraction stops
        /// at 0 rather than going negative.
        /// </summary>
        private void SetUncollectedActualQuantityListeners()
        {
            var enteredAmount = view.FindViewById<EditText>(Resource.Id.flexiblePrepriceComboRemainingAmountEditText);
            // An empty or null stored quantity shows as "0".
            enteredAmount.Text = !string.IsNullOrEmpty(EnteredQuantity) ? EnteredQuantity : "0";
            enteredAmount.TextChanged += (s, e) =>
            {
                EnteredQuantity = e.Text.ToString();
            };

            var remove1 = view.FindViewById<Button>(Resource.Id.flexiblePrepriceComboRemainingRemove1Button);
            if (remove1 != null)
            {
                remove1.Click += (s, e) =>
                {
                    int.TryParse(EnteredQuantity, out int entered);
                    // Example: 0 stays 0 and 3 becomes 2; a negative value also becomes 0.
                    EnteredQuantity = entered <= 0 ? "0" : (entered - 1).ToString(); 
                    enteredAmount.Text = EnteredQuantity;
                };
            }

            var remove5 = view.FindViewById<Button>(Resource.Id.flexiblePrepriceComboRemainingRemove5Button);
            if (remove5 != null)
            {
                remove5.Click += (s, e) =>
                {
                    int.TryParse(EnteredQuantity, out int entered);
                    // Any value up to 4 drops to 0, so 3 becomes 0 and 12 becomes 7.
                    EnteredQuantity = entered <= 4 ? "0" : (entered - 5).ToString();
                    enteredAmount.Text = EnteredQuantity;
                };
            }

            var remove10 = view.FindViewById<Button>(Resource.Id.flexiblePrepriceComboRemainingRemove10Button);
            if (remove10 != null)
            {
                remove10.Click += (s, e) =>
                {
                    int.TryParse(EnteredQuantity, out int entered);
                    // Any value up to 9 drops to 0, so 7 becomes 0 and 25 becomes 15.
                    EnteredQuantity = entered <= 9 ? "0" : (entered - 10).ToString();
                    enteredAmount.Text = EnteredQuantity;
                };
            }

            var add1 = view.FindViewById<Button>(Resource.Id.flexiblePrepriceComboRemainingAdd1Button);
            if (add1 != null)
            {
                add1.Click += (s, e) =>
                {
                    int.TryParse(EnteredQuantity, out int entered);
                    // Additions have no upper bound; text such as "abc" parses as 0 and becomes 1.
                    EnteredQuantity = (entered + 1).ToString();
                    enteredAmount.Text = EnteredQuantity;
                };
            }

            var add5 = view.FindViewById<Button>(Resource.Id.flexiblePrepriceComboRemainingAdd5Button);
            if (add5 != null)
            {
                add5.Click += (s, e) =>
                {
                    int.TryParse(EnteredQuantity, out int entered);
                    EnteredQuantity = (entered + 5).ToString();
                    enteredAmount.Text = EnteredQuantity;
                };
            }

            var add10 = view.FindViewById<Button>(Resource.Id.flexiblePrepriceComboRemainingAdd10Button);
            if (add10 != null)
            {
                add10.Click += (s, e) =>
                {
                    int.TryParse(EnteredQuantity, out int entered);
                    EnteredQuantity = (entered + 10).ToString();
                    enteredAmount.Text = EnteredQuantity;
                };
            }
        }

        /// <summary>
        /// Starts from the premium-priced title and overrides it by type. The summary title applies
        /// only to PrePriced, so Uncollected with summary on still gets the uncollected title, and
        /// any other type keeps the default.
        /// </summary>
        private static string GetDialogTitle(Context context, MaterialCombinationType materialCombinationType, bool isRecordSummaryQuantity)
        {
            var titleResourceId = Resource.String.PREPRICE_DIALOG_TITLE_PREMIUMPRICED;
            
            if (materialCombinationType == MaterialCombinationType.Uncollected)
            {
                titleResourceId = Resource.String.PREPRICE_DIALOG_TITLE_UNCOLLECTED;
            }
            
            if (materialCombinationType == MaterialCombinationType.Delivery)
            {
                titleResourceId = Resource.String.PREPRICE_DIALOG_TITLE_DELIVERY;
            }
            
            if (materialCombinationType == MaterialCombinationType.PrePriced && isRecordSummaryQuantity)
            {
                titleResourceId = Resource.String.PREPRICE_DIALOG_TITLE_SUMMARY_VIEW;
            }
            
            return context.Resources.GetString(titleResourceId);
        }
    }
}
