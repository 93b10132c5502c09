/*
 * Base for container scan pages that show the expected serial number and tag beside the scanned
 * values and tick a checkbox when each pair is equal. OnCreateView inflates the layout and wires
 * the Next and Back buttons. OnResume fills the expected values from the data context's container
 * job and then subscribes the text and selection handlers, which OnPause removes again, so each
 * resume attaches each handler once. The setters change fields and call RefreshMatches themselves,
 * while the handlers also refresh on edits during the resumed state. Subclasses must handle edits
 * to the container notes.
 */
using System;
using Android.OS;
using Android.Views;
using Android.Widget;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Container.Fragments
{
    using View = global::Android.Views.View;
    public abstract class ScanPageFragment : ContainerJobDetailsPageFragment
    {
        public bool ShowExpectedSerialNo { get; set; }

        /// <summary>
        /// The passed fragment goes through NewInstance and the result is cast back, so the flag is
        /// set on the instance that NewInstance returns.
        /// </summary>
        protected static ScanPageFragment NewScanPageInstance(ScanPageFragment fragment, string title,
            bool showExpectedSerialNo = true)
        {
            fragment = NewInstance(fragment, title) as ScanPageFragment;
            fragment.ShowExpectedSerialNo = showExpectedSerialNo;

            return fragment;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            global::Android.Views.View root = inflater.Inflate(PELROBEX.Mobile.Android.Resource.Layout.CJScanItem, container, false);

            Button nextButton = root.FindViewById<Button>(PELROBEX.Mobile.Android.Resource.Id.containerNextButton);
            // The Next and Back buttons only forward their clicks to OnNext and OnBack.
            nextButton.Click += delegate (object s, EventArgs e)
            {
                OnNext();
            };

            Button backButton = root.FindViewById<Button>(PELROBEX.Mobile.Android.Resource.Id.containerBackButton);
            backButton.Click += delegate (object s, EventArgs e)
            {
                OnBack();
            };

            return root;
        }

        public override void OnResume()
        {
            base.OnResume();

            // The expected values are written before the handlers below are attached, so these
            // setters update the checkboxes through their own RefreshMatches calls. A null job
            // leaves the fields as they are.
            var job = this.DataContext.ContainerJob;
            if (job != null)
            {
                SetExpectedSerialNo(job.ContainerSerialNo);
                SetExpectedTag(job.ContainerTag);
                SetContainerType(job.ContainerTypeDescription);
                SetMaterial(job.MaterialDescription);
            }

            // Handlers are subscribed on every resume and removed in OnPause. Without that
            // removal, a second resume would attach each handler twice.
            View.FindViewById<EditText>(PELROBEX.Mobile.Android.Resource.Id.externalSerialNumberEditText).TextChanged
                += OnExpectedSerialNoChanged;
            View.FindViewById<EditText>(PELROBEX.Mobile.Android.Resource.Id.barcodeSerialNumberEditText).TextChanged
                += OnSerialNoChanged;
            View.FindViewById<EditText>(PELROBEX.Mobile.Android.Resource.Id.externalTagEditText).TextChanged
                += OnExpectedTagChanged;
            View.FindViewById<EditText>(PELROBEX.Mobile.Android.Resource.Id.barcodeTagEditText).TextChanged
                += OnTagChanged;
            View.FindViewById<EditText>(PELROBEX.Mobile.Android.Resource.Id.containerNotesEditText).TextChanged
                += OnContainerNotesChanged;
            DataContext.SelectedContainerTypeChanged += OnSelectedContainerTypeChanged;
            DataContext.SelectedMaterialChanged += OnSelectedMaterialChanged;
        }

        /// <summary>
        /// This mirrors the subscriptions made in OnResume, so no handler runs while the page is
        /// paused, including for data context events.
        /// </summary>
        public override void OnPause()
        {
            View.FindViewById<EditText>(PELROBEX.Mobile.Android.Resource.Id.externalSerialNumberEditText).TextChanged
                -= OnExpectedSerialNoChanged;
            View.FindViewById<EditText>(PELROBEX.Mobile.Android.Resource.Id.barcodeSerialNumberEditText).TextChanged
                -= OnSerialNoChanged;
            View.FindViewById<EditText>(PELROBEX.Mobile.Android.Resource.Id.externalTagEditText).TextChanged
                -= OnExpectedTagChanged;
            View.FindViewById<EditText>(PELROBEX.Mobile.Android.Resource.Id.barcodeTagEditText).TextChanged
                -= OnTagChanged;
            View.FindViewById<EditText>(PELROBEX.Mobile.Android.Resource.Id.containerNotesEditText).TextChanged
                -= OnContainerNotesChanged;
            DataContext.SelectedContainerTypeChanged -= OnSelectedContainerTypeChanged;
            DataContext.SelectedMaterialChanged -= OnSelectedMaterialChanged;

            base.OnPause();
        }

        public string GetTag()
        {
            // Returns null when the fragment has no view yet.
            return View?.FindViewById<TextView>(PELROBEX.Mobile.Android.Resource.Id.barcodeTagEditText).Text;
        }

        public void SetTag(string tag)
        {
            // The call is ignored when there is no view. While the page is resumed, the text
            // change also fires OnTagChanged; the direct RefreshMatches covers calls made while
            // the handlers are detached.
            if (View != null)
            {
                View.FindViewById<TextView>(PELROBEX.Mobile.Android.Resource.Id.barcodeTagEditText).Text = tag;
                RefreshMatches();
            }
        }

        /// <summary>
        /// Expected and scanned text are compared exactly, with case and spaces counted, and a
        /// checkbox is checked and enabled only on a match. Example: expected tag "T-9" with
        /// scanned "T-9" checks the tag box, while "t-9" or an empty scan clears and disables it.
        /// Two empty fields also count as a match.
        /// </summary>
        private void RefreshMatches()
        {
            var serialNumbersMatch = View.FindViewById<TextView>(PELROBEX.Mobile.Android.Resource.Id.externalSerialNumberEditText).Text ==
                                     View.FindViewById<TextView>(PELROBEX.Mobile.Android.Resource.Id.barcodeSerialNumberEditText).Text;
            var serialNoCheckbox = View.FindViewById<CheckBox>(PELROBEX.Mobile.Android.Resource.Id.checkedExternalSerialNumber);
            serialNoCheckbox.Checked = serialNumbersMatch;
            serialNoCheckbox.Enabled = serialNumbersMatch;

            var tagsMatch = View.FindViewById<TextView>(PELROBEX.Mobile.Android.Resource.Id.externalTagEditText).Text ==
                                     View.FindViewById<TextView>(PELROBEX.Mobile.Android.Resource.Id.barcodeTagEditText).Text;
            var tagCheckbox = View.FindViewById<CheckBox>(PELROBEX.Mobile.Android.Resource.Id.checkedExternalTag);
            tagCheckbox.Checked = tagsMatch;
            tagCheckbox.Enabled = tagsMatch;
        }

        /// <summary>
        /// The expected-tag row and its checkbox are hidden when the tag is null or empty and shown
        /// otherwise.
        /// </summary>
        public virtual void SetExpectedTag(string tag)
        {
            if (View != null)
            {
                View.FindViewById<LinearLayout>(PELROBEX.Mobile.Android.Resource.Id.externalTagRow).Visibility =
                    string.IsNullOrEmpty(tag) ? ViewStates.Gone : ViewStates.Visible;
                View.FindViewById<CheckBox>(PELROBEX.Mobile.Android.Resource.Id.checkedExternalTag).Visibility =
                    string.IsNullOrEmpty(tag) ? ViewStates.Gone : ViewStates.Visible;
                View.FindViewById<TextView>(PELROBEX.Mobile.Android.Resource.Id.externalTagEditText).Text = tag;

                RefreshMatches();
            }
        }

        public string GetSerialNo()
        {
            return View?.FindViewById<EditText>(PELROBEX.Mobile.Android.Resource.Id.barcodeSerialNumberEditText).Text;
        }

        public void SetSerialNo(string serialNo)
        {
            if (View != null)
            {
                View.FindViewById<EditText>(PELROBEX.Mobile.Android.Resource.Id.barcodeSerialNumberEditText).Text = serialNo;
                RefreshMatches();
            }
        }

        public void SetExpectedSerialNo(string serialNo)
        {
            if (View != null)
            {
                // The row is shown only when there is a serial number and ShowExpectedSerialNo is
                // true. The text is set either way, so matching still compares against it.
                var isSerialLineShown = !string.IsNullOrEmpty(serialNo) && ShowExpectedSerialNo;

                View.FindViewById<LinearLayout>(PELROBEX.Mobile.Android.Resource.Id.externalSerialRow).Visibility =
                    isSerialLineShown ? ViewStates.Visible : ViewStates.Gone;
                View.FindViewById<CheckBox>(PELROBEX.Mobile.Android.Resource.Id.checkedExternalSerialNumber).Visibility =
                    isSerialLineShown ? ViewStates.Visible : ViewStates.Gone;
                View.FindViewById<EditText>(PELROBEX.Mobile.Android.Resource.Id.externalSerialNumberEditText).Text =
                    serialNo;

                RefreshMatches();
            }
        }

        public void SetContainerNotes(string containerNotes)
        {
            if (View != null)
            {
                // Setting this text while the page is resumed raises the subclass's
                // OnContainerNotesChanged.
                View.FindViewById<EditText>(PELROBEX.Mobile.Android.Resource.Id.containerNotesEditText).Text =
                    containerNotes;
            }
        }

        public virtual void SetContainerType(string containerType)
        {
            if (View != null)
            {
                View.FindViewById<TextView>(PELROBEX.Mobile.Android.Resource.Id.typeEditText).Text = containerType;
            }
        }

        public void SetMaterial(string material)
        {
            if (View != null)
            {
                View.FindViewById<TextView>(PELROBEX.Mobile.Android.Resource.Id.materialEditText).Text =
                    material;
            }
        }

        /// <summary>
        /// The four field handlers only recompute the matches. They are virtual, but an override
        /// that does not call base drops the refresh.
        /// </summary>
        protected virtual void OnExpectedSerialNoChanged(object sender, global::Android.Text.TextChangedEventArgs e)
        {
            RefreshMatches();
        }

        protected virtual void OnSerialNoChanged(object sender, global::Android.Text.TextChangedEventArgs e)
        {
            RefreshMatches();
        }

        protected virtual void OnExpectedTagChanged(object sender, global::Android.Text.TextChangedEventArgs e)
        {
            RefreshMatches();
        }

        protected virtual void OnTagChanged(object sender, global::Android.Text.TextChangedEventArgs e)
        {
            RefreshMatches();
        }

        /// <summary>
        /// Keeps the displayed type and material in step with selections made through the data
        /// context.
        /// </summary>
        protected virtual void OnSelectedContainerTypeChanged(ContainerTypeEntity newContainerType)
        {
            SetContainerType(newContainerType.Description);
        }

        protected virtual void OnSelectedMaterialChanged(MaterialEntity newMaterialType)
        {
            SetMaterial(newMaterialType.Description);
        }

        /// <summary>
        /// Subclasses decide what to do with edited notes; this class only subscribes and
        /// unsubscribes the handler.
        /// </summary>
        protected abstract void OnContainerNotesChanged(object sender, global::Android.Text.TextChangedEventArgs e);
    }
}
