/*
 * Read-only screen for one saved vehicle check. It shows the vehicle identifier, inspection
 * details, crew, one marked row per safety check, the signature image and a photo gallery. Callers
 * push data in through the setters. SetVehicle has to come before SetVehicleCheck, because the
 * header reads selectedVehicle. SetPersistedVehicleChecks supplies the list behind the toolbar's
 * picker dialog and behind SelectVehicleCheck, which hands a different chosen check to the
 * OpenVehicleCheck callback. OnCreateActivity sets the layout and attaches the gallery adapter
 * that SetPhotos later fills.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.ViewPager.Widget;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Collection.Fragments;
using SYNOLIO.Mobile.GarvoTra.Client.VehicleCheck.View;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Android;
using SYNOLIO.Mobile.Client.Android.Widgets.Image;
using SYNOLIO.Mobile.Client.IO;
using SYNOLIO.Mobile.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.VehicleCheck {
    public class VehicleCheckViewerView : MobileActionBarActivity, IVehicleCheckViewerView, SelectVehicleCheckDialog.ISelectVehicleCheckDialogContext {
        /// <summary>
        /// The check currently on screen; SelectVehicleCheck compares against its GUID.
        /// </summary>
        private VehicleCheckEntity vehicleCheck;
        /// <summary>
        /// Set by SetVehicle; read by the header in SetVehicleCheck and passed to the picker
        /// dialog.
        /// </summary>
        private VehicleEntity selectedVehicle;
        /// <summary>
        /// The checks offered in the picker and searched by SelectVehicleCheck.
        /// </summary>
        private IList<VehicleCheckEntity> persistedVehicleChecks;
        private IList<ImageFile> photos;
        /// <summary>
        /// When null, SelectVehicleCheck ignores selections.
        /// </summary>
        public Action<VehicleCheckEntity> OpenVehicleCheck { get; set; }

        /// <summary>
        /// Looked up again on every access rather than cached; it only resolves once the content
        /// view is set.
        /// </summary>
        private ViewPager imagesViewPager => FindViewById<ViewPager>(Resource.Id.imagesViewPager);

        /// <summary>
        /// Finds the check by GUID in the persisted list. An unknown GUID, or the GUID of the check
        /// already shown, does nothing, so picking the open check never reopens it.
        /// </summary>
        public void SelectVehicleCheck(Guid guid) {
            if (OpenVehicleCheck is not null) {
                VehicleCheckEntity vehicleCheck = persistedVehicleChecks.FirstOrDefault(c => c.GUID == guid);
                if (vehicleCheck is not null && vehicleCheck.GUID != this.vehicleCheck.GUID) {
                    OpenVehicleCheck(vehicleCheck);
                }
            }
        }

        /// <summary>
        /// Stores the check, then refills every field on the UI thread; each text field is skipped
        /// when its view is absent from the layout. A null check is stored, but the screen is left
        /// as it was.
        /// </summary>
        public void SetVehicleCheck(VehicleCheckEntity vehicleCheck) {
            this.vehicleCheck = vehicleCheck;
            if (this.vehicleCheck is not null) {
                RunOnUiThread(() => {
                    TextView vehicleRegNo = FindViewById<TextView>(Resource.Id.vehicleRegNo);
                    if (vehicleRegNo is not null) {
                        // RegistrationNo shows the registration number; any other identifier
                        // setting falls back to VehicleCode.
                        switch (ApplicationManager.Instance.VehicleIdentifier) {
                            case VehicleIdentifier.RegistrationNo:
                                vehicleRegNo.Text = selectedVehicle.RegistrationNo;
                                break;
                            default:
                                vehicleRegNo.Text = selectedVehicle.VehicleCode;
                                break;
                        }
                    }

                    TextView vehicleCheckInspDate = FindViewById<TextView>(Resource.Id.vehicleCheckInspDate);
                    if (vehicleCheckInspDate is not null) {
                        // The timestamp is converted to device local time and printed with the
                        // default ToString format.
                        vehicleCheckInspDate.Text = this.vehicleCheck.Timestamp.ToLocalTime().ToString();
                    }

                    TextView vehicleCheckInspBy = FindViewById<TextView>(Resource.Id.vehicleCheckInspBy);
                    if (vehicleCheckInspBy is not null) {
                        // Crew and Thirdparty have their own strings; any other owner is shown as
                        // supervisor.
                        switch (this.vehicleCheck.CheckOwner) {
                            case VehicleCheckEntity.VehicleCheckOwner.Crew:
                                vehicleCheckInspBy.Text = Resources.GetString(Resource.String.vehicle_check_owner_crew);
                                break;
                            case VehicleCheckEntity.VehicleCheckOwner.Thirdparty:
                                vehicleCheckInspBy.Text = Resources.GetString(Resource.String.vehicle_check_owner_thirdparty);
                                break;
                            default:
                                vehicleCheckInspBy.Text = Resources.GetString(Resource.String.generic_supervisor);
                                break;
                        }
                    }

                    TextView vehicleCheckInspById = FindViewById<TextView>(Resource.Id.vehicleCheckInspById);
                    if (vehicleCheckInspById is not null) {
                        vehicleCheckInspById.Text = this.vehicleCheck.OwnerId.ToString();
                    }

                    TextView vehicleCheckInspName = FindViewById<TextView>(Resource.Id.vehicleCheckInspName);
                    if (vehicleCheckInspName is not null) {
                        // The title pairs type with owner: pre-trip and routine each have crew,
                        // third-party and supervisor variants. Any other type shows the weigh text
                        // whatever the owner. Here vehicleCheck is the parameter, the same object
                        // as the field assigned above.
                        switch (vehicleCheck.CheckType) {
                            case VehicleCheckEntity.VehicleCheckType.PreTrip:
                                switch (vehicleCheck.CheckOwner) {
                                    case VehicleCheckEntity.VehicleCheckOwner.Crew:
                                        vehicleCheckInspName.Text = Resources.GetString(Resource.String.vehicle_check_type_pretrip_crew);
                                        break;
                                    case VehicleCheckEntity.VehicleCheckOwner.Thirdparty:
                                        vehicleCheckInspName.Text = Resources.GetString(Resource.String.vehicle_check_type_pretrip_thirdparty);
                                        break;
                                    default:
                                        vehicleCheckInspName.Text = Resources.GetString(Resource.String.vehicle_check_type_pretrip_supervisor);
                                        break;
                                }
                                break;
                            case VehicleCheckEntity.VehicleCheckType.Routine:
                                switch (this.vehicleCheck.CheckOwner) {
                                    case VehicleCheckEntity.VehicleCheckOwner.Crew:
                                        vehicleCheckInspName.Text = Resources.GetString(Resource.String.vehicle_check_type_routine_crew);
                                        break;
                                    case VehicleCheckEntity.VehicleCheckOwner.Thirdparty:
                                        vehicleCheckInspName.Text = Resources.GetString(Resource.String.vehicle_check_type_routine_thirdparty);
                                        break;
                                    default:
                                        vehicleCheckInspName.Text = Resources.GetString(Resource.String.vehicle_check_type_routine_supervisor);
                                        break;
                                }
                                break;
                            default:
                                vehicleCheckInspName.Text = Resources.GetString(Resource.String.vehicle_check_type_weigh);
                                break;
                        }
                    }

                    TextView vehicleCheckStartKm = FindViewById<TextView>(Resource.Id.vehicleCheckStartKm);
                    if (vehicleCheckStartKm is not null) {
                        vehicleCheckStartKm.Text = this.vehicleCheck.Mileage.ToString();
                    }

                    TextView vehicleCheckTicketNumber = FindViewById<TextView>(Resource.Id.vehicleCheckTicketNumber);
                    if (vehicleCheckTicketNumber is not null) {
                        vehicleCheckTicketNumber.Text = this.vehicleCheck.TicketNumber;
                    }

                    TextView vehicleCheckComments = FindViewById<TextView>(Resource.Id.vehicleCheckComments);
                    if (vehicleCheckComments is not null) {
                        vehicleCheckComments.Text = this.vehicleCheck.Notes;
                    }

                    TextView vehicleCheckInspNos = FindViewById<TextView>(Resource.Id.vehicleCheckInspNos);
                    if (vehicleCheckInspNos is not null) {
                        vehicleCheckInspNos.Text = this.vehicleCheck.NumberOfCrew.ToString();
                    }

                    LinearLayout vehicleCheckSelectedCrewMemberContainer = FindViewById<LinearLayout>(Resource.Id.vehicleCheckSelectedCrewMemberContainer);
                    // The container is cleared before it is refilled, so repeated calls don't
                    // stack duplicate rows. Each member becomes one line, "forename surname
                    // (username)", and all lines share one layout params object.
                    if (this.vehicleCheck.Crew is not null && this.vehicleCheck.Crew.Count > 0) {
                        vehicleCheckSelectedCrewMemberContainer.Visibility = ViewStates.Visible;
                        vehicleCheckSelectedCrewMemberContainer.RemoveAllViews();
                        LinearLayout.LayoutParams lp = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
                        foreach (var crewMember in this.vehicleCheck.Crew) {
                            TextView tv = new TextView(this);
                            tv.Text = crewMember.UserForename + " " + crewMember.UserSurname + " (" + crewMember.SysUserName + ")";
                            tv.LayoutParameters = lp;
                            vehicleCheckSelectedCrewMemberContainer.AddView(tv);
                        }
                    } else {
                        vehicleCheckSelectedCrewMemberContainer.Visibility = ViewStates.Gone;
                    }

                    TextView vehicleCheckOverallResult = FindViewById<TextView>(Resource.Id.vehicleCheckOverallResult);
                    if (vehicleCheckOverallResult is not null) {
                        // The SafetyCheck flag shows the safety check string; otherwise the
                        // not-applicable abbreviation is shown.
                        if (this.vehicleCheck.SafetyCheck) {
                            vehicleCheckOverallResult.Text = Resources.GetString(Resource.String.safety_check);
                        } else {
                            vehicleCheckOverallResult.Text = Resources.GetString(Resource.String.not_applicable_abbr);
                        }
                    }

                    LinearLayout vehicleChecksLinearLayout = FindViewById<LinearLayout>(Resource.Id.vehicleChecksLinearLayout);
                    // Rows are cleared and rebuilt on each call. The params objects below are
                    // shared by every row.
                    if (this.vehicleCheck.Checks is not null && this.vehicleCheck.Checks.Count > 0) {
                        vehicleChecksLinearLayout.Visibility = ViewStates.Visible;
                        vehicleChecksLinearLayout.RemoveAllViews();
                        LinearLayout.LayoutParams containerParams = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
                        containerParams.SetMargins(0, 0, 0, 0);

                        LinearLayout.LayoutParams mandatoryParams = new LinearLayout.LayoutParams(
                            ViewGroup.LayoutParams.WrapContent,
                            ViewGroup.LayoutParams.WrapContent
                        );
                        mandatoryParams.Gravity = GravityFlags.Center;

                        // LayoutParams sizes are in pixels, so the marker is 32 by 32 pixels
                        // whatever the screen density.
                        LinearLayout.LayoutParams ovalParams = new LinearLayout.LayoutParams(32, 32);
                        ovalParams.Gravity = GravityFlags.Center;

                        LinearLayout.LayoutParams textParams = new LinearLayout.LayoutParams(
                            ViewGroup.LayoutParams.WrapContent,
                            ViewGroup.LayoutParams.WrapContent
                        );
                        textParams.Gravity = GravityFlags.Center;

                        // Each row is asterisk, coloured oval, description, in list order. Unlike
                        // the editable list, the marker here follows IsCompleted alone, not
                        // pass/fail.
                        foreach (VehicleCheckVehicleSafetyCheckEntity check in this.vehicleCheck.Checks) {
                            LinearLayout container = new LinearLayout(this);
                            container.LayoutParameters = containerParams;
                            container.Orientation = Orientation.Horizontal;

                            TextView mandatoryContainer = new TextView(this);
                            mandatoryContainer.Text = "*";
                            mandatoryContainer.SetTextAppearance(this, Resource.Style.VehicleSafetyCheckMandatoryTextView);
                            mandatoryContainer.LayoutParameters = mandatoryParams;
                            mandatoryContainer.SetPadding(16, 0, 16, 0);
                            if (check.IsMandatory) {
                                mandatoryContainer.Visibility = ViewStates.Visible;
                            } else {
                                // Invisible rather than Gone keeps the asterisk's width, so ovals
                                // line up for optional and mandatory rows alike.
                                mandatoryContainer.Visibility = ViewStates.Invisible;
                            }
                            container.AddView(mandatoryContainer);

                            TextView ovalView = new TextView(this);
                            // Green for a completed check, red for any other.
                            if (check.IsCompleted) {
                                ovalView.SetBackgroundResource(Resource.Drawable.green_oval);
                            } else {
                                ovalView.SetBackgroundResource(Resource.Drawable.red_oval);
                            }
                            ovalView.LayoutParameters = ovalParams;
                            container.AddView(ovalView);

                            TextView textView = new TextView(this);
                            textView.Text = check.Description;
                            textView.LayoutParameters = textParams;
                            textView.SetPadding(16, 0, 0, 0);
                            textView.Gravity = GravityFlags.CenterVertical | GravityFlags.Left;
                            container.AddView(textView);

                            vehicleChecksLinearLayout.AddView(container);
                        }
                    } else {
                        vehicleChecksLinearLayout.Visibility = ViewStates.Gone;
                    }

                    ImageView vehicleCheckSignature = FindViewById<ImageView>(Resource.Id.vehicleCheckSignature);
                    // The whole Signature byte array is decoded into a bitmap for the signature
                    // view.
                    global::Android.Graphics.Bitmap bitmap = global::Android.Graphics.BitmapFactory.DecodeByteArray(this.vehicleCheck.Signature, 0, this.vehicleCheck.Signature.Length);
                    vehicleCheckSignature.SetImageBitmap(bitmap);
                });
            }
        }

        /// <summary>
        /// Only stored here; it is used later by the picker dialog and by SelectVehicleCheck.
        /// </summary>
        public void SetPersistedVehicleChecks(IList<VehicleCheckEntity> persistedVehicleChecks) {
            this.persistedVehicleChecks = persistedVehicleChecks;
        }

        /// <summary>
        /// Must run before SetVehicleCheck, whose header reads this vehicle.
        /// </summary>
        public void SetVehicle(VehicleEntity vehicle) {
            selectedVehicle = vehicle;
        }

        /// <summary>
        /// The gallery is handed the photos only when there is at least one photo and an adapter is
        /// attached. Otherwise the no-attachment text is shown, and the adapter keeps whatever
        /// photos it was created with in OnCreateActivity.
        /// </summary>
        public void SetPhotos(IList<ImageFile> photos) {
            this.photos = photos;

            RunOnUiThread(() => {
                TextView vehicleCheckNoAttachmentTextView = FindViewById<TextView>(Resource.Id.vehicleCheckNoAttachmentTextView);
                if (this.photos != null && this.photos.Count > 0 && imagesViewPager.Adapter != null) {
                    vehicleCheckNoAttachmentTextView.Visibility = ViewStates.Gone;
                    ((ImageGalleryPagerAdapter)imagesViewPager.Adapter).SetPhotos(this.photos);
                } else {
                    vehicleCheckNoAttachmentTextView.Visibility = ViewStates.Visible;
                }
            });
        }

        /// <summary>
        /// Adds the toolbar icons that OnOptionsItemSelected handles.
        /// </summary>
        public override bool OnCreateOptionsMenu(IMenu menu) {
            MenuInflater.Inflate(Resource.Menu.search_and_exclamation_toolbar_menu, menu);
            return base.OnCreateOptionsMenu(menu);
        }

        /// <summary>
        /// Home closes the screen, the timestamp icon opens the check picker, and the report icon
        /// only hides the soft keyboard. Every case still falls through to the base handler.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item) {
            switch (item.ItemId) {
                case global::Android.Resource.Id.Home:
                    Close();
                    break;
                case Resource.Id.timestamp_menu_icon:
                    ShowVehicleChecksDialog();
                    break;
                case Resource.Id.report_menu_icon:
                    HideKeyboard(HideSoftInputFlags.NotAlways, null);
                    break;
            }
            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// The content view must be set before imagesViewPager can resolve. A read-only gallery
        /// adapter is attached once, only when none exists, built from the photos field as it
        /// stands at that moment.
        /// </summary>
        protected override void OnCreateActivity(global::Android.OS.Bundle bundle) {
            base.OnCreateActivity(bundle);
            SetContentView(Resource.Layout.layout_vehicle_check_viewer);
            Title = Resources.GetString(Resource.String.view_vehicle_check_title);

            if (imagesViewPager is not null && imagesViewPager.Adapter == null) {
                imagesViewPager.Adapter = new ImageGalleryPagerAdapter(
                    context: this,
                    photos: photos,
                    progressTextFormat: Resources.GetString(Resource.String.no_images_text),
                    isReadOnly: true
                );
            }

            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
        }

        /// <summary>
        /// Status messages are ignored on this screen.
        /// </summary>
        protected override void UpdateStatus(string message) {

        }

        /// <summary>
        /// The dialog receives this activity as its context together with the persisted checks, the
        /// vehicle and the identifier setting, and is shown under a fixed fragment tag.
        /// </summary>
        private void ShowVehicleChecksDialog() {
            RunOnUiThread(() => {
                SelectVehicleCheckDialog dialogFragment = SelectVehicleCheckDialog.NewInstance(this, persistedVehicleChecks, selectedVehicle, ApplicationManager.Instance.VehicleIdentifier);
                dialogFragment.Show(SupportFragmentManager, "SELECT_VEHICLE_CHECK");
            });
        }
    }
}
