/*
 * Abstract base for screen controllers that ties location tracking and the session-expiry signal
 * to the controller lifecycle, turns hardware lift events into event entities broadcast for
 * posting, and runs the logout flow. Activation creates the location manager and subscribes to
 * Unauthorised, deactivation removes that subscription, and closing destroys the location manager.
 * The isLoggingOut flag is shared by the logout dialog and the unauthorised handler, so neither
 * starts a second dialog while one is in progress.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.GarvoTra.Client.Resources;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Broadcast.Dialog;
using SYNOLIO.Mobile.Client.Broadcast.Entity;
using SYNOLIO.Mobile.Client.Broadcast.IO;
using SYNOLIO.Mobile.Client.Configuration;
using SYNOLIO.Mobile.Client.Controller;
using SYNOLIO.Mobile.Client.Request.Dialog;
using SYNOLIO.Mobile.Client.View;
using SYNOLIO.Mobile.Entity;
using SYNOLIO.Mobile.Hardware.Services.Interface;
using System;


namespace SYNOLIO.Mobile.GarvoTra.Client
{
	public abstract class GarvoTraBaseController<VT>
		: Controller<VT>
		  where VT : IView
	{
		/// <summary>
		/// Set to true when a logout or session-expiry dialog starts. It is reset only when the
		/// user declines the logout choice, so until then later calls to ShowLogoutDialog or
		/// OnUnauthorised return early.
		/// </summary>
		public bool isLoggingOut { get; private set; } = false;

		protected
		GarvoTraBaseController( IBroadcastController broadcastController,  IToaster toaster )
			: base( broadcastController, toaster )
		{ }


		protected
		override void
		OnActivated( object sender, EventArgs e )
		{
			CreateLocationManager();

			
			// Subscribed only while active and removed in OnDeactivated, so an inactive controller
			// does not handle an expired session.
			ApplicationManager.Instance.Unauthorised += OnUnauthorised;


			base.OnActivated( sender, e );
		}

		protected
		override void
		OnDeactivated( object sender, EventArgs e )
		{
			// Location resources are released in two steps: this call on deactivation, and
			// DestroyLocationManager on close.
			OnLocationManagerDeactivated();

			ApplicationManager.Instance.Unauthorised -= OnUnauthorised;

			base.OnDeactivated( sender, e );
		}

		protected
		override void
		OnClosed( object sender, EventArgs e )
		{
			DestroyLocationManager();

			base.OnClosed( sender, e );
		}

		public override void OnHWServicesHardwareTriggeredEventReceived(object sender, SYNOLIO.Mobile.Entity.HardwareTriggeredEventEntity triggeredEvent)
		{
			// Latitude and longitude stay null when there is no current location or it is not
			// valid. Vehicle and driver fields are read from the logged-in session, so a logged-in
			// vehicle is expected here.
			var eventEntity = new EventEntity
			{
				Timestamp = DateTime.UtcNow,
				Latitude = LocationManager.GetCurrentLocation() == null || !LocationManager.GetCurrentLocation().IsLocationValid ? null : LocationManager.GetCurrentLocation().Location.Latitude,
				Longitude = LocationManager.GetCurrentLocation() == null || !LocationManager.GetCurrentLocation().IsLocationValid ? null : LocationManager.GetCurrentLocation().Location.Longitude,
				VehicleCode = ApplicationManager.Instance.LoggedInVehicle.VehicleCode,
				VehicleId = ApplicationManager.Instance.LoggedInVehicle.VehicleId,
				AdditionalInfo = triggeredEvent.AdditionalInfo,
				OwnerId = ApplicationManager.Instance.LoggedInVehicle.VehicleId,
				OwnerType = SYNOLIO.Mobile.Entity.EntityOwnerType.Vehicle,
				DriverId = ApplicationManager.Instance.LoggedInUserId,
				DriverName = ApplicationManager.Instance.LoggedInUsername
			};

			string toastMessage = string.Empty;

			// Only the two consecutive-lift types set a toast message. Any other type is still
			// posted, as Unknown, and its empty message skips the toast.
			switch (triggeredEvent.EventType)
			{
				case HardwareTriggeredEventType.ZeroWeightCONSECUTIVELift:
					eventEntity.EventType = EventEntityTypeEnum.ZeroWeightCountLifts;
					toastMessage = strings.ZeroWeightCountLiftsEventRaised;
					break;
				case HardwareTriggeredEventType.NoRFIDCONSECUTIVETagLift:
					eventEntity.EventType = EventEntityTypeEnum.NoRFIDLifts;
					toastMessage = strings.NoRFIDLiftsEventRaised;
					break;
				default:
					eventEntity.EventType = EventEntityTypeEnum.Unknown;
					break;
			}

			Broadcast(new PostEntityMessage<EventEntity>(eventEntity, null));
			if (!string.IsNullOrEmpty(toastMessage))
			{
				Toaster.ShowToast(toastMessage);
			}

			Broadcast(new SYNOLIO.Mobile.Broadcast.Notification.NotificationMessage("OnHWServicesHardwareTriggeredEventReceived was triggered"));
		}

		protected
		void
		OnLogout( )
		{
			ShowLogoutDialog( strings.Logout, strings.AreYouSure );
		}

		/// <summary>
		/// With isChoice true, a Yes/No dialog is shown and only Yes logs out. With false, a
		/// single-button message is shown whose callback always logs out. OnLogout uses the choice
		/// form.
		/// </summary>
		void
		ShowLogoutDialog( String title, String message, bool isChoice = true )
		{
			if ( isLoggingOut )
			{
				return;
			}

			isLoggingOut = true;

			if ( isChoice )
			{
				Broadcast(
					new ShowChoiceDialogMessage(
						this,
						title,
						message,
						false,
						(DialogChoice choice) =>
						{
							if (
								choice == DialogChoice.Yes
							)
							{
								PerformLogout();
							}
							else
							{
								// Reset so that a later OnLogout can show the dialog again.
								isLoggingOut = false;
							}
						},
						false
					)
				);
			}
			else
			{
				Broadcast(
					new ShowMessageDialogMessage(
						this,
						title,
						message,
						true,
						() =>
						{
							PerformLogout();
						},
						false
					)
				);
			}
		}

		public
		virtual
		void
		PerformLogout( )
		{
			// Passes this controller to the application manager's logout. Subclasses may override
			// this to add their own steps.
			ApplicationManager.Instance.Logout( this );
		}

		protected
		virtual
		void
		OnUnauthorised( )
		{
			// Saved auto-logon data is deleted and sync is stopped before the isLoggingOut check,
			// so both run on every unauthorised signal, even while a logout is already in
			// progress.
			var config = ApplicationManager.Instance.GetConfiguration();
			if ( config.IsAutoLogonEnabled )
			{
				Broadcast(
					new DeleteDataMessage( strings.LastKnownUser )
				);
			}

			ApplicationManager.Instance.StopSync();

			if ( isLoggingOut )
			{
				return;
			}

			isLoggingOut = true;

			// The parent is closed unless it is the login controller. The user then acknowledges a
			// message whose callback closes this controller. isLoggingOut is never reset on this
			// path.
			if (
				Parent != null &&
				!( Parent is LoginController<ILoginView> )
			)
			{
				Parent.Close();
			}

			Broadcast(
				new ShowMessageDialogMessage(
					this,
					strings.SessionExpired,
					strings.SessionExpired_Logout,
					true,
					() =>
					{
						Close();
					},
					false
				)
			);
		}

		protected
		virtual
		void
		OnUnauthorised( object sender, EventArgs e )
		{
			OnUnauthorised( );
		}

		protected
		void
		OnHWServicesConsecutiveNoMatchedLiftCountEvent(
			object sender,
			EventArgs e
		)
		{
			// Fills the same location and session fields as the hardware handler, with the type
			// fixed to no matched lifts, and always shows a toast afterwards.
			var eventEntity = new EventEntity
			{
				Timestamp = DateTime.UtcNow,
				Latitude = LocationManager.GetCurrentLocation() == null || !LocationManager.GetCurrentLocation().IsLocationValid ? null : LocationManager.GetCurrentLocation().Location.Latitude,
				Longitude = LocationManager.GetCurrentLocation() == null || !LocationManager.GetCurrentLocation().IsLocationValid ? null : LocationManager.GetCurrentLocation().Location.Longitude,
				VehicleCode = ApplicationManager.Instance.LoggedInVehicle.VehicleCode,
				VehicleId = ApplicationManager.Instance.LoggedInVehicle.VehicleId,
				EventType = EventEntityTypeEnum.NoMachedLifts,
				DriverId = ApplicationManager.Instance.LoggedInUserId,
				DriverName = ApplicationManager.Instance.LoggedInUsername,
				OwnerId = ApplicationManager.Instance.LoggedInVehicle.VehicleId,
				OwnerType = SYNOLIO.Mobile.Entity.EntityOwnerType.Vehicle,
			};

			Broadcast(new PostEntityMessage<EventEntity>(eventEntity, null));

			Toaster.ShowToast(strings.NoMatchedLiftEventRaised);
		}

		protected
		void PauseSync( )
		{
			ApplicationManager.Instance.PauseSync( );
		}

		protected
		void ResumeSync( )
		{
			ApplicationManager.Instance.ResumeSync( );
		}
	}
}
