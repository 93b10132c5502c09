/*
 * Drives a scan screen for one route job. It lists the job's scanned items for either one expected
 * item or one container-type/material combination, and turns view events into changes to
 * RouteJob.ScannedItems: typed barcodes, camera scans, generated barcodes, removals, and weight or
 * fill-level entries. RouteJob, Expected, ExpectedComboItem and IsMaterialCombinationScan must be
 * set before activation, because OnActivated reads them to choose which handlers to subscribe.
 * Most handlers that change the list follow one sequence: change it, call RefreshScannedItems,
 * call SetRouteJob, then broadcast a SaveEntityMessage. Weight and fill-level edits only refresh
 * and broadcast nothing. The selectedItem field links selection and scanning to those edit
 * handlers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

using Autofac;

using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Broadcast.Entity;
using SYNOLIO.Mobile.Client.Configuration;
using SYNOLIO.Mobile.Broadcast.Notification;

using SYNOLIO.Mobile.GarvoTra.Client.View;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.GarvoTra.Client.Resources;

namespace SYNOLIO.Mobile.GarvoTra.Client
{
    /// <summary>
    /// Controller for the scanned-item view; it reads and writes the RouteJob entity handed to it
    /// and persists it through broadcast save messages.
    /// </summary>
    public class ScannedItemController : GarvoTraBaseController<IScannedItemView>
    {
        private SYNOLIO.Mobile.Client.IApplicationManager applicationManager;
        public RouteJobEntity RouteJob { get; set; }

        /// <summary>
        /// Target of the non-combination mode; those handlers read it without a null check. When it
        /// is null at activation, the view is given ExpectedComboItem instead.
        /// </summary>
        public ExpectedScannedItem Expected { get; set; }

        /// <summary>
        /// Target of the combination mode, and also passed to SetRouteJob in both modes.
        /// OnBarcodeScanned tests it for null before counting quantities.
        /// </summary>
        public JobContainerTypeMaterialCombination ExpectedComboItem { get; set; }

        /// <summary>
        /// Read once at activation to choose the handler set, and again on every refresh and
        /// barcode event to choose which kind of item to build and list.
        /// </summary>
        public bool IsMaterialCombinationScan { get; set; }

        /// <summary>
        /// Set by view selection and by each accepted camera scan. OnWeightEntered and
        /// OnFillLevelEntered write through it, so one of those must happen before an edit.
        /// </summary>
        private ScannedItem selectedItem;

        public ScannedItemController(IBroadcastController broadcastController, IToaster toaster, IApplicationManager applicationManager)
            : base(broadcastController, toaster)
        {
            this.applicationManager = applicationManager;
        }

        protected override void OnActivated(object sender, EventArgs e)
        {
            base.OnActivated(sender, e);

            // Activation passes true as the last argument to SetRouteJob, whereas every later
            // update passes false.
            this.View.SetRouteJob(RouteJob, ExpectedComboItem, true);
            this.View.SetIsMaterialComboScan(IsMaterialCombinationScan);

            // The list is filled and the current selection is applied before any view event is
            // wired.
            this.RefreshScannedItems();
            this.View.ItemSelected += OnItemSelected;
            this.View.BarcodeEntered += OnBarcodeEntered;
            this.View.BarcodeScanned += OnBarcodeScanned;
            this.View.SaveConfigurationAction += this.SaveConfiguration;

            // Combination mode gets fill-level entry and item creation, while the normal mode gets
            // weight entry and barcode generation. The two modes also use separate remove
            // handlers.
            if (IsMaterialCombinationScan)
            { 
                this.View.RemoveItem += OnRemoveCombinationItem;
                this.View.FillLevelEntered += OnFillLevelEntered;
                this.View.GenerateScannedItem += OnCreateScannedItem;
            }
            else
            {
                this.View.RemoveItem += OnRemoveItem;
                this.View.WeightEntered += OnWeightEntered;
                this.View.GenerateBarcode += OnGenerateBarcode;
            }

            if (this.Expected != null)
                this.View.SetExpectedItem(this.Expected);
            else
                this.View.SetExpectedComboItem(this.ExpectedComboItem);
        }

        /// <summary>
        /// Looks the item up by its own GUID, not by ExpectedScannedItemGUID. An unknown GUID does
        /// nothing and broadcasts no save.
        /// </summary>
        private void OnRemoveItem(Guid guid)
        {
            ScannedItem item = this.GetItemByGUID(guid);

            if (item != null)
            {
                this.RouteJob.ScannedItems.Remove(item);
                this.RefreshScannedItems();
                this.View.SetRouteJob(this.RouteJob, ExpectedComboItem, false);
                this.Broadcast(new SaveEntityMessage<RouteJobEntity>(this.RouteJob));
            }
        }

        private void OnItemSelected(ScannedItem item)
        {
            this.selectedItem = item;
        }

        /// <summary>
        /// Changes the selected item in place and redraws. Nothing is broadcast, so the change is
        /// only persisted by a later save.
        /// </summary>
        private void OnWeightEntered(decimal weight)
        {
            this.selectedItem.Weight = weight;

            this.RefreshScannedItems();
        }

        /// <summary>
        /// Typed entry adds the item without the duplicate check or IsValid that camera scans go
        /// through, and marks it ScanType.Mayleft. It also does not change selectedItem.
        /// </summary>
        private void OnBarcodeEntered(string barcode)
        {
            if (IsMaterialCombinationScan)
            {
                // Each combination item gets a fresh random ExpectedScannedItemGUID, so
                // combination items are later grouped by Id rather than by that GUID. FillLevel
                // starts at 1.
                this.RouteJob.ScannedItems.Add(new ScannedItem()
                {
                    Id = ExpectedComboItem.ContainerTypeMaterialCombinationId,
                    ItemType = ScannedItemType.ContainerTypeMaterialCombination,
                    ExpectedScannedItemGUID = Guid.NewGuid(),
                    ActionType = ScannedItemActionType.Step,
                    Timestamp = DateTime.UtcNow,
                    Type = SYNOLIO.Mobile.GarvoTra.Entity.ScanType.Mayleft,
                    Barcode = barcode,
                    FillLevel = 1
                });
            }
            else
            {
                this.RouteJob.ScannedItems.Add(new ScannedItem()
                {
                    Id = Expected.Id,
                    ItemType = Expected.ItemType,
                    ExpectedScannedItemGUID = Expected.GUID,
                    Timestamp = DateTime.UtcNow,
                    Type = SYNOLIO.Mobile.GarvoTra.Entity.ScanType.Mayleft,
                    Barcode = barcode
                });
            }

            this.RefreshScannedItems();
            this.View.SetRouteJob(this.RouteJob, ExpectedComboItem, false);
            this.Broadcast(new SaveEntityMessage<RouteJobEntity>(this.RouteJob));
        }

        /// <summary>
        /// Blank or whitespace-only input is ignored with no feedback.
        /// </summary>
        private void OnBarcodeScanned(string barcode)
        {
            if (!string.IsNullOrWhiteSpace(barcode))
            {
                // Duplicates are checked against the whole job, not just the current expected
                // item. A repeat gets an error toast and error haptic and is not added.
                if (this.RouteJob.IsScanned(barcode))
                {
                    Toaster.ShowToast(
                        string.Format(SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.AlreadyScanned, barcode),
                        Mobile.Client.IToastDuration.Long, Mobile.Client.IToastType.Error);
                    this.View.HapticFeedback(ScannedItemHapticFeedbackType.Error);
                }
                else
                {
                    // IsValid shows its own feedback when it fails, so the failure branch here is
                    // empty.
                    if (IsValid(barcode))
                    {
                        ScannedItem scannedItem;
                        if (IsMaterialCombinationScan)
                        {
                            scannedItem = new ScannedItem()
                            {
                                Id = ExpectedComboItem.ContainerTypeMaterialCombinationId,
                                ItemType = ScannedItemType.ContainerTypeMaterialCombination,
                                ExpectedScannedItemGUID = Guid.NewGuid(),
                                ActionType = ScannedItemActionType.Step,
                                Timestamp = DateTime.UtcNow,
                                Type = SYNOLIO.Mobile.GarvoTra.Entity.ScanType.Manual,
                                Barcode = barcode,
                                FillLevel = 1
                            };
                        }
                        else
                        {
                            scannedItem = new ScannedItem()
                            {
                                Id = Expected.Id,
                                ItemType = Expected.ItemType,
                                ExpectedScannedItemGUID = Expected.GUID,
                                Timestamp = DateTime.UtcNow,
                                Type = SYNOLIO.Mobile.GarvoTra.Entity.ScanType.Manual,
                                Barcode = barcode
                            };
                        }

                        this.RouteJob.ScannedItems.Add(scannedItem);
                        // The newly scanned item becomes the selection, so a following weight or
                        // fill-level entry applies to it.
                        this.selectedItem = scannedItem;

                        if (ExpectedComboItem != null)
                        {
                            // Counts every item on the job with the combination's Id, including
                            // the one just added. For example, with ExpectedQuantity 3 the second
                            // scan counts 2 and signals OkNeedMore, and the third counts 3 and
                            // signals Ok.
                            int scannedAmount = this.RouteJob.ScannedItems.Count(x => x.Id == ExpectedComboItem.ContainerTypeMaterialCombinationId);
                            int ExpectedAmount = ExpectedComboItem.ExpectedQuantity;

                            if (scannedAmount < ExpectedAmount)
                                this.View.HapticFeedback(ScannedItemHapticFeedbackType.OkNeedMore);
                            else
                                this.View.HapticFeedback(ScannedItemHapticFeedbackType.Ok);
                        }
                        else
                            this.View.HapticFeedback(ScannedItemHapticFeedbackType.Ok);

                        this.RefreshScannedItems();
                        this.View.SetRouteJob(this.RouteJob, ExpectedComboItem, false);
                        this.Broadcast(new SaveEntityMessage<RouteJobEntity>(this.RouteJob));
                    }
                }
            }
        }

        /// <summary>
        /// The duplicate test runs before the empty test. If an item with an empty barcode already
        /// exists, an empty result reports "already scanned" instead of "null or empty". The
        /// comparison is exact and case-sensitive.
        /// </summary>
        private void OnGenerateBarcode()
        {
            var barcode = this.GenerateBarcode();
            if (this.RouteJob.ScannedItems.Select(x => x.Barcode).ToList().Contains(barcode))
            {
                this.Broadcast(new NotificationMessage(SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.BarcodeAlreadyScanned, true));
                Toaster.ShowToast(SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.BarcodeAlreadyScanned, Mobile.Client.IToastDuration.Long, Mobile.Client.IToastType.Error);
                return;
            }

            // An empty result comes from GenerateBarcode when the site scan code is longer than
            // the target length.
            if (string.IsNullOrEmpty(barcode))
            {
                this.Broadcast(new NotificationMessage(SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.BarcodeNullOrEmpty, true));
                return;
            }

            this.RouteJob.ScannedItems.Add(new ScannedItem()
            {
                Id = Expected.Id,
                ItemType = Expected.ItemType,
                ExpectedScannedItemGUID = Expected.GUID,
                Timestamp = DateTime.UtcNow,
                Type = SYNOLIO.Mobile.GarvoTra.Entity.ScanType.Generated,
                Barcode = barcode
            });

            this.RefreshScannedItems();
            this.View.SetRouteJob(this.RouteJob, ExpectedComboItem, false);
            this.Broadcast(new SaveEntityMessage<RouteJobEntity>(this.RouteJob));
        }

        /// <summary>
        /// The barcode is generated only when the job enables barcode generation; otherwise the
        /// item is stored with an empty barcode. No duplicate or validity check is made.
        /// </summary>
        private void OnCreateScannedItem()
        {
            var barcode = this.RouteJob.IsBarcodeGenerationEnabled ? GenerateBarcode() : String.Empty;

            this.RouteJob.ScannedItems.Add(new ScannedItem()
            {
                Id = ExpectedComboItem.ContainerTypeMaterialCombinationId,
                ItemType = ScannedItemType.ContainerTypeMaterialCombination,
                ExpectedScannedItemGUID = Guid.NewGuid(),
                ActionType = ScannedItemActionType.Step,
                Timestamp = DateTime.UtcNow,
                Type = SYNOLIO.Mobile.GarvoTra.Entity.ScanType.Generated,
                Barcode = barcode,
                FillLevel = 1
            });

            this.RefreshScannedItems();
            this.View.SetRouteJob(this.RouteJob, ExpectedComboItem, false);
            this.Broadcast(new SaveEntityMessage<RouteJobEntity>(this.RouteJob));

        }

        /// <summary>
        /// Combination mode lists items with the combination's Id, item type and Step action,
        /// oldest first. The normal mode lists items linked to Expected.GUID, ordered by barcode.
        /// </summary>
        private void RefreshScannedItems()
        {
            if (IsMaterialCombinationScan)
                this.View.SetItems(this.RouteJob.ScannedItems.Where(x => x.Id == ExpectedComboItem.ContainerTypeMaterialCombinationId && (x.ItemType.Equals(ScannedItemType.ContainerTypeMaterialCombination)) && (x.ActionType.Equals(ScannedItemActionType.Step))).OrderBy(x => x.Timestamp).ToList());
            else
                this.View.SetItems(this.RouteJob.ScannedItems.Where(x => x.ExpectedScannedItemGUID == Expected.GUID).OrderBy(x => x.Barcode).ToList());

            // The selection is reapplied after each refresh because SetItems replaces the whole
            // list.
            this.View.SetSelectedItem(this.selectedItem, IsMaterialCombinationScan);
        }

        /// <summary>
        /// Builds a fixed-length barcode from the decimal text of DateTime.Now.Ticks, optionally
        /// prefixed by the trimmed site scan code.
        /// </summary>
        private string GenerateBarcode()
        {
            var newBarcode = String.Empty;

            string timeStamp = DateTime.Now.Ticks.ToString();

            // Uses Expected.ExpectedBarcodeLength when it is positive. When Expected is null, the
            // lifted comparison is false and the length falls back to 20.
            int barcodeLength = this.Expected?.ExpectedBarcodeLength > 0 ? this.Expected.ExpectedBarcodeLength : 20;

            if (string.IsNullOrEmpty(this.RouteJob.SiteScanCode))
            {
                if (timeStamp.Length > barcodeLength)
                {
                    // Keeps the rightmost digits, which change fastest. For example, with a length
                    // of 10 and an 18-digit tick string, the last 10 digits are kept and the
                    // padding does nothing.
                    newBarcode = timeStamp.Substring(timeStamp.Length - barcodeLength).PadRight(barcodeLength, ' ').Substring(0, barcodeLength);
                }
                else
                {
                    // A tick string shorter than the target is padded with trailing spaces. For
                    // example, 18 digits at length 20 gives 18 digits and 2 spaces.
                    newBarcode = timeStamp.PadRight(barcodeLength, ' ').Substring(0, barcodeLength);
                }
            }
            else
            {
                var siteLength = RouteJob.SiteScanCode.Trim().Length;

                // A site code longer than the target broadcasts a notification and leaves the
                // result empty.
                if (siteLength > barcodeLength)
                {
                    this.Broadcast(new NotificationMessage(SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.SiteScanCodeTooBig, true));
                }
                else
                {
                    // For example, site "AB" with length 10 leaves 8, so "AB" is followed by the
                    // last 8 tick digits. If the site code fills the whole length, nothing is
                    // appended, and Math.Max guards against a tick string shorter than the
                    // remainder.
                    var remainingLength = (barcodeLength - siteLength);
                    newBarcode = RouteJob.SiteScanCode.Trim() + timeStamp.Substring(Math.Max(0, timeStamp.Length - remainingLength));
                    newBarcode = newBarcode.PadRight(barcodeLength, ' ').Substring(0, barcodeLength);
                }
            }
            return newBarcode;
        }

        /// <summary>
        /// Returns the first item whose own GUID matches, or null when none does.
        /// </summary>
        private ScannedItem GetItemByGUID(Guid guid)
        {
            return this.RouteJob.ScannedItems.FirstOrDefault(x => x.GUID.Equals(guid));
        }

        /// <summary>
        /// The pattern matches any character outside ASCII letters and digits, so accented letters
        /// and spaces fail. An empty string has no such character and passes.
        /// </summary>
        bool IsAlphaNumeric(string text)
        {
            Regex checker = new Regex("[^a-zA-Z0-9]");

            return !checker.IsMatch(text);
        }

        /// <summary>
        /// Runs four checks in order and stops at the first failure: length (only when Expected has
        /// a positive length), site prefix, ASCII alphanumeric, and the job's regex. Each failure
        /// gives error haptic feedback and a toast, and the last three also play the error sound.
        /// </summary>
        private bool IsValid(string barcode)
        {
            if (this.Expected != null && this.Expected.ExpectedBarcodeLength > 0 && barcode.Length != this.Expected.ExpectedBarcodeLength)
            {
                this.View.HapticFeedback(ScannedItemHapticFeedbackType.Error);
                Toaster.ShowToast(string.Format(SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.InvalidLengthValidation, this.Expected.ExpectedBarcodeLength), Mobile.Client.IToastDuration.Long, Mobile.Client.IToastType.Error);
                return false;
            }

            if (!string.IsNullOrEmpty(RouteJob.SiteScanCode))
            {
                // The prefix test ignores case and trims only the site code. For example, site "
                // ab " accepts "AB123" but rejects " AB123".
                if (!barcode.ToLower().StartsWith(RouteJob.SiteScanCode.Trim().ToLower()))
                {
                    this.View.HapticFeedback(ScannedItemHapticFeedbackType.Error);
                    Toaster.ShowToast(SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.InvalidSiteForBarcode, Mobile.Client.IToastDuration.Long, Mobile.Client.IToastType.Error);
                    this.View.PlaySound(true);
                    return false;
                }
            }


            if (!this.IsAlphaNumeric(barcode))
            {
                this.View.HapticFeedback(ScannedItemHapticFeedbackType.Error);
                Toaster.ShowToast(SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.InvalidBarcodeEntered, Mobile.Client.IToastDuration.Long, Mobile.Client.IToastType.Error);
                this.View.PlaySound(true);
                return false;
            }

            if (!string.IsNullOrWhiteSpace(RouteJob.BarcodeRegex))
            {
                // The pattern is compiled on every call. IsMatch succeeds on a match anywhere in
                // the barcode unless the pattern itself anchors with ^ and $.
                if (!new Regex(this.RouteJob.BarcodeRegex).IsMatch(barcode))
                {
                    this.View.HapticFeedback(ScannedItemHapticFeedbackType.Error);
                    Toaster.ShowToast(SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.BarcodeNoMatch, Mobile.Client.IToastDuration.Long, Mobile.Client.IToastType.Error);
                    this.View.PlaySound(true);
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// The flag chooses which of two bale-scanner settings receives savingValue: the flashlight
        /// when true, visibility when false.
        /// </summary>
        private void SaveConfiguration(bool savingValue, bool IsBaleScannerFlashProperty)
        {
            ConfigurationHelper.WriteConfiguration(
            (SettingConfigurationHelper config) =>
            {
                if (IsBaleScannerFlashProperty)
                    config.ConfigurationCollection.IsBaleScannerFlashLightOn = savingValue;
                else
                    config.ConfigurationCollection.IsBaleScannerVisible = savingValue;
            });
        }

        /// <summary>
        /// Mirrors OnRemoveItem for combination mode: it looks up by item GUID, ignores unknown
        /// GUIDs, then refreshes, updates the view and broadcasts a save.
        /// </summary>
        private void OnRemoveCombinationItem(Guid guid)
        {
            var item = this.GetItemByGUID(guid);

            if (item != null)
            {
                this.RouteJob.ScannedItems.Remove(item);
                this.RefreshScannedItems();
                this.View.SetRouteJob(this.RouteJob, this.ExpectedComboItem, false);
                this.Broadcast(new SaveEntityMessage<RouteJobEntity>(this.RouteJob));
            }
        }
        /// <summary>
        /// Works like OnWeightEntered: it changes the selected item's fill level in place and
        /// redraws without broadcasting a save.
        /// </summary>
        private void OnFillLevelEntered(double fillLevel)
        {
            this.selectedItem.FillLevel = fillLevel;

            this.RefreshScannedItems();
        }
    }

}
