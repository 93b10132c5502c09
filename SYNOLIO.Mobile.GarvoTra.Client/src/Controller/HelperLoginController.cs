using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client.Broadcast.Controller;
using SYNOLIO.Mobile.GarvoTra.Client.Models;
using SYNOLIO.Mobile.GarvoTra.Client.Services;
using SYNOLIO.Mobile.GarvoTra.Client.View;
using SYNOLIO.Mobile.Client;
using System;

namespace SYNOLIO.Mobile.GarvoTra.Client.Controller
{
    public class HelperLoginController : GarvoTraBaseController<IHelperLoginView>
    {
        private readonly IUserService _loginService;

        public HelperLoginController(IBroadcastController broadcastController, IToaster toaster, IUserService loginService) : base(broadcastController, toaster)
        {
            _loginService = loginService;
        }

        /// <summary>
        /// The scan handler is attached only while the scanner is inactive, and detached under the
        /// same condition in OnDeactivated; any earlier attachment is removed first, so the handler
        /// is never attached twice.
        /// </summary>
        protected override void OnActivated(object sender, EventArgs e)
        {
            base.OnActivated(sender, e);
            if (!View.IsScannerActive)
            {
                View.ScanQrResult -= OnScanQrResult;
                View.ScanQrResult += OnScanQrResult;
            }
        }

        protected override void OnDeactivated(object sender, EventArgs e)
        {
            base.OnDeactivated(sender, e);
            if (!View.IsScannerActive)
            {
                View.ScanQrResult -= OnScanQrResult;
            }
        }

        /// <summary>
        /// Saves the scanned helper login and then moves on to the main login screen.
        /// </summary>
        private void OnScanQrResult(HelperLoginModel result)
        {
            _loginService.SaveHelperLoginInfo(result);
            Broadcast(new ShowControllerMessage<GarvoTraLoginController>(this));
        }
    }
}
