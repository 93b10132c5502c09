using System;
using System.Collections.Generic;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.GarvoTra.Client.Controller;
using SYNOLIO.Mobile.GarvoTra.Client.Services;
using SYNOLIO.Mobile.GarvoTra.Client.View;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Broadcast.Dialog;
using SYNOLIO.Mobile.Client.IO;
using SYNOLIO.Mobile.Client.Request.Dialog;

namespace SYNOLIO.Mobile.GarvoTra.Client
{
    /// <summary>
    /// Controller for load inspection for a route job.
    /// </summary>
    /// <seealso cref="SYNOLIO.Mobile.GarvoTra.Client.Controller.GarvoTraBaseController{SYNOLIO.Mobile.GarvoTra.Client.View.IRouteJobLoadInspectionView}" />
    public class RouteJobLoadInspectionController : GarvoTraBaseController<IRouteJobLoadInspectionView>
	{

        #region Constructor

        /// <summary>
        /// The settings service supplies the inspection materials shown on the view.
        /// </summary>
        public RouteJobLoadInspectionController(IBroadcastController broadcastController, IToaster toaster, ISettingsService settingsService) : base(broadcastController, toaster)
        {
            this.settingsService = settingsService;
        }
		#endregion Constructor

		#region ViewModel Properties

		/// <summary>
		/// Gets or sets the route item.
		/// </summary>
		/// <value>
		/// The route item.
		/// </value>
		public IRouteItemEntity RouteItem { get; set; }

        /// <summary>
        /// Kept so OnActivated can reach the view attached in AttachView.
        /// </summary>
        private IRouteJobLoadInspectionView viewType { get; set; }

        /// <summary>
        /// Gets or sets the photos.
        /// </summary>
        /// <value>
        /// The photos.
        /// </value>
		public List<ImageFile> Photos { get; set; }

		/// <summary>
		/// The settings service.
		/// </summary>
		private readonly ISettingsService settingsService;

		#endregion ViewModel Properties

		#region Event Handlers
		/// <summary>
		/// Attach to events on the view which directly affect the controller.
		/// </summary>
		/// <param name="viewType">The view whose events we are attaching to.</param>
		public override void AttachView(IRouteJobLoadInspectionView viewType)
        {
            viewType.Cancel += OnCancel;

			// Materials are read from the mobile settings once, when the view is attached, and are
			// not reloaded on each activation.
			viewType.InspectionMaterials = settingsService.MobileSettings.InspectionMaterials;

			// Must be set before activation, since OnActivated uses this reference.
			this.viewType = viewType;
		}

        /// <summary>
        /// What to do when the screen becomes active.
        /// </summary>
        /// <param name="sender">Who is sending the activate event.</param>
        /// <param name="e">Event related argument.</param>
        protected override void OnActivated(object sender, EventArgs e)
        {
            base.OnActivated(sender, e);

            // Photos are pushed with the Load request type every time the screen becomes active.
            viewType.SetPhotos(Photos, SetPhotoRequestType.Load);

            viewType.RouteItem = RouteItem;
        }

		/// <summary>
		/// What to do when we want to cancel the request.
		/// </summary>
		/// <param name="isBackPressed">if set to <c>true</c>, back has been pressed on the navigation bar.</param>
		private void OnCancel(bool isBackPressed)
        {
            // Back and cancel both just close the screen, saving nothing.
            Close();
        }
		#endregion Event Handlers
	}
}
