/*
 * Runs an order-entry screen with a customer site, a service agreement spinner, a service spinner,
 * a checkable list of job prices, a process-from date and notes. The setters store the data and
 * fill widgets on the UI thread, and the getters read the widgets' current state back. Each
 * spinner has a placeholder at position 0, so spinner positions are one past the indexes in the
 * stored lists. Selections are mapped back to entities by matching Description text. Spinner
 * changes raise ServiceAgreementChanged and ServiceChanged, and the menu raises Save or Cancel. A
 * list setter must run before its getter or its selection setter, because those use the stored
 * list.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using Android.Views;
using System;
using System.Linq;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Widgets;
using SYNOLIO.Mobile.GarvoTra.Client.View;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client.Android;
using System.Collections.Generic;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android
{
    [Activity]
    public class OrderView : MobileActionBarActivity, IOrderView
    {
        private const string DateFragmentTag = "DatePickerFragment";

        /// <summary>
        /// These are held in the same order as the spinner entries that follow the placeholder,
        /// which the index offset of one relies on.
        /// </summary>
        private IList<ServiceAgreementEntity> _serviceAgreements;
        private IList<ServiceEntity> _services;
        private IList<ServiceAgreementPriceEntity> _jobPrices;
        /// <summary>
        /// Only seeds the picker's start date. GetProcessFrom parses the displayed text instead of
        /// reading this field.
        /// </summary>
        private DateTime? _processFrom;

        public Action ServiceAgreementChanged { get; set; }
        public Action ServiceChanged { get; set; }

        public Action Save { get; set; }
        public Action Cancel { get; set; }

        protected override void OnCreateActivity(Bundle bundle)
        {
            base.OnCreateActivity(bundle);

            SetContentView(Resource.Layout.OrderView);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);

            Title = Resources.GetString(Resource.String.title_view_order);

            var datePicker = FindViewById<TextView>(Resource.Id.view_order_process_from);
            // The picker opens on the date supplied through SetProcessFrom, or on today's date
            // when none was supplied.
            datePicker.Click += (s, e) =>
            {
                var frag = new DatePickerFragment(_processFrom ?? DateTime.Now, datePicker);
                frag.Show(SupportFragmentManager, DateFragmentTag);
            };

            // No position is passed on. Handlers read the new choice through the getters, and a
            // placeholder pick makes those return null.
            FindViewById<Spinner>(Resource.Id.view_order_service_agreement).ItemSelected += (s, e) =>
            {
                if (ServiceAgreementChanged != null)
                {
                    ServiceAgreementChanged();
                }
            };

            FindViewById<Spinner>(Resource.Id.view_order_service).ItemSelected += (s, e) =>
            {
                if (ServiceChanged != null)
                {
                    ServiceChanged();
                }
            };
        }

        protected override void UpdateStatus(string message)
        {
            FindViewById<TextView>(Resource.Id.view_status_message).Text = message;
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.MenuOrderView, menu);

            return base.OnCreateOptionsMenu(menu);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {            
            switch (item.ItemId)
            {
                case global::Android.Resource.Id.Home:
                    // The up button asks whether to save. Yes raises Save and No raises Cancel,
                    // and the activity itself does not close here.
                    AlertDialog.Builder builder = new AlertDialog.Builder(this);
                    builder.SetTitle(Resources.GetString(Resource.String.title_save_local_order));
                    builder.SetMessage(Resources.GetString(Resource.String.message_save_local_order));
                    builder.SetPositiveButton(Resources.GetString(Resource.String.command_yes), delegate 
                    {
                        if (Save != null) 
                        { 
                            Save(); 
                        }
                    });
                    builder.SetNegativeButton(Resources.GetString(Resource.String.command_no), delegate
                    {
                        if (Cancel != null)
                        {
                            Cancel();
                        }
                    });
                    builder.Create();
                    builder.Show();
                    break;
                case Resource.Id.menu_order_local_save:
                    if (Save != null)
                    {
                        Save();
                    }
                    break;
            }
            // The base handler is reached for every item, including the two handled above.
            return base.OnOptionsItemSelected(item);
        }
       
        #region IOrderView

        public void SetCustomerSite(CustomerSiteLocationEntity customerSite)
        {
            RunOnUiThread(() =>
            {
                FindViewById<TextView>(Resource.Id.view_order_customer_site_name).Text = customerSite.SiteName;
                FindViewById<TextView>(Resource.Id.view_order_customer_site_address).Text = customerSite.AddressAsOneLine;
            });
        }

        public ServiceAgreementEntity GetSelectedServiceAgreement()
        {
            var spinner = FindViewById<Spinner>(Resource.Id.view_order_service_agreement);
            // Position 0 is the placeholder prompt, so no agreement is chosen.
            if (spinner.SelectedItemPosition <= 0)
            {
                return null;
            }

            string selectedDescription = spinner.SelectedItem.ToString();
            // Matches by description, so the first agreement with the same text wins. For example,
            // with list [A, B] the spinner shows [prompt, A, B], and position 2 gives "B", which
            // resolves to B.
            return _serviceAgreements.First(sa => sa.Description == selectedDescription);
        }

        public void SetSelectedServiceAgreement(ServiceAgreementEntity selectedServiceAgreement)
        {
            // An agreement not in the list, or null, gives IndexOf -1. That selects position 0,
            // the placeholder. Index 1 selects position 2.
            int index = _serviceAgreements.IndexOf(selectedServiceAgreement);
            FindViewById<Spinner>(Resource.Id.view_order_service_agreement).SetSelection(index + 1);
        }

        public void SetServiceAgreements(IList<ServiceAgreementEntity> serviceAgreements)
        {
            _serviceAgreements = serviceAgreements;

            RunOnUiThread(() =>
            {
                var spinner = FindViewById<Spinner>(Resource.Id.view_order_service_agreement);

                var names = _serviceAgreements.Select(sa => sa.Description).ToList();
                // The prompt is inserted at position 0, which produces the offset of one used by
                // every get and set.
                names.Insert(0, Resources.GetString(Resource.String.text_select_service_agreement));

                var adapter = new ArrayAdapter(this, global::Android.Resource.Layout.SimpleSpinnerItem, names);
                adapter.SetDropDownViewResource(global::Android.Resource.Layout.SimpleSpinnerDropDownItem);
                spinner.Adapter = adapter;
            });
        }

        public ServiceEntity GetSelectedService()
        {
            var spinner = FindViewById<Spinner>(Resource.Id.view_order_service);
            if (spinner.SelectedItemPosition <= 0)
            {
                return null;
            }

            string selectedDescription = spinner.SelectedItem.ToString();
            return _services.First(s => s.Description == selectedDescription);
        }

        public void SetSelectedService(ServiceEntity selectedService)
        {
            int index = _services.IndexOf(selectedService);
            FindViewById<Spinner>(Resource.Id.view_order_service).SetSelection(index + 1);
        }

        public void SetServices(IList<ServiceEntity> services)
        {
            _services = services;

            RunOnUiThread(() =>
            {
                var spinner = FindViewById<Spinner>(Resource.Id.view_order_service);

                var names = _services.Select(s => s.Description).ToList();
                names.Insert(0, Resources.GetString(Resource.String.text_select_service));

                var adapter = new ArrayAdapter(this, global::Android.Resource.Layout.SimpleSpinnerItem, names);
                adapter.SetDropDownViewResource(global::Android.Resource.Layout.SimpleSpinnerDropDownItem);
                spinner.Adapter = adapter;
            });
        }

        public IList<ServiceAgreementPriceEntity> GetSelectedJobPrices()
        {
            var listView = FindViewById<CheckableEntityListView>(Resource.Id.view_order_job_prices);
            // Cast throws InvalidCastException if any selected entity is not a
            // ServiceAgreementPriceEntity.
            return listView.SelectedEntities.Cast<ServiceAgreementPriceEntity>().ToList();
        }

        public void SetSelectedJobPrices(IList<ServiceAgreementPriceEntity> selectedJobPrices)
        {
            var listView = FindViewById<CheckableEntityListView>(Resource.Id.view_order_job_prices);
            // A null selection is passed on as an empty array.
            listView.SelectedEntities = selectedJobPrices == null ? new ServiceAgreementPriceEntity[0] : selectedJobPrices.ToArray();
        }

        public void SetJobPrices(IList<ServiceAgreementPriceEntity> jobPrices)
        {
            _jobPrices = jobPrices;

            RunOnUiThread(() =>
            {
                var listView = FindViewById<CheckableEntityListView>(Resource.Id.view_order_job_prices);
                listView.SetItems(this, _jobPrices.ToArray(), "Description");

                // Run after SetItems so the adapter exists; otherwise the sizing helper returns
                // early.
                setListViewHeightEqualToAllChildren(listView);
            });
        }

        public DateTime? GetProcessFrom()
        {
            string processFromText = FindViewById<TextView>(Resource.Id.view_order_process_from).Text;
            DateTime processFrom;
            // Parses with the current culture the long date text written by SetProcessFrom, and
            // returns null when the text does not parse. Because a null process-from displays
            // today's date, reading it back gives today rather than null.
            if (DateTime.TryParse(processFromText, out processFrom))
            {
                return processFrom;
            }
            return null;
        }

        public void SetProcessFrom(DateTime? processFrom)
        {
            _processFrom = processFrom;
            RunOnUiThread(() =>
            {
                var edt = FindViewById<TextView>(Resource.Id.view_order_process_from);
                if (_processFrom.HasValue)
                {
                    // Only the date part is shown, so any time of day is lost on a later
                    // GetProcessFrom.
                    edt.Text = _processFrom.Value.ToLongDateString();
                }
                else
                {
                    edt.Text = DateTime.Now.ToLongDateString();
                }
            });
        }

        public string GetNotes()
        {
            return FindViewById<TextView>(Resource.Id.view_order_notes).Text;
        }

        public void SetNotes(string notes)
        {
            RunOnUiThread(() =>
            {
                FindViewById<TextView>(Resource.Id.view_order_notes).Text = notes;
            });
        }

        #endregion

        /// <summary>
        /// Sets the list's height to the sum of its rows so that it shows every row without
        /// scrolling itself.
        /// </summary>
        private void setListViewHeightEqualToAllChildren(ListView listView)
        {
            var listAdapter = listView.Adapter;

            if (listAdapter == null)
            {
                return;
            }

            // Each row is measured against the list's current width as an upper bound, with the
            // height left unconstrained.
            var desiredWidth = global::Android.Views.View.MeasureSpec.MakeMeasureSpec(listView.Width, MeasureSpecMode.AtMost);
            int totalHeight = 0;

            for (int i = 0; i < listAdapter.Count; i++)
            {
                var childView = listAdapter.GetView(i, null, listView);
                childView.Measure(desiredWidth, 0);
                totalHeight += childView.MeasuredHeight;
            }

            ViewGroup.LayoutParams myLayoutParams = listView.LayoutParameters;
            // Rows are joined by one divider fewer than the row count. For example, 3 rows of 50
            // px with 2 px dividers give 150 + 4 = 154 px.
            myLayoutParams.Height = totalHeight + (listView.DividerHeight * (listAdapter.Count - 1));
            listView.LayoutParameters = myLayoutParams;
            listView.RequestLayout();
        }
    }
}
