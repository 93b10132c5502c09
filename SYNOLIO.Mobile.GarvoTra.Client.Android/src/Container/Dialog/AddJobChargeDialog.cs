/*
 * Lets the user pick job charges from a checklist sorted by name and passes the ids of the chosen
 * charges back to the host. NewInstance copies the entities into parallel arrays and into a list
 * of JobCharge rows. The arrays go into the saved-instance bundle and are read back in OnCreate,
 * and GetData rebuilds the rows from them when the list is empty, as it is in a recreated
 * instance. OnCreateContentView binds the rows to the list view, and the OK handler turns checked
 * positions into ids and calls AddJobCharges on the parent context before dismissing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Container.Adapter;
using SYNOLIO.Mobile.Client.Android.Widgets;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Util;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client.Android;
using Resource = PELROBEX.Mobile.Android.Resource;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Container.Dialog
{
    using View = global::Android.Views.View;
    public class AddJobChargeDialog : MobileDialogFragment, MobileDialogFragment.IMobileDialogEventListener
    {
        public new interface IAddJobChargeContext
        {
            void AddJobCharges(List<int> JobChargeIds);
        }

        const string OkButtonTag = "BUTTON_OK";
        const string StateKey = "AddJobCharge_State";

        /// <summary>
        /// These are parallel arrays, so index x in each of them describes the same charge. They
        /// are the form of the data that survives recreation, because JobCharge objects are not put
        /// in the bundle.
        /// </summary>
        int[] Ids;
        string[] Names;
        string[] ExpectedQty;
        bool[] Expected;

        protected IAddJobChargeContext AddJobChargeContext => (IAddJobChargeContext)base.ParentContext;
        View view;
        ListView list => view.FindViewById<ListView>(Resource.Id.list);
        private Bundle state = new Bundle();
        /// <summary>
        /// SetData fills this list in a fresh instance. After recreation it stays empty until
        /// GetData refills it from the arrays.
        /// </summary>
        readonly IList<JobCharge> charges = new List<JobCharge>();

        public AddJobChargeDialog()
        {
        }

        /// <summary>
        /// Each entity is written both to the list and to the arrays at the same index. For three
        /// entities, all four arrays get length 3 and the list gets three rows.
        /// </summary>
        void SetData(IList<JobChargeEntity> entities)
        {
            Ids = new int[entities.Count];
            Names = new string[entities.Count];
            ExpectedQty = new string[entities.Count];
            Expected = new bool[entities.Count];

            for (int x = 0; x < entities.Count; x++)
            {
                var charge = new JobCharge()
                {
                    Id = entities[x].JobChargeId,
                    Name = entities[x].Name,
                    IsExpected = entities[x].IsExpected,
                    ExpectedQty = entities[x].ExpectedQuantity.ToString()
                };
                Ids[x] = charge.Id;
                Names[x] = charge.Name;
                ExpectedQty[x] = charge.ExpectedQty;
                Expected[x] = charge.IsExpected;
                charges.Add(charge);
            }
        }

        IList<JobCharge> GetData()
        {
            // The list is rebuilt only when it holds nothing, so repeated calls reuse the same
            // rows instead of appending duplicates.
            if (charges.Count == 0)
            {
                for (int x = 0; x < Ids.Length; x++)
                {
                    var charge = new JobCharge()
                    {
                        Id = Ids[x],
                        Name = Names[x],
                        ExpectedQty = ExpectedQty[x],
                        IsExpected = Expected[x]
                    };
                    charges.Add(charge);
                }
            }
            return charges;
        }

        public static AddJobChargeDialog NewInstance(Activity context, IList<JobChargeEntity> entities)
        {
            // Checking here makes a host that cannot receive the result fail when the dialog is
            // created rather than when OK is pressed.
            if (!(context is IAddJobChargeContext))
            {
                throw new System.ArgumentException("context must implement IAddJobChargeContext");
            }

            var dialog = new AddJobChargeDialog();

            dialog.Title = context.Resources.GetString(Resource.String.DialogTitleAddCharges);
            dialog.SetData(entities);

            return dialog;
        }

        public override void OnSaveInstanceState(Bundle outState)
        {
            outState.PutBundle(StateKey, state);
            outState.PutIntArray("Ids", Ids);
            outState.PutStringArray("Names", Names);
            outState.PutStringArray("ExpectedQty", ExpectedQty);
            outState.PutBooleanArray("Expected", Expected);
            base.OnSaveInstanceState(outState);
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            // This restores the arrays written by OnSaveInstanceState. It runs before
            // OnCreateContentView calls GetData, which needs them.
            if (savedInstanceState != null)
            {
                state = savedInstanceState.GetBundle(StateKey);
                Ids = savedInstanceState.GetIntArray("Ids");
                Names = savedInstanceState.GetStringArray("Names");
                ExpectedQty = savedInstanceState.GetStringArray("ExpectedQty");
                Expected = savedInstanceState.GetBooleanArray("Expected");
            }

            base.OnCreate(savedInstanceState);
        }

        public override void OnPause()
        {
            base.OnPause();
        }

        public override void OnResume()
        {
            base.OnResume();
        }

        public override View OnCreateContentView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            view = inflater.Inflate(Resource.Layout.DialogAddCharge, null, false);

            // The adapter holds the rows ordered by Name, so list positions follow that order
            // rather than the entity order. DialogButtonClicked reads the same adapter to turn
            // positions back into ids.
            list.Adapter =
                new AddJobChargeDialogAdapter(Activity, GetData()?.OrderBy(x => x.Name).ToList());

            // The OK button is added only on first creation, not again when the dialog is rebuilt
            // from saved state.
            if (savedInstanceState == null)
            {
                this.AddButton(ParentContext.Resources.GetString(Resource.String.OK), OkButtonTag);
            }

            Cancelable = true;

            return view;
        }

        protected override MobileDialogFragment.IMobileDialogEventListener DialogEventListener
        {
            get { return this; }
        }

        public void DialogButtonClicked(MobileDialogFragment dialog, string buttonTag)
        {
            switch (buttonTag)
            {
                case OkButtonTag:
                    // CheckedItemPositions can also hold positions that were checked and then
                    // unchecked, stored with the value false, so each entry's ValueAt is tested.
                    // Example: rows 0 and 2 checked and row 1 toggled off yields only the ids of
                    // rows 0 and 2.
                    var checkedItems = list.CheckedItemPositions;
                    // When no positions are recorded, the host is not called, but the dialog still
                    // closes.
                    if (checkedItems.Size() > 0)
                    {
                        var adapter = (AddJobChargeDialogAdapter)list.Adapter;
                        var jobChargeIds = new List<int>();
                        for (int i = 0; i < checkedItems.Size(); i++)
                        {
                            if (checkedItems.ValueAt(i) == true)
                            {
                                int position = checkedItems.KeyAt(i);
                                jobChargeIds.Add(adapter[position].Id);
                            }
                        }
                        AddJobChargeContext.AddJobCharges(jobChargeIds);
                    }

                    Dismiss();
                    break;

                default:
                    break;
            }
        }

        void OnDeleteClick(object sender, EventArgs e)
        {
        }
    }
}
