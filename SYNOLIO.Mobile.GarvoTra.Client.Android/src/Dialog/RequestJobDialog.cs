/*
 * Shows a dialog where the user picks a container type and then one of that type's actions, and on
 * OK broadcasts a repeat-job request for the route job. Every value the dialog needs, including
 * the container-type list as JSON, lives in one Bundle. NewInstance fills that bundle,
 * OnSaveInstanceState writes it out and OnCreate restores it, so the selection survives
 * recreation. OnCreateContentView binds the two lists: clicking a container swaps the action list
 * to that type's actions, and clicking an action records its id. DialogButtonClicked then looks up
 * both ids in the stored list before sending.
 */
using System.Collections.Generic;
using System.Linq;
using Android.OS;
using Android.Views;
using Android.Widget;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Adapter;
using SYNOLIO.Mobile.Client.Broadcast.Entity;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client.Android.Widgets;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Dialog
{
    using View = global::Android.Views.View;
    public class RequestJobDialog : MobileDialogFragment, MobileDialogFragment.IMobileDialogEventListener
    {
        #region Constants

        private const string OkButtonTag = "BUTTON_OK";
        private const string StateKey = "RequestJobDialog_State";

        #endregion

        /// <summary>
        /// Casts the parent context on each access, so a parent that does not implement the
        /// broadcaster interface throws InvalidCastException at the time of the OK press rather
        /// than when the dialog is created.
        /// </summary>
        protected SYNOLIO.Broadcast.IBroadcaster BroadcasterContext => (SYNOLIO.Broadcast.IBroadcaster)this.ParentContext;
        private SYNOLIO.Mobile.Client.View.IView BaseView => (SYNOLIO.Mobile.Client.View.IView)this.ParentContext;

        #region Constructors

        public RequestJobDialog() {  }
        private View view;

        #endregion

        #region Properties

        /// <summary>
        /// Reads 0 until set, since Bundle.GetInt returns 0 for a missing key; it is set when the
        /// view is built and again on each container click.
        /// </summary>
        protected int ContainerTypeId
        {
            get { return this.state.GetInt("ContainerTypeId"); }
            set { this.state.PutInt("ContainerTypeId", value); }
        }

        /// <summary>
        /// Stays 0 until an action row is clicked, and is not cleared when another container is
        /// picked.
        /// </summary>
        protected int ActionId
        {
            get { return this.state.GetInt("ActionId"); }
            set { this.state.PutInt("ActionId", value); }
        }

        protected int RouteJobId
        {
            get { return this.state.GetInt("RouteJobId"); }
            set { this.state.PutInt("RouteJobId", value); }
        }

        protected string AddressBlockOne
        {
            get { return this.state.GetString("AddressBlockOne"); }
            set { this.state.PutString("AddressBlockOne", value); }
        }

        protected string Material
        {
            get { return this.state.GetString("Material"); }
            set { this.state.PutString("Material", value); }
        }

        protected string Details
        {
            get { return this.state.GetString("Details"); }
            set { this.state.PutString("Details", value); }
        }

        /// <summary>
        /// Round-trips through JSON in the state bundle: the setter serializes the whole list and
        /// the getter builds fresh entities on each read, so edits to a returned list are never
        /// stored and every access parses the JSON again.
        /// </summary>
        protected List<ContainerTypeEntity> ContainerTypes
        {
            get
            {
                var stateContainerTypes = this.state.GetString("ContainerTypes");
                var containerTypes = new List<ContainerTypeEntity>();
                // A missing or empty key yields an empty list rather than null.
                if (!string.IsNullOrEmpty(stateContainerTypes))
                {

                    var containerTypeObjects = JsonConvert.DeserializeObject<List<JObject>>(stateContainerTypes);
                    if (containerTypeObjects != null)
                    {
                        foreach (var ct in containerTypeObjects)
                        {
                            var containerType = new ContainerTypeEntity();
                            containerType.ContainerTypeId = ct["ContainerTypeId"].ToObject<int>();
                            containerType.Description = ct["Description"].ToObject<string>();
                            // A null Actions value in the JSON gives the container type an empty
                            // action list.
                            var actions = ct["Actions"].ToObject<List<JObject>>();
                            var containerActions = new List<ActionEntity>();
                            if (actions != null)
                            {
                                foreach (var action in actions)
                                {
                                    var containerAction = new ActionEntity();
                                    containerAction.ActionId = action["ActionId"].ToObject<int>();
                                    containerAction.Description = action["Description"].ToObject<string>();
                                    containerActions.Add(containerAction);
                                }
                            }
                            containerType.Actions = containerActions;
                            containerTypes.Add(containerType);
                        }
                    }
                }
                return containerTypes;
            }
            set
            {
                var containerTypesJson = JsonConvert.SerializeObject(value);
                this.state.PutString("ContainerTypes", containerTypesJson);
            }
        }

        #endregion


        /// <summary>
        /// Holds all dialog state; OnCreate replaces this instance with the saved bundle when the
        /// fragment is recreated.
        /// </summary>
        Bundle state = new Bundle();

        /// <summary>
        /// Actions of the currently selected container type; the action click handler indexes into
        /// this list.
        /// </summary>
        List<ActionEntity> filteredActions;
        
        /// <summary>
        /// Creates a new instance of this dialog.
        /// </summary>
        public static RequestJobDialog NewInstance(global::Android.App.Activity context, int routeJobId, string details, string addressline1, string material, List<ContainerTypeEntity> containerTypes)
        {
            // All values go through the property setters, so they land in the state bundle that is
            // saved with the fragment.
            var fragment = new RequestJobDialog();

            fragment.Title = context.Resources.GetString(Resource.String.RequestJobDialogTitle);
            fragment.RouteJobId = routeJobId;
            fragment.Details = details;
            fragment.AddressBlockOne = addressline1;
            fragment.Material = material;
            fragment.ContainerTypes = containerTypes;


            return fragment;
        }

        #region Event Handlers

        public override View OnCreateContentView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            this.view = inflater.Inflate(Resource.Layout.Dialog_RequestJob, null);
            if (this.view == null)
                return null;

            var containerList = this.view.FindViewById<ListView>(Resource.Id.RequestJob_ContainerList);
            var actionList = this.view.FindViewById<ListView>(Resource.Id.RequestJob_ActionList);
            

            // Joins the three text values with line breaks, so "Job 12", "Main St 1" and "Glass"
            // become three lines; a null value gives an empty line.
            var details = this.Details + "\n" + this.AddressBlockOne + "\n" + this.Material;
            this.view.FindViewById<TextView>(Resource.Id.RequestJob_Details).Text = details;

            if (containerList != null)
            {
                containerList.Adapter = new RequestJobDialog_ContainerAdapter(this.ParentContext, this.ContainerTypes);
                // The first container is preselected and its id and actions are loaded to match,
                // so an OK press without any container click still refers to a real type.
                containerList.SetItemChecked(0, true);
                filteredActions = this.ContainerTypes[0].Actions;

                // Set to the first entry's id so it matches the preselected entry.
                ContainerTypeId = this.ContainerTypes[0].ContainerTypeId;

                actionList.Adapter = new RequestJobDialog_ActionAdapter(this.ParentContext, filteredActions);

                containerList.ItemClick += (s, e) =>
                {
                    // A position outside the list skips the click entirely.
                    if (e.Position >= 0 && e.Position < this.ContainerTypes.Count)
                    {
                        ContainerTypeId = this.ContainerTypes[e.Position].ContainerTypeId;
                        filteredActions = this.ContainerTypes[e.Position].Actions;

                        containerList.SetItemChecked(e.Position, true);
                        containerList.SmoothScrollToPosition(e.Position);

                        // A new adapter is built for the chosen type's actions, and checking then
                        // unchecking row 0 leaves no action row checked before the validation text
                        // is cleared.
                        actionList.Adapter = new RequestJobDialog_ActionAdapter(this.ParentContext, filteredActions);
                        actionList.Enabled = true;
                        actionList.SetItemChecked(0, true);
                        actionList.SetItemChecked(0, false);
                        this.ShowValidationMessage(string.Empty);                        

                        ((RequestJobDialog_ContainerAdapter)containerList.Adapter).NotifyDataSetChanged();
                    }
                };

                actionList.ItemClick += (s, e) =>
                {
                    // Takes the action id from filteredActions, so it refers to the container that
                    // was selected at the time of the click.
                    if (e.Position >= 0 && e.Position < this.filteredActions.Count)
                    {
                        ActionId = this.filteredActions[e.Position].ActionId;
                        this.ShowValidationMessage(string.Empty);
                        ((RequestJobDialog_ActionAdapter)actionList.Adapter).NotifyDataSetChanged();
                    }
                };
            }
            
            // Buttons are added only on first creation, not when the dialog is rebuilt from saved
            // state.
            if (savedInstanceState == null)
            {
                this.AddButton(this.ParentContext.Resources.GetString(Resource.String.Cancel), "CANCEL", true);
                this.AddButton(this.ParentContext.Resources.GetString(Resource.String.Okay), OkButtonTag, true);
            }

            return this.view;
        }

        /// <summary>
        /// Nests the whole state bundle under StateKey so OnCreate can find it again.
        /// </summary>
        public override void OnSaveInstanceState(Bundle outState)
        {
            outState.PutBundle(StateKey, this.state);
            base.OnSaveInstanceState(outState);
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            if (savedInstanceState != null)
            {
                // Restored before base.OnCreate runs, so later property reads see the values from
                // before the save.
                this.state = savedInstanceState.GetBundle(StateKey);
            }
            base.OnCreate(savedInstanceState);
        }

        #endregion

        protected override IMobileDialogEventListener DialogEventListener => this;

        public void DialogButtonClicked(MobileDialogFragment dialog, string buttonTag)
        {
            switch (buttonTag)
            {
                case OkButtonTag:
                    // The action lookup covers only the selected container's actions. An action id
                    // picked under another container is accepted only if this container also lists
                    // it. Otherwise, or when no action was clicked, the validation message is
                    // shown and the dialog stays open.
                    var container = ContainerTypes.FirstOrDefault(c => c.ContainerTypeId == ContainerTypeId);
                    var action = container?.Actions.FirstOrDefault(a => a.ActionId == ActionId);
                    if (action != null && container != null)
                    {
                        var repeatJobRequest = new RepeatJobRequestEntity()
                        {
                            RouteJobId = this.RouteJobId,
                            ActionId = action.ActionId,
                            ContainerTypeId = container.ContainerTypeId
                        };
                        // Broadcasts the request, shows a toast and hides the keyboard before
                        // dismissing.
                        this.BroadcasterContext.Broadcast(new PostEntityMessage<RepeatJobRequestEntity>(repeatJobRequest));
                        this.BaseView.ShowToast(Resources.GetString(Resource.String.CollectionRouteJobRequested), SYNOLIO.Mobile.Client.IToastDuration.Long, SYNOLIO.Mobile.Client.IToastType.Information);
                        HideSoftInput(this.view);
                        this.Dismiss();
                    } 
                    else
                    {
                        this.ShowValidationMessage(ParentContext.Resources.GetString(Resource.String.SelectActionForRequestedJob));
                    }

                    break;
                case "CANCEL":
                    HideSoftInput(this.view);
                    this.Dismiss();
                    break;
            }
        }

        /// <summary>
        /// Hides the soft keyboard only when some view in the dialog currently has focus.
        /// </summary>
        private void HideSoftInput(View view)
        {
            if (view.FindFocus() != null)
            {
                var inputMethodManager = (global::Android.Views.InputMethods.InputMethodManager)this.Activity.GetSystemService(global::Android.Content.Context.InputMethodService);
                inputMethodManager.HideSoftInputFromWindow(view.WindowToken, global::Android.Views.InputMethods.HideSoftInputFlags.None);
            }
        }

        /// <summary>
        /// Passing an empty string clears the message, which both click handlers do after each
        /// selection.
        /// </summary>
        void ShowValidationMessage(string validationMessage)
        {
            var messageText = view.FindViewById<TextView>(Resource.Id.RequestJob_Validation);
            if (messageText != null)
                messageText.Text = validationMessage;
        }
    }
}
