/*
 * Drives the vehicle safety check screen for the start or end of a shift. On first activation it
 * builds a new VehicleCheckEntity from the cached safety check definitions, users, vehicle and any
 * previous check, saves it, and pushes it to the view. View events then edit that one entity in
 * place: pass/fail toggles, odometer, signature, photos and crew. Each activation re-reads
 * configuration and may load a container pick list from the route's jobs. Submitting validates
 * mandatory checks and the signature, saves through VehicleCheckHelper, posts the events, updates
 * the cached odometer and then opens a schedule screen or closes; cancelling deletes the check and
 * its photos.
 */
namespace SYNOLIO.Mobile.GarvoTra.Client.VehicleCheck
{
    using SYNOLIO.Broadcast;
    using SYNOLIO.Mobile.Broadcast.Notification;
    using SYNOLIO.Mobile.Client.Broadcast.Entity;
    using SYNOLIO.Mobile.Client.Broadcast.Image;
    using SYNOLIO.Mobile.Client.Broadcast.IO;
    using SYNOLIO.Mobile.Client.Broadcast.Controller;
    using SYNOLIO.Mobile.Client.Request.Image;
    using VehicleCheck.View;
    using SYNOLIO.Mobile.GarvoTra.Entity;
    using SYNOLIO.Mobile.GarvoTra.Client.Resources;
    using SYNOLIO.Mobile.GarvoTra.Client.Services;
    using SYNOLIO.Mobile.GarvoTra.Client.View;
    using SYNOLIO.Mobile.Client;
    using SYNOLIO.Mobile.Client.Broadcast;
    using SYNOLIO.Mobile.Client.Controller;
using SYNOLIO.Mobile.Client.IO;
    using SYNOLIO.Mobile.GarvoTra.Client.Settings;
using SYNOLIO.Mobile.GarvoTra.Client.ContainerPickList;
using SYNOLIO.Mobile.Entity;
using System;
    using System.Collections.Generic;
    using System.IO;
using System.Linq;

    /// <summary>
    /// Route, Schedule, VehicleCheckType, PreviousCheck and IsBackEnabled are read on first
    /// activation, so they need their values before then. NewVehicleCheck is the single entity that
    /// every handler reads and mutates. Most data access is a broadcast message with a callback,
    /// and several later steps depend on values those callbacks assign.
    /// </summary>
    public class VehicleCheckController : GarvoTraBaseController<IVehicleCheckView>
    {
        #region Fields

        /// <summary>
        /// Used only inside the post-save callback of OnSubmitCheck, for fire-and-forget posts and
        /// the awaited vehicle lookup. Every other call goes through the base Broadcast.
        /// </summary>
        private readonly SYNOLIO.Mobile.Client.Broadcast.IAsyncBroadcaster asyncBroadcaster;
        /// <summary>
        /// Holds the last photo-visibility choice from the view, so OnActivated can apply it again.
        /// </summary>
        private bool displayPhotos;
        /// <summary>
        /// Created once on first activation, so its timestamp marks when the screen opened. It is
        /// posted only from the post-save callback of a submit.
        /// </summary>
        private EventEntity startEvent;
        /// <summary>
        /// Rebuilt on each submit attempt that passes the safety-check validation, before the
        /// signature is checked.
        /// </summary>
        private EventEntity completeEvent;
        /// <summary>
        /// Built only in the post-save callback, when the driver gave a start time and a route
        /// exists.
        /// </summary>
        private EventEntity startShiftEvent;
        /// <summary>
        /// Built only in the post-save callback, when the driver gave an end time and a route
        /// exists.
        /// </summary>
        private EventEntity endShiftEvent;
        /// <summary>
        /// Taken from GarvoTraConfigurationCollection and possibly overridden by a system
        /// configuration entity. It decides whether the fail button does anything and how the pass
        /// button toggles.
        /// </summary>
        private bool enablePassFailOptionsOnVehicleSafetyChecks;
        private readonly ISettingsService settingsService;
        private readonly ISystemConfigurationProvider systemConfigurationProvider;
        #endregion Fields

        #region Constructors
        /// <summary>
        /// Starts with an empty no-signature reason list and stores the services.
        /// SetAllowDriverTimeEdit is called again in OnActivated, when a view is attached.
        /// </summary>
        public VehicleCheckController(SYNOLIO.Broadcast.IBroadcastController broadcastController, SYNOLIO.Mobile.Client.Broadcast.IAsyncBroadcaster asyncBroadcaster, ISettingsService settingsService, ISystemConfigurationProvider systemConfigurationProvider, IToaster toaster) : base(broadcastController, toaster)
        {
            NoSignatureReasons = new List<ReasonEntity>();
            this.settingsService = settingsService;
            this.systemConfigurationProvider = systemConfigurationProvider;
            this.asyncBroadcaster = asyncBroadcaster;
            SetAllowDriverTimeEdit();
        }

        #endregion Constructors

        #region Properties

        public bool IsBackEnabled { get; set; }
        public List<SysUserEntity> CrewAvailable { get; set; }
        public SysUserEntity LoggedInUser { get; set; }
        public VehicleCheckEntity NewVehicleCheck { get; set; }
        public VehicleCheckEntity PreviousCheck { get; set; }
        public CollectionRouteEntity Route { get; set; }
        public ScheduleEntity Schedule { get; set; }
        public VehicleCheckEntity.VehicleCheckType VehicleCheckType { get; set; }
        public List<VehicleCheckVehicleSafetyCheckEntity> VehicleCheckVehicleSafetyChecks { get; set; }
        private List<ReasonEntity> NoSignatureReasons { get; set; }

        #endregion Properties

        #region Overrides

        /// <summary>
        /// Subscribes each view event to its handler, then pushes whichever of the check, route and
        /// user already exist. The null checks let a view be attached before
        /// GenerateVehicleCheckData has created the check.
        /// </summary>
        public override void AttachView(IVehicleCheckView viewType)
        {
            // Register for view events.
            viewType.SubmitCheck += OnSubmitCheck;
            viewType.CancelCheck += OnCancelCheck;
            viewType.CaptureSignature += OnCaptureSignature;
            viewType.TakePhoto += OnTakePhoto;
            viewType.DeletePhoto += OnDeletePhoto;
            viewType.DisplayPhotos += OnDisplayPhotos;
            viewType.ClickSafetyCheckPassButton += OnClickSafetyCheckPassButton;
            viewType.ClickSafetyCheckFailButton += OnClickSafetyCheckFailButton;
            viewType.OdometerValueChanged += OnOdometerValueChanged;
            viewType.ValidateSafetyCheck += IsValidateSafetyCheck;
            viewType.ValidateSafetyCheckAndSignature += IsValidateSafetyCheckAndSignature;
            viewType.ValidateSignature += IsValidateSignature;

            // Set the properties of the view we are injecting into.
            if (NewVehicleCheck != null)
            {
                View.SetVehicleCheck(NewVehicleCheck);
            }

            if (Route != null)
            {
                View.SetRoute(Route);
            }

            if (LoggedInUser != null)
            {
                View.SetLoggedInUser(LoggedInUser);
            }
        }

        /// <summary>
        /// Checks the safety items first. Because &amp;&amp; short-circuits, a missing mandatory
        /// check shows only its own toast and the signature is not checked.
        /// </summary>
        private bool IsValidateSafetyCheckAndSignature()
        {
            return IsValidateSafetyCheck() && IsValidateSignature();
        }

        /// <summary>
        /// Returns false at the first mandatory item that is neither completed, passed nor failed,
        /// and shows a toast naming it. A failed check still counts as answered. Example: with A
        /// (mandatory, failed) and B (mandatory, nothing set), the loop accepts A and stops at B.
        /// An empty Checks list returns true.
        /// </summary>
        private bool IsValidateSafetyCheck()
        {
            foreach (var item in NewVehicleCheck.Checks)
            {
                if (item.IsMandatory && !item.IsCompleted && !item.CheckPassed && !item.CheckFailed)
                {
                    Toaster.ShowToast(string.Format(strings.VehicleCheckView_SafetyChecks_MandatoryCheck, item.Description), IToastDuration.Long, IToastType.Warning);
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Relies on NewVehicleCheck.Signed(). When that reports no signature, a warning toast is
        /// shown and the result is false.
        /// </summary>
        private bool IsValidateSignature()
        {
            if(!NewVehicleCheck.Signed())
            {
                Toaster.ShowToast(strings.PleaseProvideASignature, IToastDuration.Long, IToastType.Warning);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Builds and saves the new check, pushes it and the related data to the view, and records
        /// the start event. The show-crew flag is read by waiting synchronously on the
        /// configuration task's Result.
        /// </summary>
        protected override void OnFirstActivated(object sender, EventArgs e)
        {
            base.OnFirstActivated(sender, e);

            View.SetBackEnabled(IsBackEnabled);

            GenerateVehicleCheckData();

            View.SetLoggedInUser(LoggedInUser);
            View.SetVehicleCheck(NewVehicleCheck);
            View.SetRoute(Route);
            View.SetCrewAvailable(CrewAvailable);
            View.SetShowCrewMembersOnVehicleCheck(systemConfigurationProvider.GetConfigurationAsync().Result.ShowCrewMembersOnVehicleCheck);

            // Latitude and longitude are filled only when the current location reports
            // IsLocationValid; otherwise both stay null. The new check is both owner and parent,
            // by id and GUID.
            this.startEvent = new EventEntity()
            {
                Timestamp = DateTime.UtcNow,
                OwnerId = NewVehicleCheck.VehicleCheckId,
                OwnerGUID = NewVehicleCheck.GUID,
                OwnerType = EntityOwnerType.VehicleCheck,
                ParentGUID = NewVehicleCheck.GUID,
                ParentId = NewVehicleCheck.VehicleCheckId,
                EventType = EventEntityTypeEnum.Start,
                Latitude = LocationManager.GetCurrentLocation()?.IsLocationValid == true ? LocationManager.GetCurrentLocation().Location.Latitude : (double?)null,
                Longitude = LocationManager.GetCurrentLocation()?.IsLocationValid == true ? LocationManager.GetCurrentLocation().Location.Longitude : (double?)null,
                VehicleCode = ApplicationManager.Instance.LoggedInVehicle.VehicleCode,
                VehicleId = ApplicationManager.Instance.LoggedInVehicle.VehicleId,
                DriverId = ApplicationManager.Instance.LoggedInUserId,
                DriverName = ApplicationManager.Instance.LoggedInUsername
            };
        }

        /// <summary>
        /// Runs on every activation. Configuration flags, the driver time-edit setting, photos and
        /// the pick list state are therefore reloaded each time.
        /// </summary>
        protected override void OnActivated(object sender, EventArgs e)
        {
            base.OnActivated(sender, e);

            SetEnablePassFailOptionsOnVehicleSafetyChecks();
            SetAllowDriverTimeEdit();

            View.SetLoggedInUser(LoggedInUser);
            View.SetVehicleCheck(NewVehicleCheck);
            View.SetRoute(Route);
            View.SetCrewAvailable(CrewAvailable);
            RefreshPhotos(SetPhotoRequestType.Load);
            View.SetDisplayPhotos(this.displayPhotos);
            View.SetIsShiftCaptureEnabled(Route?.IsShiftCaptureEnabled ?? false);
            // The start dialog is enabled if the route enables it or the driver may edit times.
            // With no route, only the setting decides.
            View.SetRouteStartDialogEnabled((Route?.RouteStartDialogEnabled ?? false) || settingsService.MobileSettings.AllowDriverTimeEdit);
            SetDigitalContainerPickListState();
        }

        /// <summary>
        /// Copies the view's edited entity back before base deactivation, so NewVehicleCheck holds
        /// the view's current state.
        /// </summary>
        protected override void OnDeactivated(object sender, EventArgs e)
        {
            NewVehicleCheck = View.GetVehicleCheck();
            base.OnDeactivated(sender, e);
        }

        /// <summary>
        /// Saves each material found inline on the route jobs whose MaterialId is not already
        /// cached. A null cache list, or null entries in it, count as nothing cached. Each saved id
        /// joins the set, so a material repeated across jobs is saved once. Example: cached ids {1,
        /// 2} and inline materials 2, 3, 3 give one save, for material 3.
        /// </summary>
        private void PersistInlineMaterialsIfMissing(IList<RouteJobEntity> routeJobs, IList<MaterialEntity> cachedMaterials)
        {
            if (routeJobs == null || routeJobs.Count == 0)
            {
                return;
            }

            var cachedMaterialIds = new HashSet<int>(cachedMaterials?.Where(m => m != null).Select(m => m.MaterialId) ?? Enumerable.Empty<int>());

            var inlineMaterials = ContainerPickListHelper.GetMaterials(routeJobs);

            foreach (var material in inlineMaterials)
            {
                if (!cachedMaterialIds.Contains(material.MaterialId))
                {
                    Broadcast(new SaveEntityMessage<MaterialEntity>(material, null));
                    cachedMaterialIds.Add(material.MaterialId);
                }
            }
        }

        /// <summary>
        /// Builds NewVehicleCheck step by step from broadcast lookups: safety check definitions,
        /// owner, driver, crew, previous check and odometer, then saves it. Any exception,
        /// including the missing-owner throw, stops the remaining steps and skips the final save.
        /// It is reported as a notification.
        /// </summary>
        private void GenerateVehicleCheckData()
        {
            try
            {
                Broadcast(new GetAllEntitiesMessage<VehicleSafetyCheckEntity>(vehicleSafetyChecks =>
                {
                    // Rebuilt on each generation. The pass and fail click handlers look items up
                    // in this list by VehicleSafetyCheckId.
                    VehicleCheckVehicleSafetyChecks = new List<VehicleCheckVehicleSafetyCheckEntity>();

                    int vehicleTypeId = ApplicationManager.Instance.LoggedInVehicle.VehicleTypeId;

                    foreach (var vehicleSafetyCheck in vehicleSafetyChecks)
                    {
                        try
                        {
                            // A definition is used only if it matches the logged-in vehicle's type
                            // and is flagged for the current check type: IsStartCheck for
                            // StartOfShift, IsEndCheck for EndOfShift. A definition flagged for
                            // both appears in either kind of check.
                            if (vehicleSafetyCheck.VehicleTypeId == vehicleTypeId &&
                                ((vehicleSafetyCheck.IsStartCheck && VehicleCheckType == VehicleCheckEntity.VehicleCheckType.StartOfShift) ||
                                (vehicleSafetyCheck.IsEndCheck && VehicleCheckType == VehicleCheckEntity.VehicleCheckType.EndOfShift)))
                            {
                                VehicleCheckVehicleSafetyChecks.Add(new VehicleCheckVehicleSafetyCheckEntity()
                                {
                                    VehicleSafetyCheckId = vehicleSafetyCheck.VehicleSafetyCheckId,
                                    Description = vehicleSafetyCheck.Description,
                                    IsCompleted = false,
                                    IsMandatory = vehicleSafetyCheck.IsMandatory
                                });
                            }
                        }
                        catch (Exception ex)
                        {
                            // A failure on one definition is reported, and the loop continues with
                            // the rest.
                            Broadcast(new NotificationMessage(string.Format("Failed to add check {0} to list", vehicleSafetyCheck.VehicleSafetyCheckId), ex));
                        }
                    }
                }));

                NewVehicleCheck = new VehicleCheckEntity
                {
                    CheckType = VehicleCheckType,
                    Checks = VehicleCheckVehicleSafetyChecks.OrderByDescending(v => v.IsMandatory).ThenBy(v => v.Description).ToList(),
                    VehicleId = ApplicationManager.Instance.LoggedInVehicle.VehicleId,
                    VehicleCode = ApplicationManager.Instance.LoggedInVehicle.VehicleCode,
                    Crew = new List<VehicleCheckCrewMemberEntity>()
                };

                // A route with a positive id takes precedence over a schedule. The owner id and
                // kind set here decide the previous-check comparison below.
                if (Route != null && Route.RouteId > 0)
                {
                    NewVehicleCheck.OwnerId = Route.RouteId;
                    NewVehicleCheck.CheckOwner = VehicleCheckEntity.VehicleCheckOwner.Route;
                    NewVehicleCheck.ExpectedCrewMemberIds = Route.ExpectedCrewMemberIds;
                }
                else if (Schedule != null && Schedule.ScheduleId > 0)
                {
                    NewVehicleCheck.OwnerId = Schedule.ScheduleId;
                    NewVehicleCheck.CheckOwner = VehicleCheckEntity.VehicleCheckOwner.Schedule;
                    NewVehicleCheck.ExpectedCrewMemberIds = Schedule.ExpectedCrewMemberIds;
                }
                else
                {
                    // Caught by the outer catch, so no check is saved, although NewVehicleCheck
                    // has already been assigned.
                    throw new Exception("Cannot create vehicle check without a valid route or schedule");
                }

                Broadcast(new GetAllEntitiesMessage<SysUserEntity>(sysUsers =>
                {
                    // Matches the user name without regard to case, by lowercasing both sides;
                    // users with a null name are skipped. No match leaves LoggedInUser null and
                    // sends a trackable notification.
                    var username = ApplicationManager.Instance.LoggedInUsername.ToLower();

                    LoggedInUser = sysUsers.FirstOrDefault(x => x.SysUserName != null && x.SysUserName.ToLower() == username);

                    if (LoggedInUser == null)
                    {
                        Broadcast(new NotificationMessage(string.Format(Resources.strings.FailedToFindDriverUserEntityForLoggedInUser, username), isTrackable: true));
                    }
                }));

                // Uses LoggedInUser as assigned by the callback above. When it is still null, the
                // driver name and id stay unset.
                if (LoggedInUser != null)
                {
                    NewVehicleCheck.DriverName = LoggedInUser.SysUserName;
                    NewVehicleCheck.DriverSysUserId = LoggedInUser.SysUserId;
                }

                // User entities are requested again to build the crew choices.
                Broadcast(new GetAllEntitiesMessage<SysUserEntity>(drivers =>
                {
                    if (LoggedInUser != null)
                    {
                        // The logged-in driver is excluded from the crew choices by id.
                        drivers = drivers.Where(d => d.GetId() != LoggedInUser.GetId()).ToList();
                    }

                    // Keeps users with at least one non-blank name, sorted by surname and then
                    // forename. A user with both names blank is left out here and reported below.
                    CrewAvailable = drivers.Where(d => !string.IsNullOrWhiteSpace(d.Surname) || !string.IsNullOrWhiteSpace(d.Forename)).OrderBy(d => d.Surname).ThenBy(d => d.Forename).ToList();

                    // Log crew members with null or empty names as a tracked exception
                    var emptyNameCrewMembers = drivers.Where(d => string.IsNullOrWhiteSpace(d.Surname) && string.IsNullOrWhiteSpace(d.Forename)).ToList();

                    if (emptyNameCrewMembers != null)
                    {
                        // Sends one trackable notification per nameless user, identified only by
                        // SysUserId.
                        foreach (var item in emptyNameCrewMembers)
                        {
                            Broadcast(new NotificationMessage($"A driver with null or empty values for surname and forename has been found in the device. SysUserId: {item.SysUserId}", isTrackable: true));
                        }
                    }
                }));

                // The ticket number is always carried over from a previous check. Crew count,
                // additional crew and crew list are copied only for an end-of-shift check that
                // follows a start-of-shift check with the same owner id and owner kind. Every
                // other case preselects crew from the expected member ids.
                if (PreviousCheck != null)
                {
                    NewVehicleCheck.TicketNumber = PreviousCheck.TicketNumber;

                    if (VehicleCheckType == VehicleCheckEntity.VehicleCheckType.EndOfShift &&
                        PreviousCheck.CheckType == VehicleCheckEntity.VehicleCheckType.StartOfShift &&
                        NewVehicleCheck.OwnerId == PreviousCheck.OwnerId &&
                        NewVehicleCheck.CheckOwner == PreviousCheck.CheckOwner)
                    {
                        NewVehicleCheck.NumberOfCrew = PreviousCheck.NumberOfCrew;
                        NewVehicleCheck.AdditionalCrew = PreviousCheck.AdditionalCrew;
                        NewVehicleCheck.Crew = PreviousCheck.Crew;
                    }
                    else
                    {
                        PreselectCrewMembers();
                    }
                }
                else
                {
                    PreselectCrewMembers();
                }

                // Mileage and OriginalMilage both start at the cached odometer reading for the
                // logged-in vehicle. If that vehicle is not cached, both keep their defaults.
                Broadcast(new GetAllEntitiesMessage<VehicleEntity>(vehicles =>
                {
                    var vehicle = vehicles.FirstOrDefault(v => v.VehicleId == ApplicationManager.Instance.LoggedInVehicle.VehicleId);

                    if (vehicle != null)
                    {
                        NewVehicleCheck.Mileage = vehicle.OdometerData;
                        NewVehicleCheck.OriginalMilage = vehicle.OdometerData;
                    }
                }));

                // Stamped in UTC just before the save.
                NewVehicleCheck.Timestamp = DateTime.UtcNow;

                NewVehicleCheck.CheckType = VehicleCheckType;

                // Reached only when every step above ran without throwing.
                Broadcast(new SaveEntityMessage<VehicleCheckEntity>(NewVehicleCheck));
            }
            catch (Exception ex)
            {
                Broadcast(new NotificationMessage("Failed to generate vehicle check data", ex));
            }
        }

        /// <summary>
        /// Adds a crew entry for each available user whose id is in ExpectedCrewMemberIds. It does
        /// nothing when either list is null or empty. CrewAvailable excludes the logged-in driver,
        /// so an expected id matching theirs adds no entry.
        /// </summary>
        private void PreselectCrewMembers()
        {
            if (NewVehicleCheck.ExpectedCrewMemberIds?.Count > 0)
            {
                if (CrewAvailable?.Count > 0)
                {
                    foreach (var crewMember in CrewAvailable.Where(c => NewVehicleCheck.ExpectedCrewMemberIds.Contains(c.GetId())))
                    {
                        NewVehicleCheck.Crew.Add(new VehicleCheckCrewMemberEntity
                        {
                            SysUserId = crewMember.SysUserId,
                            SysUserName = crewMember.SysUserName,
                            UserForename = crewMember.Forename,
                            UserSurname = crewMember.Surname
                        });
                    }
                }
            }
        }

        /// <summary>
        /// When back is disabled, the check cannot be abandoned: an error toast is shown and
        /// nothing is deleted. Otherwise the check's photos are removed, then the check entity. The
        /// screen closes with CloseResult false only in the delete callback.
        /// </summary>
        private void OnCancelCheck()
        {
            if (!IsBackEnabled)
            {
                Toaster.ShowToast(Resources.strings.VehicleChecksMustbeCompleted, IToastDuration.Long, IToastType.Error);
                return;
            }

            // Names the photo location by the entity type name and the check's id.
            var tmpImage = new ImageFile(NewVehicleCheck.GetType().Name, NewVehicleCheck.GetId());
            try
            {
                // Delete any photos associated with this check
                Broadcast(new DeleteFileMessage(tmpImage, null));
            }
            catch (DirectoryNotFoundException)
            {
                // No photos found so no images will be deleted
            }

            Broadcast(new DeleteEntityMessage<VehicleCheckEntity>(NewVehicleCheck, () =>
            {
                #region Routes Preview

                // Outside route preview mode, cancelling also closes the parent screen. When
                // auto-reload is on, it first clears the stored last-known route.
                if (!GarvoTraConfigurationCollection.Instance.RoutePreviewModeEnabled)
                {
                    if (GarvoTraConfigurationCollection.Instance.AutoReloadLastKnownRoute)
                    {
                        Broadcast(new DeleteDataMessage(Resources.strings.LastKnownRoute));
                    }

                    Parent.Close();
                }

                #endregion Routes Preview

                CloseResult = false;
                Close();
            }));
        }

        /// <summary>
        /// Opens SignatureCaptureController and handles its close result. Only a byte array result
        /// replaces the signature, so any other result leaves the existing one. An empty array is
        /// still assigned but shows no toast.
        /// </summary>
        private void OnCaptureSignature()
        {
            // Open the signature capture screen
            Broadcast(new ShowControllerMessage<SignatureCaptureController>(this, null, false, null, (sender, closedEventArgs) =>
            {
                // If the result of the signature capture controller was a signature, assign it to the vehicle check
                // and refresh the view to publish it
                if (closedEventArgs.ControllerResult != null && closedEventArgs.ControllerResult is byte[])
                {
                    var signature = (byte[])closedEventArgs.ControllerResult;
                    NewVehicleCheck.Signature = signature;
                    View.RefreshSignature();

                    if (signature is not null && signature.Length > 0)
                    {
                        Toaster.ShowToast(Resources.strings.SignatureUsedForWTN, IToastDuration.Long);
                    }
                }
            }));
        }

        /// <summary>
        /// Reloads the photos with the Delete request type only in the delete callback. An
        /// exception thrown while broadcasting is reported as a notification rather than passed on.
        /// </summary>
        private void OnDeletePhoto(ImageFile photo)
        {
            try
            {
                // Delete the photo permanently
                Broadcast(new DeleteFileMessage(photo, () =>
                {
                    RefreshPhotos(SetPhotoRequestType.Delete);
                }));
            }
            catch (Exception ex)
            {
                Broadcast(new NotificationMessage(ex, nameof(OnDeletePhoto)));
            }
        }

        private void OnDisplayPhotos(bool displayPhotos)
        {
            this.displayPhotos = displayPhotos;
            View.SetDisplayPhotos(this.displayPhotos);
        }

        /// <summary>
        /// With pass/fail options on, pass is a toggle that also clears fail: not passed becomes
        /// passed and not failed, and passed becomes not passed with fail left false. With options
        /// off, each click flips CheckPassed and IsCompleted together. Unknown ids are ignored.
        /// </summary>
        private void OnClickSafetyCheckPassButton(int safetyCheckId)
        {
            var safetyCheck = VehicleCheckVehicleSafetyChecks.FirstOrDefault(s => s.VehicleSafetyCheckId == safetyCheckId);
            if (safetyCheck != null)
            {
                if (enablePassFailOptionsOnVehicleSafetyChecks)
                {
                    if (safetyCheck.CheckPassed)
                    {
                        safetyCheck.CheckPassed = false;
                    }
                    else
                    {
                        safetyCheck.CheckPassed = true;
                        safetyCheck.CheckFailed = false;
                    }
                }
                else
                {
                    safetyCheck.CheckPassed = !safetyCheck.CheckPassed;
                    safetyCheck.IsCompleted = !safetyCheck.IsCompleted;
                }

                View.RefreshSafetyCheck();
            }
        }

        /// <summary>
        /// Does nothing unless pass/fail options are on. It then mirrors the pass button: setting
        /// fail clears pass, and a second click clears fail.
        /// </summary>
        private void OnClickSafetyCheckFailButton(int safetyCheckId)
        {
            var safetyCheck = VehicleCheckVehicleSafetyChecks.FirstOrDefault(s => s.VehicleSafetyCheckId == safetyCheckId);

            if (safetyCheck != null && enablePassFailOptionsOnVehicleSafetyChecks)
            {
                if (safetyCheck.CheckFailed)
                {
                    safetyCheck.CheckFailed = false;
                }
                else
                {
                    safetyCheck.CheckFailed = true;
                    safetyCheck.CheckPassed = false;
                }

                View.RefreshSafetyCheck();
            }
        }

        /// <summary>
        /// Order: validate the mandatory safety checks, build the complete event, validate the
        /// signature, then hand the check and afterSave to VehicleCheckHelper.SaveCheck. A missing
        /// mandatory check returns before completeEvent is built. A missing signature returns after
        /// it is built, so a later attempt rebuilds it with a new timestamp.
        /// </summary>
        private void OnSubmitCheck()
        {
            VehicleCheckHelper vehicleCheckHelper = new VehicleCheckHelper(this);

            // Declared before validation but only passed to SaveCheck. It reads startEvent and
            // completeEvent, both assigned before SaveCheck is called. As an async lambda, it
            // returns to its caller at the awaited vehicle lookup below.
            Action afterSave = async () =>
            {
                asyncBroadcaster.BroadcastAndForget(new PostEntityMessage<EventEntity>(startEvent));
                asyncBroadcaster.BroadcastAndForget(new PostEntityMessage<EventEntity>(completeEvent));

                // For StartOfShift, a shift event is sent only when the driver entered a start
                // time and a route exists. The time is converted to UTC for both the event and
                // LoggedInUser.StartShift.
                if (VehicleCheckType == VehicleCheckEntity.VehicleCheckType.StartOfShift)
                {
                    if (NewVehicleCheck.StartShiftTime.HasValue && Route != null)
                    {
                        // Shift events belong to the route. OwnerType is Route only for a Single
                        // route specification and Schedule otherwise. A schedule-only check with
                        // no Route sends no shift event.
                        this.startShiftEvent = new EventEntity()
                        {
                            Timestamp = NewVehicleCheck.StartShiftTime.Value.ToUniversalTime(),
                            OwnerId = Route.GetId(),
                            OwnerGUID = Route.GUID,
                            ParentId = Route.GetId(),
                            ParentGUID = Route.GUID,
                            OwnerType = Route.RouteSpecification == RouteSpecification.Single ? EntityOwnerType.Route : EntityOwnerType.Schedule,
                            EventType = EventEntityTypeEnum.StartShift,
                            Latitude = LocationManager.GetCurrentLocation()?.IsLocationValid == true ? LocationManager.GetCurrentLocation().Location.Latitude : (double?)null,
                            Longitude = LocationManager.GetCurrentLocation()?.IsLocationValid == true ? LocationManager.GetCurrentLocation().Location.Longitude : (double?)null,
                            VehicleCode = ApplicationManager.Instance.LoggedInVehicle.VehicleCode,
                            VehicleId = ApplicationManager.Instance.LoggedInVehicle.VehicleId,
                            DriverId = ApplicationManager.Instance.LoggedInUserId,
                            DriverName = ApplicationManager.Instance.LoggedInUsername
                        };

                        if (LoggedInUser != null)
                        {
                            LoggedInUser.StartShift = NewVehicleCheck.StartShiftTime.Value.ToUniversalTime();
                            asyncBroadcaster.BroadcastAndForget(new SaveEntityMessage<SysUserEntity>(LoggedInUser));
                        }
                        //forcing the sending data for startshift/endshift
                        SendDataImmediateToTheServer(startShiftEvent);
                    }
                }

                // Mirrors the start-of-shift branch, using EndShiftTime, LoggedInUser.EndShift and
                // an EndShift event.
                if (VehicleCheckType == VehicleCheckEntity.VehicleCheckType.EndOfShift)
                {
                    if (NewVehicleCheck.EndShiftTime.HasValue && Route != null)
                    {
                        this.endShiftEvent = new EventEntity()
                        {
                            Timestamp = NewVehicleCheck.EndShiftTime.Value.ToUniversalTime(),
                            OwnerId = Route.GetId(),
                            OwnerGUID = Route.GUID,
                            ParentId = Route.GetId(),
                            ParentGUID = Route.GUID,
                            OwnerType = Route.RouteSpecification == RouteSpecification.Single ? EntityOwnerType.Route : EntityOwnerType.Schedule,
                            EventType = EventEntityTypeEnum.EndShift,
                            Latitude = LocationManager.GetCurrentLocation()?.IsLocationValid == true ? LocationManager.GetCurrentLocation().Location.Latitude : (double?)null,
                            Longitude = LocationManager.GetCurrentLocation()?.IsLocationValid == true ? LocationManager.GetCurrentLocation().Location.Longitude : (double?)null,
                            VehicleCode = ApplicationManager.Instance.LoggedInVehicle.VehicleCode,
                            VehicleId = ApplicationManager.Instance.LoggedInVehicle.VehicleId,
                            DriverId = ApplicationManager.Instance.LoggedInUserId,
                            DriverName = ApplicationManager.Instance.LoggedInUsername
                        };

                        if (LoggedInUser != null)
                        {
                            LoggedInUser.EndShift = NewVehicleCheck.EndShiftTime.Value.ToUniversalTime();
                            asyncBroadcaster.BroadcastAndForget(new SaveEntityMessage<SysUserEntity>(LoggedInUser));
                        }
                        //forcing the sending data for startshift/endshift
                        SendDataImmediateToTheServer(endShiftEvent);
                    }
                }
                //Refreshment of the cached vehicles/ updation of the new odometer data
                VehicleEntity cachedVehicle = ((await asyncBroadcaster.BroadcastAsync(new GetAllEntitiesMessage<VehicleEntity>()))?.FirstOrDefault(v => v.VehicleId == ApplicationManager.Instance.LoggedInVehicle.VehicleId));

                // The cached vehicle takes the submitted Mileage. If the vehicle is not cached, no
                // update is made.
                if (cachedVehicle != null)
                {
                    cachedVehicle.OdometerData = NewVehicleCheck.Mileage;
                    asyncBroadcaster.BroadcastAndForget(new SaveEntityMessage<VehicleEntity>(cachedVehicle));
                }

                // After a start-of-shift check, a schedule opens the manifest or street screen and
                // passes the schedule under the "Schedule" key. A collection route closes with
                // CloseResult true. Any other route, or no owner, sends a notification and closes
                // without setting CloseResult. End-of-shift checks close with CloseResult true.
                if (VehicleCheckType == VehicleCheckEntity.VehicleCheckType.StartOfShift)
                {
                    IDictionary<string, object> controllerParams = new Dictionary<string, object>();

                    if (Schedule != null)
                    {
                        controllerParams.Add("Schedule", Schedule);

                        if (Schedule.IsManifestRequired)
                        {
                            Broadcast(new ShowControllerMessage<Manifest.ManifestScheduleController>(this, controllerParams, true));
                        }
                        else
                        {
                            Broadcast(new ShowControllerMessage<Street.StreetScheduleController>(this, controllerParams, true));
                        }
                    }
                    else if (Route != null)
                    {
                        if (Route.IsCollectionRoute)
                        {
                            CloseResult = true;
                            Close();
                        }
                        else
                        {
                            asyncBroadcaster.BroadcastAndForget(new NotificationMessage("Unsupported route type for vehicle checks", isTrackable: true));
                            Close();
                        }
                    }
                    else
                    {
                        asyncBroadcaster.BroadcastAndForget(new NotificationMessage("No valid route or schedule to load after submitting check", isTrackable: true));
                        Close();
                    }
                }
                else
                {
                    CloseResult = true;
                    Close();
                }
            };

            if (!IsValidateSafetyCheck())
            {
                return;
            }

            // Timestamped in UTC at submit time. Like startEvent, it names the check as owner and
            // parent by id and GUID.
            this.completeEvent = new EventEntity()
            {
                Timestamp = DateTime.UtcNow,
                OwnerId = NewVehicleCheck.VehicleCheckId,
                OwnerGUID = NewVehicleCheck.GUID,
                OwnerType = EntityOwnerType.VehicleCheck,
                EventType = EventEntityTypeEnum.Complete,
                ParentGUID = NewVehicleCheck.GUID,
                ParentId = NewVehicleCheck.VehicleCheckId,
                Latitude = LocationManager.GetCurrentLocation()?.IsLocationValid == true ? LocationManager.GetCurrentLocation().Location.Latitude : (double?)null,
                Longitude = LocationManager.GetCurrentLocation()?.IsLocationValid == true ? LocationManager.GetCurrentLocation().Location.Longitude : (double?)null,
                VehicleCode = ApplicationManager.Instance.LoggedInVehicle.VehicleCode,
                VehicleId = ApplicationManager.Instance.LoggedInVehicle.VehicleId,
                DriverId = ApplicationManager.Instance.LoggedInUserId,
                DriverName = ApplicationManager.Instance.LoggedInUsername
            };

            if (IsValidateSignature())
            {
                vehicleCheckHelper.SaveCheck(NewVehicleCheck, this, afterSave);
            }
        }

        /// <summary>
        /// Requests Extreme quality when high-quality capture is enabled, otherwise Standard. The
        /// photo is stored against the check's type and id, and the list reloads with the Capture
        /// request type.
        /// </summary>
        private void OnTakePhoto()
        {
            var imageQuality = TakePhotoRequest.CameraCaptureQuality.Standard;

            if (GarvoTraConfigurationCollection.Instance.IsHighQualityImageCaptureEnabled)
            {
                imageQuality = TakePhotoRequest.CameraCaptureQuality.Extreme;
            }

            Broadcast(new TakePhotoMessage(this, NewVehicleCheck.GetType(), NewVehicleCheck.GetId(), photo =>
            {
                RefreshPhotos(SetPhotoRequestType.Capture);
            },
            imageQuality));
        }

        /// <summary>
        /// Loads the images in the check's folder, keyed by type name and VehicleCheckId, and
        /// passes them to the view with the reason for the refresh. A DirectoryNotFoundException is
        /// ignored; any other error is reported with the check id.
        /// </summary>
        private void RefreshPhotos(SetPhotoRequestType setPhotoRequestType)
        {
            try
            {
                var photoFolder = new ImageFile(NewVehicleCheck.GetType().Name, NewVehicleCheck.VehicleCheckId);

                Broadcast(new LoadFileMessage<ImageFile>(photoFolder, images =>
                {
                    View.SetPhotos(images, setPhotoRequestType);
                }, true));
            }
            catch (Exception ex)
            {
                if (!(ex is DirectoryNotFoundException))
                {
                    Broadcast(new NotificationMessage(string.Format(Resources.strings.FailedToRefreshPhotosForItem, NewVehicleCheck.VehicleCheckId), ex));
                }
            }
        }

        /// <summary>
        /// Keeps the entity and the displayed value in step. The post-save callback later writes
        /// this Mileage to the cached vehicle.
        /// </summary>
        private void OnOdometerValueChanged(int odometerData)
        {
            NewVehicleCheck.Mileage = odometerData;
            View.SetOdometerValue(odometerData);
        }

        /// <summary>
        /// Sets the flag from GarvoTraConfigurationCollection, then looks for a system
        /// configuration entry with the matching key. A value bool.TryParse accepts, such as "true"
        /// or "False" in any case, overrides the flag. An unparseable value stops the search and
        /// keeps the collection value. The view is updated inside the callback, so it gets the
        /// final value.
        /// </summary>
        private void SetEnablePassFailOptionsOnVehicleSafetyChecks()
        {
            enablePassFailOptionsOnVehicleSafetyChecks = GarvoTraConfigurationCollection.Instance.EnablePassFailOptionsOnVehicleSafetyChecks;

            Broadcast(new GetAllEntitiesMessage<SystemConfigurationEntity>(true, sysconfigs =>
            {
                foreach (var config in sysconfigs)
                {
                    if (config.Name == SystemConfigurationEntity.Key_EnablePassFailOptionsOnVehicleSafetyChecks && !string.IsNullOrEmpty(config.Value))
                    {
                        if (!bool.TryParse(config.Value, out var keyValue))
                        {
                            break;
                        }

                        enablePassFailOptionsOnVehicleSafetyChecks = keyValue;
                        break;
                    }
                }

                this.View.SetPassFailOptionsOnVehicleSafetyChecksEnabled(enablePassFailOptionsOnVehicleSafetyChecks);
            }));
        }

        /// <summary>
        /// Reads the mobile setting each time it runs. View?. makes the call do nothing while no
        /// view is attached.
        /// </summary>
        private void SetAllowDriverTimeEdit()
        {
            var allowDriverTimeEdit = settingsService.MobileSettings.AllowDriverTimeEdit;
            this.View?.SetAllowDriverTimeEdit(allowDriverTimeEdit);
        }

        /// <summary>
        /// Resets the view to an empty pick list with no containers. A list is loaded only for a
        /// start-of-shift check with a route and the feature flag on. Child views are initialized
        /// at once on the early-exit and error paths, and otherwise after the route's jobs,
        /// materials and container types have loaded.
        /// </summary>
        private void SetDigitalContainerPickListState()
        {
            try
            {
                var isDigitalContainerPickListEnabled = this.settingsService.IsFeatureEnabled(SystemConfigurationEntity.Key_Android_FlagEnableDigitalContainerPickList);
                this.View.SetIsDigitalContainerPickListEnabled(isDigitalContainerPickListEnabled);
                this.View.SetHasContainersToLoad(false);
                this.View.SetContainerPickListItems(new List<ContainerPickListItem>());

                if (!isDigitalContainerPickListEnabled || NewVehicleCheck?.CheckType != VehicleCheckEntity.VehicleCheckType.StartOfShift || Route == null)
                {
                    this.View.InitializeChildViews();
                    return;
                }

                // Requests the route's jobs. The callback chains into the material and container
                // type lookups.
                Broadcast(new GetEntitiesByParentTemplateMessage<RouteJobEntity>(Route, LoadContainerPickListFromRouteJobs));
            }
            catch
            {
                this.View.InitializeChildViews();
            }
        }

        /// <summary>
        /// Nests the container type lookup inside the material lookup, so PublishContainerPickList
        /// receives all three lists together. A failure while broadcasting falls back to
        /// initializing the child views without items.
        /// </summary>
        private void LoadContainerPickListFromRouteJobs(IList<RouteJobEntity> routeJobs)
        {
            try
            {
                Broadcast(new GetAllEntitiesMessage<MaterialEntity>(materials =>
                {
                    Broadcast(new GetAllEntitiesMessage<ContainerTypeEntity>(containerTypes =>
                    {
                        PublishContainerPickList(routeJobs, materials, containerTypes);
                    }));
                }));
            }
            catch
            {
                this.View.InitializeChildViews();
            }
        }

        /// <summary>
        /// Sets the has-containers flag from the item count, initializes the child views, then
        /// supplies the items. Finally it saves the inline materials missing from the material list
        /// passed in. Any exception falls back to InitializeChildViews.
        /// </summary>
        private void PublishContainerPickList(IList<RouteJobEntity> routeJobs, IList<MaterialEntity> materials, IList<ContainerTypeEntity> containerTypes)
        {
            try
            {
                var containerPickListItems = ContainerPickListHelper.CreateContainerPickList(routeJobs, materials, containerTypes);
                this.View.SetHasContainersToLoad(containerPickListItems.Count > 0);
                this.View.InitializeChildViews();
                this.View.SetContainerPickListItems(containerPickListItems);
                PersistInlineMaterialsIfMissing(routeJobs, materials);
            }
            catch
            {
                this.View.InitializeChildViews();
            }
        }

        #endregion Overrides
    }
}
