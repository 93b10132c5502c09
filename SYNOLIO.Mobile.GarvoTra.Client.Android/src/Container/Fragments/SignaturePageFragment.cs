/*
 * Builds the signature step of a container job wizard. The abstract base inflates the page and
 * wires the capture, back, next and no-signature reason controls. On each resume it redraws the
 * stored signature and the reason list. The two subclasses decide whether those controls read and
 * write the customer or the driver fields of the job. Capturing a signature and choosing a reason
 * are handed to delegates on the editor activity, and the page redraws from the job in OnResume.
 */
using System.Linq;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Container.Fragments
{
    using View = global::Android.Views.View;

    /// <summary>
    /// Signature page of a container job wizard: shows the captured signature, starts a capture
    /// through the editor activity, or takes a reason why no signature was given.
    /// </summary>
    public abstract class SignaturePageFragment : ContainerJobDetailsPageFragment
    {
        /// <summary>
        /// Raw image bytes decoded with BitmapFactory in OnResume; null means no signature and
        /// clears the image.
        /// </summary>
        protected abstract byte[] Signature { get; }
        /// <summary>
        /// Id of the reason chosen when no signature was taken, compared with each
        /// ReasonEntity.GetId to preselect the spinner.
        /// </summary>
        protected abstract int? NoSignatureReasonId { get; }
        protected abstract void CaptureSignature();
        protected abstract void SelectNoSignatureReason(ReasonEntity reason);

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.container_job_signature_page, container, false);

            view.FindViewById<Button>(Resource.Id.containerCaptureSignatureButton).Click += (s, e) => CaptureSignature();
            view.FindViewById<Spinner>(Resource.Id.containerNoSignatureReason).ItemSelected += (s, e) =>
            {
                // ElementAtOrDefault returns null for a position past the end of the list, and so
                // does a missing editor activity, so neither case reaches SelectNoSignatureReason.
                var reason = EditorActivity?.NoSignatureReasons.ElementAtOrDefault(e.Position);
                // The first entry is the "select reason" placeholder, not a reason.
                if (reason == null || reason.ReasonId < 0)
                    return;

                SelectNoSignatureReason(reason);
            };
            view.FindViewById<Button>(Resource.Id.containerSignatureBackButton).Click += (s, e) => OnBack();
            view.FindViewById<Button>(Resource.Id.containerSignatureNextButton).Click += (s, e) => OnNext();

            return view;
        }

        public override void OnResume()
        {
            base.OnResume();

            // Without a job or an editor activity there is no signature or reason list to show.
            if (DataContext.ContainerJob == null || EditorActivity == null)
                return;

            var signature = Signature;
            View.FindViewById<ImageView>(Resource.Id.containerSignatureImage)
                .SetImageBitmap(signature == null ? null : BitmapFactory.DecodeByteArray(signature, 0, signature.Length));

            var reasons = EditorActivity.NoSignatureReasons;
            var spinner = View.FindViewById<Spinner>(Resource.Id.containerNoSignatureReason);
            // The adapter is rebuilt on every resume so the spinner matches the editor activity's
            // current reason list, position for index.
            spinner.Adapter = new ArrayAdapter<string>(Activity, global::Android.Resource.Layout.SimpleSpinnerItem, reasons.Select(r => r.Description).ToArray());
            // FindIndex gives -1 when no reason's id equals NoSignatureReasonId; the spinner then
            // keeps its default position.
            var position = reasons.FindIndex(r => r.GetId() == NoSignatureReasonId);
            if (position >= 0)
                spinner.SetSelection(position);
        }
    }

    public class CustomerSignaturePageFragment : SignaturePageFragment
    {
        public static CustomerSignaturePageFragment NewCustomerSignaturePageInstance(string title)
        {
            var fragment = new CustomerSignaturePageFragment
            {
                Arguments = new Bundle()
            };

            return NewInstance(fragment, title) as CustomerSignaturePageFragment;
        }

        /// <summary>
        /// Uses the customer fields of the job; the driver subclass below mirrors these with the
        /// driver fields.
        /// </summary>
        protected override byte[] Signature => DataContext.ContainerJob.CustomerSignature;

        protected override int? NoSignatureReasonId => DataContext.ContainerJob.CustomerSignatureNotCapturedReasonId;

        /// <summary>
        /// The ?. chain makes the tap do nothing when there is no editor activity or no capture
        /// handler is set.
        /// </summary>
        protected override void CaptureSignature() => EditorActivity?.CaptureCustomerSignature?.Invoke();

        protected override void SelectNoSignatureReason(ReasonEntity reason) => EditorActivity?.NoCustomerSignatureReasonSelected?.Invoke(reason);
    }

    public class DriverSignaturePageFragment : SignaturePageFragment
    {
        public static DriverSignaturePageFragment NewDriverSignaturePageInstance(string title)
        {
            var fragment = new DriverSignaturePageFragment
            {
                Arguments = new Bundle()
            };

            return NewInstance(fragment, title) as DriverSignaturePageFragment;
        }

        protected override byte[] Signature => DataContext.ContainerJob.DriverSignature;

        protected override int? NoSignatureReasonId => DataContext.ContainerJob.DriverSignatureNotCapturedReasonId;

        protected override void CaptureSignature() => EditorActivity?.CaptureDriverSignature?.Invoke();

        protected override void SelectNoSignatureReason(ReasonEntity reason) => EditorActivity?.NoDriverSignatureReasonSelected?.Invoke(reason);
    }
}
