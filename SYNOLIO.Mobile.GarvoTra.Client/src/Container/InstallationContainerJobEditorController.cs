/*
 * Edits an installation container job, adding charges, payment entry, customer signature capture
 * and Bluetooth docket printing to the parts-editing base controller. AttachView subscribes to the
 * view's charge, payment and print events. First activation loads the job's charges and requests
 * all supplier sites. Each later activation pushes charges, payment details and the printing flag
 * to the view. On completion, if printing is enabled and no docket has been printed, the user is
 * asked to print, and the base completion waits on the isPrinting flag that the print thread
 * clears.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.GarvoTra.Client.Container.View;
using SYNOLIO.Mobile.GarvoTra.Client.Resources;
using SYNOLIO.Mobile.GarvoTra.Client.Util;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Broadcast.Bluetooth;
using SYNOLIO.Mobile.Client.Broadcast.Controller;
using SYNOLIO.Mobile.Client.Broadcast.Entity;
using SYNOLIO.Mobile.Client.Broadcast.Dialog;
using SYNOLIO.Mobile.Client.Controller;
using SYNOLIO.Mobile.Client.Request.Dialog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace SYNOLIO.Mobile.GarvoTra.Client.Container
{
    public class InstallationContainerJobEditorController : PartsEditableContainerJobEditorController<IInstallationContainerJobEditorView>
    {
        /// <summary>
        /// Volatile because it is set and cleared on the print thread and polled from the
        /// completion thread in OnComplete.
        /// </summary>
        private volatile bool isPrinting;
        protected List<JobChargeEntity> Charges { get; private set; }
        protected List<SupplierSiteEntity> Sites { get; private set; }

        private PaymentDetails paymentDetails { get; set; }
        private bool isPrintingEnabled { get; set; }

        public InstallationContainerJobEditorController(IBroadcastController broadcastController, ITagReadHelper tagReadHelper, IToaster toaster) : base(broadcastController, tagReadHelper, toaster)
{
			Charges = new List<JobChargeEntity>();
			Sites = new List<SupplierSiteEntity>();
		}

		public override void AttachView(IInstallationContainerJobEditorView viewType)
        {
            base.AttachView(viewType);

            ((IChargesEditorView)View).CalculateCharges += OnCalculateCharges;
            ((IChargesEditorView)View).UpdatePaymentDetails += OnUpdatePaymentDetails;
            View.Print += OnPrintJobDetails;
        }

        protected override void SetViewTag(string tag)
        {
            View.SetInstallationTag(tag);
        }

        protected override void SetViewSerialNumber(string serialNumber)
        {
            View.SetDeliveredSerialNumber(serialNumber);
        }

        protected override void OnFirstActivated(object sender, EventArgs e)
        {
            base.OnFirstActivated(sender, e);
            if (ContainerJob != null)
            {
                // When ContainerJob is null, Charges keeps the empty list created in the
                // constructor.
                Charges = ContainerJob.JobCharges;
            }
            // Sites stays the empty constructor list until the broadcast callback supplies the
            // result, so a print before then finds no matching site.
            Broadcast(new GetAllEntitiesMessage<SupplierSiteEntity>(sites => Sites = sites.ToList()));
        }

        protected override void OnActivated(object sender, EventArgs e)
        {
            base.OnActivated(sender, e);

            ((IChargesEditorView)View).SetCharges(Charges);
            // Payment details reach the view only when the job allows payment input; see
            // SetPaymentDetails.
            SetPaymentDetails();
            SetPrintingDetails();

            ((IChargesEditorView)View).SetIsAllowedPaymentInput(ContainerJob.AllowPaymentInput);
        }

        protected override void OnCaptureCustomerSignature()
        {
            string termsAndConditions;
            // Without terms and conditions an error dialog is shown and no signature is captured.
            if (!GetCustomerTermsAndConditions(out termsAndConditions))
            {
                Broadcast(new ShowMessageDialogMessage(this, strings.Error, strings.TermsAndConditionsNotAvailable));
                return;
            }

            Dictionary<string, object> setup = new Dictionary<string, object>()
            {
                    { "SigningForDetails", SignatureDetailsHelper.GetContainerJobSigningForDetails(ContainerJob, JobParts) },
                    { "TermsAndConditions", termsAndConditions }
            };

            Broadcast(new ShowControllerMessage<SignatureCaptureController>(this, setup, false, null,
            (s, e) =>
            {
                // The type test also rejects null, so a cancelled or non-byte result leaves the
                // existing signature and reason untouched.
                if (e.ControllerResult != null && e.ControllerResult is byte[])
                {
                    byte[] signature = (byte[])e.ControllerResult;

                    // The not-captured reason is cleared so the job does not hold both a signature
                    // and a reason for its absence.
                    ContainerJob.CustomerSignatureNotCapturedReasonId = null;
                    ContainerJob.CustomerSignature = signature;

                    View.SetJob(Job);
                }
            }));
        }

	protected override void OnComplete()
	{
		// The prompt appears only when printing is enabled and the docket is not yet printed;
		// every other case completes at once.
		if (isPrintingEnabled && !ContainerJob.IsDocketPrinted)
		{
			Broadcast(new ShowChoiceDialogMessage(this, strings.PrintJobDocket_Header, strings.PrintJobDocket_Text, false, (DialogChoice choice) =>
			{
				if (choice == DialogChoice.Yes)
				{
					// The wait runs on its own thread, so the dialog callback returns at once
					// while this thread polls every 500 ms.
					Thread printThread = new Thread(() =>
					{
						OnPrintJobDetails();

						while (isPrinting)
						{
							System.Threading.Thread.Sleep(500);
						}

						// If printing failed or stopped early, the docket flag stays false and
						// base completion is skipped, so the job remains open.
						if (ContainerJob.IsDocketPrinted)
						{
							// successfully printed
							base.OnComplete();
						}
					});
					printThread.Priority = ThreadPriority.Normal;
					printThread.Start();
				}
				else
				{
					// no print stay on linked page as per request
					base.OnComplete();
				}
			}, true));
		}
		else
		{
			base.OnComplete();
		}
	}

        private void OnCalculateCharges()
        {
            // The new total is pushed back to the view through SetPaymentDetails, which does
            // nothing when payment input is not allowed.
            ContainerJob.TotalChargeAmount = ContainerJobHelper.CalculateTotalCharge(this, ContainerJob);
            SetPaymentDetails();
        }

        private void OnUpdatePaymentDetails(PaymentDetails paymentDetails)
        {
            // TotalCharge is not copied back, so the job's total stays the value from
            // OnCalculateCharges.
            ContainerJob.TotalReceivedAmount = paymentDetails.TotalReceived;
            ContainerJob.CashAmount = paymentDetails.CashAmount;
            ContainerJob.ChequeOneNumber = paymentDetails.ChequeOneNumber;
            ContainerJob.ChequeOneAmount = paymentDetails.ChequeOneAmount;
            ContainerJob.ChequeTwoNumber = paymentDetails.ChequeTwoNumber;
            ContainerJob.ChequeTwoAmount = paymentDetails.ChequeTwoAmount;
        }

        private void SetPaymentDetails()
        {
            if (ContainerJob.AllowPaymentInput)
            {
                paymentDetails = new PaymentDetails()
                {

                    TotalCharge = ContainerJob.TotalChargeAmount,
                    TotalReceived = ContainerJob.TotalReceivedAmount,
                    CashAmount = ContainerJob.CashAmount,
                    ChequeOneNumber = ContainerJob.ChequeOneNumber,
                    ChequeOneAmount = ContainerJob.ChequeOneAmount,
                    ChequeTwoNumber = ContainerJob.ChequeTwoNumber,
                    ChequeTwoAmount = ContainerJob.ChequeTwoAmount
                };

                ((IChargesEditorView)View).SetPaymentDetails(paymentDetails);
            }
        }

        private void SetPrintingDetails()
        {
            // The conditional has lower precedence than &&, so the result is true only when the
            // job is an Install, the device type is Zebra, the address is non-empty and
            // IsJobDocketPrintingEnabled is true.
            isPrintingEnabled = ContainerJob.ActionTypeEnum.Equals(ActionType.Install) &&
                (GarvoTraConfigurationCollection.Instance.BluetoothPrinterDeviceType.Equals(GarvoTraConfigurationCollection.BluetoothPrinterDeviceTypes.Zebra) &&
                !String.IsNullOrEmpty(GarvoTraConfigurationCollection.Instance.BluetoothPrinterDeviceAddress) ? IsJobDocketPrintingEnabled : false);

            // if it is a install and BluetoothPrinterDeviceType set to zebra and BluetoothPrinterDeviceAddress is not empty
            View.SetPrintingEnabled(isPrintingEnabled);
        }

        private bool BluetoothEnabled()
        {
            bool bluetoothEnabled = false;

            // The local is updated only if the callback runs before Broadcast returns; otherwise
            // the method returns false.
            Broadcast(new BluetoothEnabledMessage(this, enabled =>
            {
                bluetoothEnabled = enabled;
            }));

            return bluetoothEnabled;
        }

        private void OnPrintJobDetails()
        {
            string deviceAddress = GarvoTraConfigurationCollection.Instance.BluetoothPrinterDeviceAddress;

            bool bluetoothEnabled = BluetoothEnabled();

            // On either early return isPrinting is never set, so the wait loop in OnComplete ends
            // immediately and completion depends on IsDocketPrinted.
            if (!bluetoothEnabled)
            {
                Broadcast(new ShowMessageDialogMessage(this, strings.Error, strings.BluetoothNotEnabled));
                return;
            }

            if (string.IsNullOrWhiteSpace(deviceAddress))
            {
                Broadcast(new ShowMessageDialogMessage(this, strings.Error, strings.PrinterNoBluetooth));
                return;
            }

            // The flag is set before the thread starts so a poller cannot see false before the
            // work begins.
            isPrinting = true;
            Thread printThread = new Thread(() =>
            {
                try
                {
                    // Value throws when SupplierSiteId has no value, and FirstOrDefault yields
                    // null when no site matches.
                    SupplierSiteEntity site = Sites.FirstOrDefault(s => s.GetId() == ContainerJob.SupplierSiteId.Value);
                }
                finally
                {
                    // The finally clears the flag even when the lookup throws, so the polling loop
                    // in OnComplete always ends.
                    isPrinting = false;
                }
            });
            printThread.Priority = ThreadPriority.Normal; // need to be thread safe as not to interfere with the rest of the application
            printThread.Start();
        }
    }
}
