/*
 * Shows a read-only list of the containers associated with a route visit, with a single OK button
 * that closes the dialog. The list is stored as JSON in a state bundle. NewInstance writes it,
 * OnSaveInstanceState nests it into the saved state and OnCreate restores it, so the dialog can be
 * rebuilt after recreation. OnCreateContentView reads the list back each time it builds the view
 * and hands it to the list adapter.
 */
using System.Collections.Generic;
using Android.OS;
using Android.Views;
using Android.Widget;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Adapter;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client.Android.Widgets;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Dialog
{
    using View = global::Android.Views.View;
    public class RouteVisitContainersDetailListDialog : MobileDialogFragment, MobileDialogFragment.IMobileDialogEventListener
    {
        #region Constants

        private const string OkButtonTag = "BUTTON_OK";
        private const string StateKey = "ContainersDetailsListDialogEditor_State";

        #endregion


        #region Constructors

        public RouteVisitContainersDetailListDialog() { }

        #endregion

        #region Properties

        /// <summary>
        /// Each read parses the JSON again and builds new entities holding only ContainerId,
        /// SerialNumber and Tag; no other fields of the stored entities are restored.
        /// </summary>
        protected List<RouteVisitAssociatedContainerTypeEntity> AssociatedContainers
        {
            get
            {
                var associatedContainersState = this.state.GetString("AssociatedContainers");
                var associatedContainers = new List<RouteVisitAssociatedContainerTypeEntity>();

                // An absent or empty key gives an empty list, never null.
                if (!string.IsNullOrEmpty(associatedContainersState))
                {

                    var jsonToList = JsonConvert.DeserializeObject<List<JObject>>(associatedContainersState);

                    if (jsonToList != null)
                    {
                        foreach (var ct in jsonToList)
                        {
                            var container = new RouteVisitAssociatedContainerTypeEntity();
                            container.ContainerId = ct["ContainerId"].ToObject<int>();
                            container.SerialNumber = ct["SerialNumber"].ToObject<string>();
                            container.Tag = ct["Tag"].ToObject<string>(); ;

                            associatedContainers.Add(container);
                        }
                    }
                }

                return associatedContainers;
            }

            set
            {
                var json = JsonConvert.SerializeObject(value);
                this.state.PutString("AssociatedContainers", json);
            }
        }
        #endregion

        /// <summary>
        /// Replaced by the saved bundle in OnCreate when the fragment is recreated.
        /// </summary>
        Bundle state = new Bundle();

        /// <summary>
        /// Creates a new instance of this dialog.
        /// </summary>
        public static RouteVisitContainersDetailListDialog NewInstance(global::Android.App.Activity context, RouteVisitEntity routeVisit)
        {
            var fragment = new RouteVisitContainersDetailListDialog();

            fragment.Title = context.Resources.GetString(Resource.String.ContainersAssociated);            
            // Goes through the setter, so the list is serialized into the state bundle at this
            // point.
            fragment.AssociatedContainers = routeVisit.AssociatedContainers;

            return fragment;
        }


        #region Event Handlers

        public override View OnCreateContentView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.Dialog_RouteVisit_ContainersDetail, null);
            // If inflation or the list lookup returns null, no adapter is set and the view is
            // returned as it is.
            if (view != null)
            {
                var containersList = view.FindViewById<ListView>(Resource.Id.ContainersDetaiList);
                if (containersList != null)
                    containersList.Adapter = new RouteVisitContainerDetailListDialogAdapter(ParentContext, AssociatedContainers);
            }

            // The OK button is added only on first creation, not when the dialog is rebuilt from
            // saved state.
            if (savedInstanceState == null)
            {
                this.AddButton(this.ParentContext.Resources.GetString(Resource.String.Okay), OkButtonTag, true);
            }

            return view;
        }

        public override void OnSaveInstanceState(Bundle outState)
        {
            outState.PutBundle(StateKey, this.state);
            base.OnSaveInstanceState(outState);
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            if (savedInstanceState != null)
            {
                // Restored before base.OnCreate so the AssociatedContainers getter reads the saved
                // list.
                this.state = savedInstanceState.GetBundle(StateKey);
            }
            base.OnCreate(savedInstanceState);
        }

        #endregion

        protected override IMobileDialogEventListener DialogEventListener => this;

        /// <summary>
        /// Only the OK tag is handled; any other tag is ignored.
        /// </summary>
        public void DialogButtonClicked(MobileDialogFragment dialog, string buttonTag)
        {
            switch (buttonTag)
            {
                case OkButtonTag:
                    this.Dismiss();
                    break;
            }
        }
    }
}
