/*
 * Runs a card-style dialog for recording manual lifts on one route visit: the user sets a lift
 * count, may type a weight on an on-screen keypad, and adds the lifts, while a list shows the
 * visit's existing lift events and lets them be deleted. Its settings live in a Bundle that is
 * written out on save and read back in OnCreate, so they survive recreation of the fragment. Every
 * data operation goes through the hosting activity, which must implement IManualLiftDialogContext.
 * The host creates, deletes, fetches and completes lifts, and the dialog refreshes its list and
 * button states from the lifts the host hands back through a callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Android.App;
using Android.Content;
using Android.Net;
using Android.OS;
using Android.Widget;
using SYNOLIO.Mobile.GarvoTra.Client;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Adapter;
using SYNOLIO.Mobile.GarvoTra.Client.UnitOfMeasure;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Android.Widgets;
using Android.Runtime;
using Android.Views;
using SYNOLIO.Mobile.Client.Android;
using Android.Locations;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Collection.Fragments
{
    using View = global::Android.Views.View;

    /// <summary>
    /// Acts as its own dialog event listener (see DialogEventListener). It is not cancelable, so it
    /// closes only through its Cancel or Complete buttons.
    /// </summary>
    public class ManualLiftDialog : MobileDialogFragment, MobileDialogFragment.IMobileDialogEventListener
    {
        const String CancelButtonTag = "BUTTON_CANCEL";
        const String OkButtonTag = "BUTTON_OK";
        const string StateKey = "ManualLiftDialog_State";
        ManualLiftListAdapter manualLiftListAdapter;
        ListView manualLiftListView;
        /// <summary>
        /// The integer parsed from the weight entry. It is 0 when the entry is empty, and it keeps
        /// the last value that parsed when new input does not.
        /// </summary>
        int actualWeightValue;
        EditText weightValue;
        Button zeroButton;
        Button subtractButton;
        TextView errorText;
        Button btnComplete;        
        TextView emptyLabel;
        /// <summary>
        /// When set, adding lifts passes the weight to this callback instead of creating new lifts
        /// through the host.
        /// </summary>
        Action<int> editCallback;
        /// <summary>
        /// Passed on to the host's CreateManualLifts when lifts are added, rather than being
        /// invoked here.
        /// </summary>
        Action addCallback;
        private LiftEventEntity _editLift;
        /// <summary>
        /// Backing store for all the settings properties below. The whole bundle is saved under
        /// StateKey and restored in OnCreate. Fields outside this bundle are not written to it.
        /// </summary>
        private Bundle State = new Bundle();

        protected IManualLiftDialogContext ManualLiftDialogContext
        {
            // The cast relies on ParentContext being the activity that NewInstance checked for the
            // interface.
            get { return (IManualLiftDialogContext)ParentContext; }
        }
        
        protected List<LiftEventEntity> LiftEvents { get; set; }

        protected bool PromptForWeightOnManualLifts
        {
            // Each property reads and writes a fixed key in State. A key that was never set reads
            // back as false, 0 or null.
            get { return State.GetBoolean("PromptForWeightOnManualLifts"); }
            set {State.PutBoolean ("PromptForWeightOnManualLifts", value); }      
        }

        protected string UnitOfMeasurement
        {
            get { return State.GetString("UnitOfMeasurement"); }
            set { State.PutString ("UnitOfMeasurement", value); }
        }

        protected int NumberOfLifts
        {
            get { return State.GetInt("NumberOfLifts"); }
            set { State.PutInt("NumberOfLifts", value); }
        }

        protected int MatchedLiftEvents
        {
            get { return State.GetInt("MatchedLiftEvents"); }
            set { State.PutInt("MatchedLiftEvents", value); }
        }
        
        protected int RouteVisitId
        {
            get { return State.GetInt("RouteVisitId"); }
            set { State.PutInt("RouteVisitId", value); }
        }

        protected bool AllowRouteVisitCompletionWithNoLifts
        {
            get { return State.GetBoolean("AllowRouteVisitCompletionWithNoLifts"); }
            set { State.PutBoolean("AllowRouteVisitCompletionWithNoLifts", value); }
        }

        protected bool ForceQuantityConfirmation
        {
            get { return State.GetBoolean("ForceQuantityConfirmation"); }
            set { State.PutBoolean("ForceQuantityConfirmation", value); }
        }

        protected bool ForceWeightsOnRouteCompletion
        {
            get { return State.GetBoolean("ForceWeightsOnRouteCompletion"); }
            set { State.PutBoolean("ForceWeightsOnRouteCompletion", value); }
        }
        
        protected string ContainerTypeDescription
        {
            get { return State.GetString("ContainerTypeDescription"); }
            set { State.PutString("ContainerTypeDescription", value); }
        }

        /// <summary>
        /// Return a instance of this Dialog Fragment Type
        /// </summary>
        /// <param name="context"></param>
        /// <param name="routeVisitEntity">The Route Visit</param>
        /// <param name="allowRouteVisitCompletionWithNoLifts"></param>
        /// <param name="forceWeightsOnRouteCompletion"></param>
        /// <param name="forceQuantityConfirmation"></param>
        /// <param name="unit">Weight Unit</param>
        /// <param name="liftEvent"></param>
        /// <param name="editCallback"></param>
        /// <param name="addCallback"></param>
        /// <returns></returns>
        public static ManualLiftDialog NewInstance(Activity context, RouteVisitEntity routeVisitEntity, bool allowRouteVisitCompletionWithNoLifts,
          bool forceWeightsOnRouteCompletion, bool forceQuantityConfirmation, string unit, LiftEventEntity liftEvent = null, Action<int> editCallback = null,
          Action addCallback = null)
        {
            // Reject the host early, because every later data call casts ParentContext to this
            // interface.
            if (!(context is IManualLiftDialogContext))
                throw new ArgumentException("context must implement IManualLiftDialogContext");

            var dialog = new ManualLiftDialog();
            // Picks a provisional title from the visit's own prompt flag. OnCreateContentView sets
            // the title again after it re-evaluates that flag against the existing lifts.
            dialog.Title = routeVisitEntity.PromptForWeightOnManualLifts
                ? context.Resources.GetString(Resource.String.ManualLiftWithCalcButtonHeaderText)
                : context.Resources.GetString(Resource.String.ManualLiftHeaderText);

            dialog.MatchedLiftEvents = routeVisitEntity.MatchedLiftEvents;

            // Defaults the count to the lifts still outstanding, and to at least 1. For example, 2
            // matched of 5 planned gives 5 - 2 = 3. With 5 matched of 5 planned, or 6 matched of
            // 5, the count falls back to 1. The result is cast to int.
            dialog.NumberOfLifts = (int)(dialog.MatchedLiftEvents >= routeVisitEntity.PlannedQuantity
                ? 1
                : routeVisitEntity.PlannedQuantity - dialog.MatchedLiftEvents);

            dialog.AllowRouteVisitCompletionWithNoLifts = allowRouteVisitCompletionWithNoLifts;
            dialog.UnitOfMeasurement = unit;
            dialog.PromptForWeightOnManualLifts = routeVisitEntity.PromptForWeightOnManualLifts;
            dialog.ForceQuantityConfirmation = forceQuantityConfirmation;
            dialog.RouteVisitId = routeVisitEntity.RouteVisitId;
            dialog.ForceWeightsOnRouteCompletion = forceWeightsOnRouteCompletion;
            dialog.editCallback = editCallback;
            dialog._editLift = liftEvent;            
            dialog.addCallback = addCallback;
            dialog.ContainerTypeDescription = routeVisitEntity.ContainerTypeDescription;                
            dialog.SetStyle(StyleNoTitle, Resource.Style.BlackCardStyle);
            return dialog;
        }

        public override void OnSaveInstanceState(Bundle outState)
        {
            // Stores the settings bundle inside the outgoing state so OnCreate can read it back
            // under the same key.
            outState.PutBundle(StateKey, State);

            base.OnSaveInstanceState(outState);
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            // Only a recreated fragment has saved state. A fresh instance keeps the bundle
            // NewInstance filled.
            if (savedInstanceState != null)
            {
                State = savedInstanceState.GetBundle(StateKey);
            }

            base.OnCreate(savedInstanceState);
        }

        /// <summary>
        /// Builds the view and sets the weight keypad visible or hidden according to whether
        /// weights are prompted. It also wires every button and starts loading the visit's lifts
        /// from the host.
        /// </summary>
        public override View OnCreateContentView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            IsKeyboardAddedFromTheChild = true;
            var view = inflater.Inflate(Resource.Layout.ManualLift, null);
            var quantity = view.FindViewById<TextView>(Resource.Id.ManualLiftQuantity);
            var add = view.FindViewById<Button>(Resource.Id.ManualLiftAdd);
            subtractButton = view.FindViewById<Button>(Resource.Id.ManualLiftSubtract);
            var title = view.FindViewById<TextView>(Resource.Id.title);
            manualLiftListView = view.FindViewById<ListView>(Resource.Id.ManualLiftTempList);
            emptyLabel = view.FindViewById<TextView>(Resource.Id.ManualLiftListEmpty);
            var defaultWeighingUnitOfMeasurement = UnitOfMeasureHelper.GetDefaultWeighingUnitOfMeasurement(ApplicationManager.Instance);

            // Replaces the unit stored by NewInstance with the application's default weighing
            // unit. The adapter and the labels below use this value.
            UnitOfMeasurement = defaultWeighingUnitOfMeasurement.Code;

            // Only one adapter is created per fragment instance. Later calls reuse it and change
            // only its items.
            if (manualLiftListAdapter == null)
            {
                manualLiftListAdapter = new ManualLiftListAdapter(ParentContext, UnitOfMeasurement, OnDeleteClick, ContainerTypeDescription, PromptForWeightOnManualLifts);
                manualLiftListView.Adapter = manualLiftListAdapter;
            }
            // Asks the host for this visit's lifts. When they arrive, the callback caches them in
            // LiftEvents and pushes them into the list.
            ManualLiftDialogContext.GetLiftEventsByRouteVisit(RouteVisitId, liftEvents =>
            {
                LiftEvents = liftEvents.ToList();
                UpdateView(LiftEvents);
            });


            // Preselects the first row, but only when the adapter already holds items at this
            // point.
            if ((manualLiftListView.Adapter != null) && (manualLiftListView.Adapter.Count > 0))
            {
                manualLiftListView.SetSelection(0);
                manualLiftListView.SetItemChecked(0, true);
            }
            var weightControlParent = view.FindViewById<LinearLayout>(Resource.Id.ManualLiftWeightControlParent);
            var noOfLiftsParent = view.FindViewById<LinearLayout>(Resource.Id.ManualLiftNoOfLiftControlParent);
            var Quantitytitle = view.FindViewById<LinearLayout>(Resource.Id.quantityTitle);
            errorText = view.FindViewById<TextView>(Resource.Id.ManualLiftWeightError);
            var calcButton = view.FindViewById<Button>(Resource.Id.ManualliftCalcButton);
            // Weight prompting stays on only when there are no cached lifts yet, or when every
            // cached lift is manual. A single non-manual lift turns it off.
            PromptForWeightOnManualLifts = PromptForWeightOnManualLifts && (((LiftEvents?.Count ?? 0) <= 0) || LiftEvents.All(l => l.IsManual));

            weightValue = view.FindViewById<EditText>(Resource.Id.ManualLiftWeightValue);
            actualWeightValue = 0;
            var manualLiftWeightTitle = view.FindViewById<TextView>(Resource.Id.ManualLiftWeightTitle);
            // The weight heading is formatted with the unit code chosen above.
            manualLiftWeightTitle.Text = string.Format(global::SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.ManualLiftWeightTitle, UnitOfMeasurement);

            title.Text = PromptForWeightOnManualLifts
                ? ParentContext.Resources.GetString(Resource.String.ManualLiftWithCalcButtonHeaderText)
                : ParentContext.Resources.GetString(Resource.String.ManualLiftHeaderText);

            // In weight mode, the keypad, weight row and count row are shown and the calculator
            // button is hidden. Otherwise the calculator button is the only way to add lifts.
            if (PromptForWeightOnManualLifts)
            {
                weightValue = view.FindViewById<EditText>(Resource.Id.ManualLiftWeightValue);                
                var unitOfMeasurementLabel = view.FindViewById<TextView>(Resource.Id.ManualLiftUnitOfMeasurement);
                zeroButton = view.FindViewById<Button>(Resource.Id.ManualLiftZero);
                var button1 = view.FindViewById<Button>(Resource.Id.ManualLiftOne);
                var button2 = view.FindViewById<Button>(Resource.Id.ManualLiftTwo);
                var button3 = view.FindViewById<Button>(Resource.Id.ManualLiftThree);
                var button4 = view.FindViewById<Button>(Resource.Id.ManualLiftFour);
                var button5 = view.FindViewById<Button>(Resource.Id.ManualLiftFive);
                var button6 = view.FindViewById<Button>(Resource.Id.ManualLiftSix);
                var button7 = view.FindViewById<Button>(Resource.Id.ManualLiftSeven);
                var button8 = view.FindViewById<Button>(Resource.Id.ManualLiftEight);
                var button9 = view.FindViewById<Button>(Resource.Id.ManualLiftNine);
                var clear = view.FindViewById<Button>(Resource.Id.ManualLiftClear);
                var enter = view.FindViewById<Button>(Resource.Id.ManualLiftEnter);



                // Each digit button appends one digit to the weight entry and then refreshes the
                // button and error states.
                button9.Click += (s, e) =>
                {
                    weightValue.Append("1");
                    Refresh();
                };

                button8.Click += (s, e) =>
                {
                    weightValue.Append("2");
                    Refresh();
                };

                button7.Click += (s, e) =>
                {
                    weightValue.Append("3");
                    Refresh();
                };

                button6.Click += (s, e) =>
                {
                    weightValue.Append("4");
                    Refresh();
                };

                button5.Click += (s, e) =>
                {
                    weightValue.Append("5");
                    Refresh();
                };

                button4.Click += (s, e) =>
                {
                    weightValue.Append("6");
                    Refresh();
                };

                button3.Click += (s, e) =>
                {
                    weightValue.Append("9");
                    Refresh();
                };

                button2.Click += (s, e) =>
                {
                    weightValue.Append("8");
                    Refresh();
                };

                button1.Click += (s, e) =>
                {
                    weightValue.Append("7");
                    Refresh();
                };

                // Does not append to a lone "0", so the entry cannot become "00". Refresh also
                // keeps this button disabled while the parsed weight is 0, so a weight cannot
                // start with zero.
                zeroButton.Click += (s, e) =>
                {
                    if (weightValue.Text != "0")
                    {
                        weightValue.Append("0");
                        Refresh();
                    }
                };

                clear.Click += (s, e) =>
                {
                    weightValue.Text = string.Empty;
                    Refresh();
                };

                // Enter goes through EnterZeroWeight, which asks for confirmation first when the
                // weight is 0.
                enter.Click += (s, e) =>
                {
                    EnterZeroWeight();
                };

                weightControlParent.Visibility = ViewStates.Visible;
                noOfLiftsParent.Visibility = ViewStates.Visible;
                unitOfMeasurementLabel.Text = UnitOfMeasurement;
                calcButton.Visibility = ViewStates.Gone;

             
            }
            else
            {
                weightControlParent.Visibility = ViewStates.Gone;
                noOfLiftsParent.Visibility = ViewStates.Gone;
                calcButton.Visibility = ViewStates.Visible;
                // Without the keypad, the lifts are added at once, with whatever weight is
                // currently parsed.
                calcButton.Click += (s, e) =>
                {
                    EnterCalcButton();                    
                };
            }

            add.Click += (s, e) =>
            {
                // The count has no upper bound here. Each tap increments the stored count and
                // mirrors it into the label, whose TextChanged handler reacts below.
                NumberOfLifts += 1;
                quantity.Text = NumberOfLifts.ToString();
                Refresh();
            };
            subtractButton.Click += (s, e) =>
            {
                // The count never drops below 0. Refresh disables this button once it reaches 0.
                if (NumberOfLifts > 0)
                {
                    NumberOfLifts -= 1;
                    quantity.Text = NumberOfLifts.ToString();
                }
                Refresh();
            };
            quantity.Text = NumberOfLifts.ToString();
            // Reacts to every change of the count label. When weights are prompted, a count of 0
            // or less disables weight entry and resets the weight to "0". A positive count enables
            // weight entry again.
            quantity.TextChanged += (s, e) =>
            {
                if (PromptForWeightOnManualLifts)
                {
                    // The label only ever holds text from NumberOfLifts.ToString(), so this parse
                    // always sees an integer.
                    if (int.Parse(quantity.Text) <= 0)
                    {
                        weightValue.Enabled = false;
                        zeroButton.Enabled = false;
                        actualWeightValue = 0;
                        // Setting the text fires the weight TextChanged handler below, which
                        // parses "0" back into actualWeightValue.
                        weightValue.Text = actualWeightValue.ToString();
                    }
                    else
                    {
                        if (!weightValue.Enabled)
                            weightValue.Enabled = true;
                    }
                }
            };
            if (PromptForWeightOnManualLifts)
            {
                if (weightValue != null)
                {
                    // A zero weight is shown as an empty entry, so the user starts typing from a
                    // blank field.
                    weightValue.Text = (actualWeightValue == 0) ? string.Empty : actualWeightValue.ToString();
                    // Keeps actualWeightValue in step with the entry. Text that parses becomes the
                    // new value, and empty text means 0. Text that does not parse, such as digits
                    // beyond the int range, is replaced by the last valid value, and that
                    // replacement fires this handler again.
                    weightValue.TextChanged += (s, e) =>
                    {
                        if (!string.IsNullOrEmpty(e.Text.ToString()))
                        {
                            int actualWeight;
                            if (Int32.TryParse(e.Text.ToString(), out actualWeight))
                            {
                                actualWeightValue = actualWeight;
                            }
                            else
                            {
                                weightValue.Text = actualWeightValue.ToString();
                            }
                        }
                        else
                        {
                            actualWeightValue = 0;
                        }
                        Refresh();
                    };
                }
            }
            var cancel = view.FindViewById<Button>(Resource.Id.ManualLiftCancel);
            // Cancel and Complete each tell the host first and then dismiss the dialog.
            cancel.Click += (s, e) =>
            {
                ManualLiftDialogContext.CancelManualLiftUI();
                Dismiss();
            };
            btnComplete = view.FindViewById<Button>(Resource.Id.btnComplete);
            btnComplete.Click += (s, e) =>
            {
                ManualLiftDialogContext.CompleteManualLifts();
                Dismiss();
            };
            // Turns off dismissal by back press and by touching outside, so the host always hears
            // of Cancel or Complete.
            Cancelable = false;
            Refresh();
            // Shows whatever is cached at this point. The host callback above repaints the list
            // when its lifts arrive.
            UpdateView(LiftEvents);

            return view;
        }

        /// <summary>
        /// Replaces the adapter's items, notifies the list, reattaches the adapter and shows the
        /// empty label only when the adapter has no items. It is called after every fetch and every
        /// local delete.
        /// </summary>
        private void UpdateView(List<LiftEventEntity> items)
        {
            manualLiftListAdapter.UpdateItems(items);
            manualLiftListAdapter.NotifyDataSetChanged();
            manualLiftListView.Adapter = manualLiftListAdapter;
            emptyLabel.Visibility = manualLiftListAdapter.IsEmpty ? ViewStates.Visible : ViewStates.Gone;
        }
        
        public override void OnResume()
        {
            base.OnResume();

            // Once the view exists, a visit whose lifts have not arrived yet gets an empty list,
            // so later code can add to or remove from it.
            if ((View != null) && (LiftEvents == null))
            {
                LiftEvents = new List<LiftEventEntity>();
            }
        }

        /// <summary>
        /// Recomputes the enabled and error states from the current values. The zero key works only
        /// after a positive weight. An empty weight entry shows the invalid-weight error. Subtract
        /// is disabled at a count of 0, and Complete is enabled only while at least one lift event
        /// is cached.
        /// </summary>
        void Refresh()
        {
            if (PromptForWeightOnManualLifts)
            {
                if (actualWeightValue > 0)
                {
                    zeroButton.Enabled = true;
                }
                else
                {
                    zeroButton.Enabled = false;
                }
                if (string.IsNullOrEmpty (weightValue.Text)) 
                {
                    weightValue.Error = ParentContext.Resources.GetString(Resource.String.KeyboardInvalidWeight);

                } 
                else 
                {
                    weightValue.Error = null;
                }
                
            }
            if (NumberOfLifts <= 0)
            {
                subtractButton.Enabled = false;
            }
            else
            {
                subtractButton.Enabled = true;
            }
            if (LiftEvents?.Count > 0)
            {
                btnComplete.Enabled = true;
            }
            else
            {
                btnComplete.Enabled = false;
            }

            // This is the same lazy initialisation that OnResume performs.
            if ((View != null) && (LiftEvents == null))
            {
                LiftEvents = new List<LiftEventEntity>();
            }
        }

        public void DialogButtonClicked(MobileDialogFragment dialog, string buttonTag)
        {
            if (OkButtonTag == buttonTag)
            {
            }
            else if (CancelButtonTag == buttonTag)
            {
            }
        }

        /// <summary>
        /// Opens a confirm dialog asking to remove a lift
        /// </summary>
        /// <param name="lift"></param>
        void OnDeleteClick(LiftEventEntity lift)
        {
            // Nothing happens for a null lift. Otherwise the delete waits for the user's
            // confirmation in a non-cancelable alert.
            if (lift != null)
            {
                var builder = new AlertDialog.Builder(Context, Resource.Style.CustomAlertDialog);
                builder.SetTitle(Resource.String.DeleteLiftTitle);
                builder.SetMessage(Resource.String.DeleteLiftMessage);
                AlertDialog alert = builder.Create();
                // On confirmation, the lift is removed from the local cache and the view is
                // repainted before the host is asked to delete it. The list therefore updates
                // without waiting for a fresh fetch.
                builder.SetPositiveButton(Resource.String.yes, (sender, e) =>
                {
                    LiftEvents.Remove(lift);
                    UpdateView(LiftEvents);
                    Refresh();
                    ManualLiftDialogContext.DeleteManualLift(lift);
                });

                builder.SetNegativeButton(Resource.String.no, (sender, e) =>
                {
                });

                builder.SetCancelable(false);
                builder.Create();
                builder.Show();
            }            
        }

        /// <summary>
        /// A method called, when user press zero weight button 
        /// </summary>
        void EnterZeroWeight()
        {
            // A weight of 0 needs an explicit "yes" before lifts are added. Any other weight adds
            // them at once.
            if (actualWeightValue == 0)
            {
                var builder = new AlertDialog.Builder(Context, Resource.Style.CustomAlertDialog);
                builder.SetTitle(Resource.String.AddZeroWeightTitle);
                builder.SetMessage(Resource.String.AddZeroWeightMessage);
                AlertDialog alert = builder.Create();

                builder.SetPositiveButton(Resource.String.yes, (sender, e) =>
                {
                    EnterCalcButton();
                });


                builder.SetNegativeButton(Resource.String.no, (sender, e) =>
                {

                });


                builder.SetCancelable(false);
                builder.Create();
                builder.Show();
            }
            else
            {
                EnterCalcButton();
            }
        }

        /// <summary>
        /// On Enter Calculation button click add or edit lifts.
        /// </summary>
        void EnterCalcButton()
        {
            
            // A count of 0 passes only when AllowRouteVisitCompletionWithNoLifts is set. For
            // example, count 0 with the flag set creates 0 lifts with weight 0, while count 0
            // without the flag shows the minimum-quantity toast.
            if ((NumberOfLifts > 0) || ((NumberOfLifts >= 0) && AllowRouteVisitCompletionWithNoLifts)) // allow '0' lifts when in Container Type menu item
            {
                if (PromptForWeightOnManualLifts)
                {
                    // With a positive count and ForceWeightsOnRouteCompletion, an empty or zero
                    // weight is refused. The error is shown on the entry and nothing is added.
                    // Without that setting, a zero weight is accepted.
                    if (string.IsNullOrEmpty(weightValue.Text) || actualWeightValue == 0)
                    {
                        if ((NumberOfLifts > 0) && ForceWeightsOnRouteCompletion)
                        {
                            weightValue.Error = ParentContext.Resources.GetString(Resource.String.KeyboardInvalidWeight);

                            return;
                        }
                    }
                }
                // In edit mode, only the weight goes to the callback and the count is ignored.
                if (editCallback != null)
                {
                    editCallback(actualWeightValue);
                }
                else 
                {
                    // The weight is sent only when at least one lift is being created. Zero lifts
                    // always carry weight 0.
                    ManualLiftDialogContext.CreateManualLifts(NumberOfLifts, NumberOfLifts > 0 ? actualWeightValue : 0, addCallback);
                }

                // Reloads the visit's lifts from the host, so the list shows what was just added
                // or edited.
                ManualLiftDialogContext.GetLiftEventsByRouteVisit(RouteVisitId, liftEvents =>
                {
                    LiftEvents = liftEvents.ToList();
                    UpdateView(LiftEvents);
                });
                // Clears the entry for the next input. When weights are prompted, the TextChanged
                // handler resets actualWeightValue to 0.
                weightValue.Text = string.Empty;
                Refresh();
            }
            else
            {
                ShowToast(ParentContext.Resources.GetString(Resource.String.ManualLiftsMinQty), IToastDuration.Long, IToastType.Error);
            }
        }

        /// <summary>
        /// Routes this dialog's own button events to DialogButtonClicked.
        /// </summary>
        protected override IMobileDialogEventListener DialogEventListener
        {
            get { return this; }
        }


        /// <summary>
        /// Must be implemented by the activity that hosts the dialog. GetLiftEventsByRouteVisit
        /// delivers its lifts through the callback, and the dialog turns them into its cached list.
        /// </summary>
        public interface IManualLiftDialogContext
        {
            void CreateManualLifts(int noOfLifts, decimal weight, System.Action callback);
            void CancelManualLiftUI();
            void DeleteManualLift(LiftEventEntity lift);
            void GetLiftEventsByRouteVisit(int routeVisitId, System.Action<IList<LiftEventEntity>> callback = null);
            void CompleteManualLifts();
        }
    }
}
