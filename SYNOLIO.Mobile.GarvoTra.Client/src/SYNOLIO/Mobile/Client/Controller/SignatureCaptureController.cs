/*
 * Collects a signature in a modal view. The caller sets the title, signer details, colours and
 * terms before the view first activates, and they are pushed to the view at that point. The view's
 * Save and CloseView events decide the outcome. Save accepts only a signature with more than 50
 * points, storing its bitmap as CloseResult and OK as ModalResult, while CloseView closes without
 * setting either. Both paths broadcast an activity notification before closing.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Broadcast.Notification;
using SYNOLIO.Mobile.Client.View;
using System;
using System.Collections.Generic;
using SYNOLIO.Mobile.GarvoTra.Client.Resources;

namespace SYNOLIO.Mobile.Client.Controller
{
    public class SignatureCaptureController : Controller<ISignatureCaptureView>
    {
        public string Title { get; set; }

        public List<string> SigningForDetails { get; set; }

        public MobileColour SignatureForegroundColour { get; set; }

        public MobileColour SignatureBackgroundColour { get; set; }

        public string TermsAndConditions { get; set; }

        public ModalResult ModalResult { get; private set; }

        public SignatureCaptureController(IBroadcastController broadcastController, IToaster toaster) : base(broadcastController, toaster)
        {

        }
        
        public override void AttachView(ISignatureCaptureView viewType)
        {
            this.View.Save += Save;
            this.View.CloseView += CloseView;
        }

        /// <summary>
        /// Properties set after this first activation never reach the view.
        /// </summary>
        protected override void OnFirstActivated(object sender, EventArgs e)
        {
            base.OnFirstActivated(sender, e);            
            this.View.SetTitle(Title);
            this.View.SetSigningForDetails(SigningForDetails);
            this.View.SetColours(SignatureForegroundColour, SignatureBackgroundColour);
            this.View.SetTermsAndConditions(TermsAndConditions);
        }

        private void Save()
        {
            // A signature of 50 points or fewer keeps the view open with a warning.
            if (this.View.SignaturePoints.Length > 50)
            {
                CloseResult = this.View.GetSignatureBitmap();
                ModalResult = ModalResult.OK;
                var isValidSignature = CloseResult is byte[] samples && samples.Length > 0;
                this.Broadcast(new NotificationMessage($"#DriverActivity: {this.GetType()}.{nameof(this.Save)} method called, IsValidSingautre : {isValidSignature}"));
                this.Close();
            }
            else
            {
                Toaster.ShowToast(strings.PleaseProvideASignature, IToastDuration.Medium, IToastType.Warning);
            }
        }

        private void CloseView()
        {
            // The notification always reports false here because no bitmap is captured.
            this.Broadcast(new NotificationMessage($"#DriverActivity: {this.GetType()}.{nameof(this.CloseView)} method called, IsValidSingautre : false"));
            this.Close();
        }
    }
}
