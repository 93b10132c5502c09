/*
 * Android screen that lists expected scanned items with a search box, barcode scanning and OK and
 * back buttons. User actions go out through the public Action callbacks, and data comes back
 * through SetItems, SetSelectedItem, PlaySound, Vibrate and the search-text setters, which mostly
 * post their work to the UI thread. The items list is shared by the adapter and the click handler.
 * The hardware scanner is built in OnCreateActivity and registered only between OnResume and
 * OnPause.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Media;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using SYNOLIO.Mobile.GarvoTra.Client.Android.RouteJob;
using SYNOLIO.Mobile.GarvoTra.Client.Android.RouteJob.Adapter;
using SYNOLIO.Mobile.GarvoTra.Client.View;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client.Android;
using SYNOLIO.Mobile.Client.Android.Request.Barcode;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android
{
    public class ExpectedScannedItemView : MobileActionBarActivity, IExpectedScannedItemView
    {
        /// <summary>
        /// Starts empty so SetItems(null) can clear it. The click handler indexes this list by the
        /// clicked row's position.
        /// </summary>
        private List<ExpectedScannedItem> items = new List<ExpectedScannedItem>();

        private ListView list;
        private EditText search;

        private IBarcodeScanner barcodeScanner;

        public Action<string> BarcodeScanned { get; set; }
        public Action<ExpectedScannedItem> SelectedItemChanged { get; set; }
        public Action<string> SearchTextChanged { get; set; }
        public Action OK { get; set; }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case global::Android.Resource.Id.Home:
                    // The action bar's up arrow acts the same as the back button.
                    OnBackPressed();
                    return true;

                default:
                    return base.OnOptionsItemSelected(item);
            }
        }

        public void SetItems(List<ExpectedScannedItem> items)
        {
            // A null argument empties the current list instead of storing null, so the click
            // handler never indexes a null list. Any other list is kept by reference, not copied.
            if (items == null) this.items.Clear();
            else this.items = items;

            // The field is assigned on the calling thread, and only the adapter work is posted to
            // the UI thread.
            RunOnUiThread(() => {
                ExpectedScannedItemAdapter adapter = list.Adapter as ExpectedScannedItemAdapter;
                // The adapter is created on the first call and reused after that.
                if (adapter == null)
                {
                    adapter = new ExpectedScannedItemAdapter(this, this.items);
                }
                else
                {
                    adapter.SetItems(this.items);
                }
                list.Adapter = adapter;
                adapter.NotifyDataSetChanged();
            });
        }

        public void SetSelectedItem(ExpectedScannedItem item)
        {
            RunOnUiThread(() => {
                ExpectedScannedItemAdapter adapter = list.Adapter as ExpectedScannedItemAdapter;
                if (adapter != null)
                {
                    int index = adapter.GetItemPosition(item);

                    list.SetItemChecked(index, true);

                    // Scrolling happens only for an index from 0 to Count - 1.
                    if (index >= 0 && index < adapter.Count)
                    {
                        list.SmoothScrollToPosition(index);
                    }
                }
            });
        }

        public void PlaySound(bool isError = false)
        {
            RunOnUiThread(() => {
                if (isError)
                {
                    MediaPlayer player = MediaPlayer.Create(this, Resource.Raw.fail);
                    // Each sound gets its own player, which frees itself when playback ends, so no
                    // player is kept in a field.
                    player.Completion += (s, e) => player.Release();
                    player.Start();
                }
                else
                {
                    MediaPlayer player = MediaPlayer.Create(this, Resource.Raw.success);
                    player.Completion += (s, e) => player.Release();
                    player.Start();
                }
            });
        }

		public void Vibrate()
		{
            // Vibrates for 500 ms. Unlike the other view methods, this is not posted to the UI
            // thread.
            var vibrator = (Vibrator)GetSystemService(Context.VibratorService);
            vibrator.Vibrate(500);
        }

        public void ClearSearchText()
        {
            RunOnUiThread(() => {
                search.Text = string.Empty;
            });
        }

        public void SetSearchText(string text)
        {
            RunOnUiThread(() =>
            {
                search.Text = text;
            });
        }

        protected override void OnCreateActivity(Bundle bundle)
        {
            base.OnCreateActivity(bundle);

            this.Title = this.Resources.GetString(Resource.String.expected_items_title);
            this.SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            this.SetContentView(Resource.Layout.ExpectedScannedItem);

            list = this.FindViewById<ListView>(Resource.Id.list);
            list.ItemClick += (s, e) => {
                // The row position is used directly as an index into items, which assumes the
                // adapter shows that same list in the same order.
                SelectedItemChanged?.Invoke(items[e.Position]);
            };

            search = this.FindViewById<EditText>(Resource.Id.txtSearch);
            search.TextChanged += (s, e) => {
                // Also fires when ClearSearchText or SetSearchText change the text, not only when
                // the user types.
                SearchTextChanged?.Invoke(e.Text.ToString());
            };

            this.FindViewById<ImageButton>(Resource.Id.btnBarcode).Click +=
                delegate
                {
                    // A new scanner is made for each click. Its result goes through the same
                    // BarcodeScanned callback as hardware scans.
                    var scanner = new BarcodeScanner(this.Application);
                    scanner.ScanSuccess = delegate (string result)
                    {
                        BarcodeScanned?.Invoke(result);
                    };
                    scanner.Scan();
                };

            this.FindViewById<Button>(Resource.Id.btnBack).Click +=
                delegate
                {
                    OnBackPressed();
                };

            this.FindViewById<Button>(Resource.Id.btnOK).Click +=
                delegate
                {
                    OK?.Invoke();
                };

            // Hardware scan results go through BarcodeScanned too. The receiver only delivers
            // while registered in OnResume.
            barcodeScanner = new ZebraReceiver((s) => {
                BarcodeScanned?.Invoke(s);
            });
        }

        protected override void OnResume()
        {
            base.OnResume();

            barcodeScanner.Register(this);
        }

        protected override void OnPause()
        {
            // Unregistering before base.OnPause stops scans from arriving while the screen is
            // paused. This pairs with Register in OnResume.
            barcodeScanner.Unregister(this);

            base.OnPause();
        }

        protected override void UpdateStatus(string message)
        {
            // Sets the text directly without RunOnUiThread, so it must be called from the UI
            // thread.
            FindViewById<TextView>(Resource.Id.txtStatus).Text = message;
        }
    }
}
