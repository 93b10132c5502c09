/*
 * Prints a route job ticket to a Zebra printer over an insecure Bluetooth connection, choosing a
 * Canadian tire-collection layout or a US layout from the job's ticket locale. Each layout method
 * opens one connection to the configured device address and writes text built by a ZebraPrinter
 * formatter in LinePrint mode. For every signature image it pauses, switches the same connection
 * to CPCL, prints the scaled bitmap and switches back to LinePrint. The Canadian layout groups
 * charges by substrings of their names and prints each group as a fixed-width table through the
 * table helpers. Both layouts close the connection when they finish, or on any exception, which is
 * then rethrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SYNOLIO.Mobile.GarvoTra.Client;
using SYNOLIO.Mobile.GarvoTra.Entity;
using Android.Graphics;
using SYNOLIO.Mobile.Client.Android.Request.Image;
using Zebra.Sdk.Comm;
using Zebra.Sdk.Graphics;
using Zebra.Sdk.Printer;
using Enumerable = System.Linq.Enumerable;
using SYNOLIO.Mobile.Client;
using System.Text;
using System.Net;
using System.Text.RegularExpressions;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Util
{
    /// <summary>
    /// Stateless helper: every call builds its own connection, SDK printer instance and formatter,
    /// so nothing carries over between print jobs.
    /// </summary>
    public static class PrintJobHelper
    {
        /// <summary>
        /// Width of each table cell in characters. Three cells plus four '|' bars give 3 × 16 + 4 =
        /// 52, which is the separator length in FormatTableSeparator, so rows and rules line up.
        /// </summary>
        private const int WhiteSpaceTableBuffer = 16;
        /// <summary>
        /// Used both as a substring searched for in upper-cased charge names and as the category
        /// key for matching charges.
        /// </summary>
        private const string PTLSizeDescription = "PTL";
        /// <summary>
        /// Only a search term: names containing it are filed under the PTLSizeDescription key, not
        /// under their own key.
        /// </summary>
        private const string PLTSizeDescription = "PLT";
        /// <summary>
        /// Tested after the PTL/PLT check, so a name that contains both "PTL" and "MT" lands in the
        /// PTL group.
        /// </summary>
        private const string MTSizeDescription = "MT";
        /// <summary>
        /// Key for the OTR group. Names matching either this or OffRoadSizeDescription are filed
        /// here.
        /// </summary>
        private const string OTRSizeDescription = "OTR";
        /// <summary>
        /// Only a search term for the OTR group. The space is part of the match, so "OFFROAD"
        /// without a space does not match.
        /// </summary>
        private const string OffRoadSizeDescription = "OFF ROAD";

        /// <summary>
        /// Bundles all method calls for printing routeJob to work.
        /// </summary>
        /// <param name="routeJob">A Route Job entity.</param>
        /// <param name="customerTsAndCs">Terms and conditions on customer signature.</param>
        /// <param name="driverTsAndCs">Terms and conditions on driver signature.</param>
        /// <param name="loggedInUser">Logged in user who is doing the printing.</param>
        /// <param name="route">Route which the routeJob belongs to.</param>
        /// <param name="supplierSite">Supplier site which the routeJob belongs to.</param>
        public static void PrintJobFromZebra(RouteJobEntity routeJob, string customerTsAndCs, string driverTsAndCs, SysUserEntity loggedInUser, CollectionRouteEntity route, SupplierSiteEntity supplierSite, List<ChargeEntity> charges)
        {
            // Print depending on selected locale
            if (routeJob.PrinterTicketFormatLocale == PrinterTicketFormatLocale.Canada)
            {
                // The Canadian layout takes no terms and conditions and no route, so those
                // arguments are dropped on this path.
                PrintCanadaJobFromZebra(routeJob, loggedInUser, supplierSite, charges);
            }
            else
            {
                // The charges list is not passed to the US layout, which reads charges from the
                // route job itself.
                PrintUSJobFromZebra(routeJob, customerTsAndCs, driverTsAndCs, loggedInUser, route, supplierSite);
            }
        }

        /// <summary>
        /// Prints routeJob using Zebra SDK to a build in printer in Zebra devices.
        /// </summary>
        /// <param name="routeJob">A Route Job entity.</param>
        /// <param name="customerTsAndCs">Terms and conditions on customer signature.</param>
        /// <param name="driverTsAndCs">Terms and conditions on driver signature.</param>
        /// <param name="loggedInUser">Logged in user who is doing the printing.</param>
        /// <param name="route">Route which the routeJob belongs to.</param>
        /// <param name="supplierSite">Supplier site which the routeJob belongs to.</param>
        private static void PrintUSJobFromZebra(RouteJobEntity routeJob, string customerTsAndCs, string driverTsAndCs, SysUserEntity loggedInUser, CollectionRouteEntity route, SupplierSiteEntity supplierSite)
        {
            // Define Bluetooth connection and prepare printer
            BluetoothConnectionInsecure bluetoothConnection = null;
            // Reassigned several times: LinePrint for text, CPCL for each signature image, then
            // LinePrint again. Every instance wraps the same bluetoothConnection.
            IZebraPrinter printer = null;
            // Builds the formatted text that is written to the connection. It is separate from the
            // SDK printer instance and keeps its default width settings on this path.
            var printerFormatter = new ZebraPrinter();

            // The catch closes the connection and rethrows. On success the connection is closed
            // at the end of the try block.
            try
            {
                // Get driver name
                var driverName = string.Empty;
                // With no user, driverName stays empty and the "Driver:" and fallback "Driver
                // Name:" lines print with nothing after the label.
                if (loggedInUser != null)
                {
                    // C# concatenation treats a null part as empty and Trim removes the spare
                    // space, so a null Forename with Surname "Smith" gives "Smith".
                    driverName = (loggedInUser.Forename + " " + loggedInUser.Surname).Trim();
                }

                // Get printer MAC address
                var bluetoothPrinterDeviceAddress = GarvoTraConfigurationCollection.Instance.BluetoothPrinterDeviceAddress;

                // Establish connection to printer
                bluetoothConnection = new BluetoothConnectionInsecure(bluetoothPrinterDeviceAddress);
                // Open must run before the factory call, because GetInstance is given the live
                // connection.
                bluetoothConnection.Open();
                // Text is sent in line-print mode first. The language is only switched around the
                // signature images.
                printer = ZebraPrinterFactory.GetInstance(PrinterLanguage.LinePrint, bluetoothConnection);
                // Two blank lines feed paper before the header.
                printer.Connection.Write(printerFormatter.BlankLine(2));

                // Print header
                var supplierSiteCityTownZone = string.Empty;
                // Both header lines stay empty when supplierSite is null, which sends the header
                // check below to the fallback branch.
                var supplierSiteCountryPostCode = string.Empty;

                if (supplierSite != null)
                {
                    // Two different flag sets passed to CustomAddressBuilder produce the two
                    // address lines of the header.
                    supplierSiteCityTownZone = supplierSite.CustomAddressBuilder(false, true, true, false, false, false, false);
                    supplierSiteCountryPostCode = supplierSite.CustomAddressBuilder(false, false, false, false, true, true, true);
                }

                // All five values must be present to print the supplier header. If any one is null
                // or blank, the fixed fallback header prints instead.
                if (supplierSite != null && !string.IsNullOrWhiteSpace(supplierSite.SiteName) && !string.IsNullOrWhiteSpace(supplierSiteCityTownZone) &&
                    !string.IsNullOrWhiteSpace(supplierSiteCountryPostCode) && !string.IsNullOrWhiteSpace(supplierSite.TelNo))
                {
                    // Each header line is centred by the formatter, not padded by hand.
                    printer.Connection.Write(printerFormatter.CenterJustifyText(supplierSite.SiteName));
                    printer.Connection.Write(printerFormatter.CenterJustifyText(supplierSiteCityTownZone));
                    printer.Connection.Write(printerFormatter.CenterJustifyText(supplierSiteCountryPostCode));
                    printer.Connection.Write(printerFormatter.CenterJustifyText($"Phone: {supplierSite.TelNo}"));
                }
                else
                {
                    // Fixed fallback header text, used whenever the supplier site data is
                    // incomplete.
                    printer.Connection.Write(printerFormatter.CenterJustifyText($"{"Northfield Rubber Works Corp."}"));
                    printer.Connection.Write(printerFormatter.CenterJustifyText($"{"100 Example Ave"}"));
                    printer.Connection.Write(printerFormatter.CenterJustifyText($"{"Springfield, ST 00000"}"));
                    printer.Connection.Write(printerFormatter.CenterJustifyText($"{"Phone: (555) 010-0000"}"));
                }

                // LoggedInVehicle is read with no null check, so a logged-in vehicle must exist
                // before printing.
                printer.Connection.Write(printerFormatter.BlankLine());
                // Note that the "Truck#" label prints RegistrationNo and the "License Plate#"
                // label prints VehicleCode.
                printer.Connection.Write(printerFormatter.Text($"Truck# {ApplicationManager.Instance.LoggedInVehicle.RegistrationNo}"));
                printer.Connection.Write(printerFormatter.Text($"Truck License Plate# {ApplicationManager.Instance.LoggedInVehicle.VehicleCode}"));
                // PadLeft(25) right-aligns the helper part in a 25-character field. " Helper: Sam"
                // is 12 characters, so 13 spaces are put in front of it. Longer helper text is not
                // padded.
                printer.Connection.Write(printerFormatter.Text($"Driver: {driverName}" + $" Helper: {routeJob.CrewMembers}".PadLeft(25)));
                printer.Connection.Write(printerFormatter.BlankLine());

                // Print job details
                printer.Connection.Write(printerFormatter.Text($"Manifest/Work Order No: {routeJob.JobReference}"));
                // Both the route line here and the date line further down are left out when no
                // route is passed.
                if (route != null)
                {
                    // Route field not applicable to event-based workflows
                    printer.Connection.Write(printerFormatter.Text($"Route: {route.Description}"));
                }
                // Customer site lines use Text, not CenterJustifyText, so they print left-aligned.
                printer.Connection.Write(printerFormatter.Text($"Site: {routeJob.CustomerSiteName}"));
                // Generator Permit Number is still displayed as it will never be null
                printer.Connection.Write(printerFormatter.Text($"Generator #: {routeJob.GeneratorPermitNumber}"));   

                // Same flag sets as the supplier header, applied to the route job's own address
                // fields.
                var customerSiteCityTownZone = routeJob.CustomAddressBuilder(false, true, true, false, false, false, false);
                var customerSiteCountryPostCode = routeJob.CustomAddressBuilder(false, false, false, false, true, true, true);

                // Each address line is printed only when it is not blank, so a job without an
                // address gets no empty lines.
                if (!string.IsNullOrWhiteSpace(customerSiteCityTownZone))
                {
                    // First block is unlikely to be generated as no address line is print mandatory at customer site level
                    printer.Connection.Write(printerFormatter.Text($"{customerSiteCityTownZone}"));
                }

                // Printed independently of the line above, so it can appear without it.
                if (!string.IsNullOrWhiteSpace(customerSiteCountryPostCode))
                {
                    printer.Connection.Write(printerFormatter.Text($"{customerSiteCountryPostCode}"));
                }

                // Phone number doesn't appear on customer site entity, must be pulled from routejob level
                if (!string.IsNullOrWhiteSpace(routeJob.TelNo))
                {
                    // Printed only when a phone number is present.
                    printer.Connection.Write(printerFormatter.Text($"Phone #: {routeJob.TelNo}"));
                }

                // P.O Number field does not get populated in an event-based world, but the field in the footer should not be removed
                // Only a keyed in field by the driver should remove this field.
                printer.Connection.Write(printerFormatter.Text($"P.O: {routeJob.WorkPONumber}"));
                // The blank line is inside this check, so without a route the date block and its
                // spacing are both missing.
                if (route != null)
                {
                    printer.Connection.Write(printerFormatter.BlankLine());
                    // ToShortDateString follows the device's current culture, so the date format
                    // changes with the locale.
                    printer.Connection.Write(printerFormatter.Text($"Date: {route.RouteDate.ToShortDateString().Trim()}"));
                }

                // Print only if actual consumables were recorded
                if (routeJob.ActualConsumables?.Count > 0)
                {
                    // Print header
                    printer.Connection.Write(printerFormatter.BlankLine());
                    // The "?.Count > 0" checks above are false for both a null and an empty list,
                    // so this section needs at least one consumable.
                    printer.Connection.Write(printerFormatter.Text($"Parts"));
                    // The 38-dash rule is hard-coded here and in the other US sections.
                    printer.Connection.Write(printerFormatter.Text($"--------------------------------------"));

                    // Print each part
                    foreach (var p in routeJob.ActualConsumables)
                    {
                        // Each item is cast to ConsumableEntity to read its Name, so the list must
                        // only hold consumables or the cast throws.
                        printer.Connection.Write(printerFormatter.Text($"  {((ConsumableEntity)p).Name}"));
                        // Convert.ToDecimal brings the quantity to decimal so Format can give two
                        // decimals. 3 prints as "3.00".
                        printer.Connection.Write(printerFormatter.Text($"  Qty: {Format(Convert.ToDecimal(p.ActualQuantity))}"));
                    }
                }

                // Print only if actual charges and charge breakdowns were recorded
                if ((routeJob.ChargeBreakdowns?.Count > 0) ||
                    (routeJob.ActualCharges?.Count > 0))
                {
                    // Print header
                    printer.Connection.Write(printerFormatter.BlankLine());
                    // The header prints when either list has items, but only one of the two lists
                    // below is printed.
                    printer.Connection.Write(printerFormatter.Text($"Charges"));
                    printer.Connection.Write(printerFormatter.Text($"--------------------------------------"));

                    // Breakdowns come first. ActualCharges are used only when there are no
                    // breakdowns at all.
                    if (routeJob.ChargeBreakdowns?.Count > 0)
                    {
                        // Print each charge
                        foreach (var c in routeJob.ChargeBreakdowns.Where(x => x.Quantity > 0).OrderBy(x => x.Name).ThenBy(x => x.Description))
                        {
                            // Print name and description
                            printer.Connection.Write(printerFormatter.Text($"  {c.Name} - {c.Description}"));
                            // Example: Quantity 2, Rate 3.5, RateTypeDescription "each", Amount 7
                            // print as "  Qty: 2.00  Rate: 3.50 (each)  Total: 7.00". A blank rate
                            // type leaves out the part in brackets.
                            printer.Connection.Write(printerFormatter.Text($"  Qty: {Format(c.Quantity)}" +
                                $"  Rate: {Format(c.Rate)}{(string.IsNullOrWhiteSpace(c.RateTypeDescription) ? string.Empty : $" ({c.RateTypeDescription})")}" +
                                $"  Total: {Format(c.Amount)}"));
                        }

                        // Print totals
                        printer.Connection.Write(printerFormatter.BlankLine());
                        // The totals sum every breakdown, including zero-quantity ones that the
                        // loop above skipped. Amounts of 10.00 and 5.50 give "Subtotal: 15.50".
                        printer.Connection.Write(printerFormatter.Text($"  Subtotal: {Format(routeJob.ChargeBreakdowns.Sum(x => x.Amount))}"));
                        printer.Connection.Write(printerFormatter.Text($"  Taxes: {Format(routeJob.ChargeBreakdowns.Sum(x => x.TaxAmount))}"));
                        printer.Connection.Write(printerFormatter.Text($"  Surcharges: {Format(routeJob.ChargeBreakdowns.Sum(x => x.SurchargeAmount))}"));
                        // Total is the sum of each breakdown's TotalAmount. It is not worked out
                        // here from subtotal, taxes and surcharges.
                        printer.Connection.Write(printerFormatter.Text($"  Total: {Format(routeJob.ChargeBreakdowns.Sum(x => x.TotalAmount))}"));
                    }
                    else if (routeJob.ActualCharges?.Count > 0)
                    {
                        // Print each actual charge quantity (no rate calculations because these are job expected charges which can be added when charge breakdowns are null)
                        foreach (var c in routeJob.ActualCharges)
                        {
                            // Charges with no recorded quantity are skipped entirely, name
                            // included.
                            if (c.ActualQuantity.HasValue)
                            {
                                // Print name and quantity
                                printer.Connection.Write(printerFormatter.Text($"  {((ChargeEntity)c).Name}"));
                                // Each item is cast to ChargeEntity to read its Name, which
                                // requires every element to be a ChargeEntity.
                                printer.Connection.Write(printerFormatter.Text($"  Qty: {Format(c.ActualQuantity.Value)}"));
                            }
                        }
                    }
                }

                // Print only if received amount is greater than zero
                if (routeJob.TotalReceivedAmount > 0)
                {
                    // Print header
                    printer.Connection.Write(printerFormatter.BlankLine());
                    // The section depends on TotalReceivedAmount, not on Payments. A positive
                    // total with no payment records prints only the header and the total.
                    printer.Connection.Write(printerFormatter.Text($"Payments"));
                    printer.Connection.Write(printerFormatter.Text($"--------------------------------------"));

                    // Print each payment
                    if (routeJob.Payments?.Count > 0)
                    {
                        // Print each payment
                        foreach (var p in routeJob.Payments)
                        {
                            // The payment Amount prints with its default ToString, not through
                            // Format, so it may not show two decimals.
                            printer.Connection.Write(printerFormatter.Text($"  {p.Type} - {p.Amount} - {p.Details}"));
                        }
                    }

                    // Print totals
                    printer.Connection.Write(printerFormatter.Text($"  Total: {Format(routeJob.TotalReceivedAmount)}"));
                }

                #region Signature Related
                // Print customer signature if captured
                if (routeJob.IsCustomerSignatureCaptured)
                {
                    // A null terms string skips the terms block, but the signature block below
                    // still prints.
                    if (customerTsAndCs != null)
                    {
                        // HTML tags are stripped and entities decoded before the text goes to a
                        // plain-text printer. Reassigning the parameter only changes the local
                        // copy.
                        customerTsAndCs = FormatHTMLTsAndCs(customerTsAndCs);

                        printer.Connection.Write(printerFormatter.BlankLine());
                        // The whole terms text is written as one LeftJustifyText call. Any
                        // wrapping is left to the formatter.
                        printer.Connection.Write(printerFormatter.LeftJustifyText(customerTsAndCs));
                    }
                    
                    printer.Connection.Write(printerFormatter.BlankLine());
                    // CustomerSignatureName prints even when it is empty. Unlike the driver block,
                    // there is no fallback to another name.
                    printer.Connection.Write(printerFormatter.Text($"Customer/Generator Name: {routeJob.CustomerSignatureName}"));
                    printer.Connection.Write(printerFormatter.BlankLine());
                    // The date is the device clock at print time, not when the signature was
                    // captured.
                    printer.Connection.Write(printerFormatter.Text($"Date: {DateTime.Now.ToShortDateString()}"));
                    printer.Connection.Write(printerFormatter.Text($"Customer/Generator Signature:"));

                    // Create customer signature image
                    var customerImgBm = BitmapFactory.DecodeByteArray(routeJob.CustomerSignature, 0, routeJob.CustomerSignature.Length);
                    // The decoded signature is stretched to exactly 500 × 500 pixels whatever its
                    // aspect ratio, with filtering on. CustomerSignature must hold image bytes
                    // that BitmapFactory can decode.
                    var customerImg = Bitmap.CreateScaledBitmap(customerImgBm, 500, 500, true); 

                    // Prepare cpcl programming language
                    System.Threading.Thread.Sleep(200);
                    // After a 200 ms pause, a CPCL instance is created on the same open connection
                    // so PrintImage can be used. Line-print text cannot carry the bitmap.
                    printer = ZebraPrinterFactory.GetInstance(PrinterLanguage.Cpcl, bluetoothConnection);
                    // This fixed CPCL command block is sent as ASCII before the image.
                    printer.Connection.Write(Encoding.ASCII.GetBytes("! UTILITIES\r\nIN-MILLIMETERS\r\nSETFF 2 2\r\nPRINT\r\n"));

                    // Print image and clear cpcl buffer from active programming language
                    printer.PrintImage(ZebraImageFactory.GetImage(customerImg), 0, 0, customerImg.Width, customerImg.Height, false);
                    // Pauses again before going back to line-print mode.
                    System.Threading.Thread.Sleep(200);
                    // The printer variable is replaced so the text writes that follow go out in
                    // line-print mode again. Without this, later text would be sent through the
                    // CPCL instance.
                    printer = ZebraPrinterFactory.GetInstance(PrinterLanguage.LinePrint, bluetoothConnection);
                }

                // Print driver signature if captured
                if (routeJob.IsDriverSignatureCaptured)
                {
                    // Works like the customer block: the terms are optional, and the rest of the
                    // driver block prints either way.
                    if (driverTsAndCs != null)
                    {
                        // Strips tags and decodes entities in the same way as the customer terms.
                        driverTsAndCs = FormatHTMLTsAndCs(driverTsAndCs);

                        printer.Connection.Write(printerFormatter.BlankLine());
                        printer.Connection.Write(printerFormatter.LeftJustifyText(driverTsAndCs));
                    }

                    printer.Connection.Write(printerFormatter.BlankLine());
                    // Printed whether or not OperatorPermitNumber has a value.
                    printer.Connection.Write(printerFormatter.Text($"State Scrap/Waste Transporter Registration/Permit #: {routeJob.OperatorPermitNumber}"));

                    // If user doesn't enter driver name at signature level, print the name of the driver currently logged in
                    if (!string.IsNullOrWhiteSpace(routeJob.DriverSignatureName))
                    {
                        // The name typed at signing wins. If it is blank, the logged-in driver's
                        // name is printed instead.
                        printer.Connection.Write(printerFormatter.Text($"Driver Name: {routeJob.DriverSignatureName}"));
                    }
                    else
                    {
                        // This may be empty when no user is logged in.
                        printer.Connection.Write(printerFormatter.Text($"Driver Name: {driverName}"));
                    }

                    // Print DL# and DL State if registered on user
                    printer.Connection.Write(printerFormatter.BlankLine());

                    // Print driver license information from general use field if populated
                    if (loggedInUser != null && 
                        !string.IsNullOrWhiteSpace(loggedInUser.Information))
                    {
                        // The DL# and DL State should be in the second field as a comma separated string --> "ASDF1234, Ohio"
                        var driverInformationArray = loggedInUser.Information.Split(',');   // Probably not ideal, but this is the best way to have these two fields save into one column

                        // Split on a non-empty string always returns at least one element, so a
                        // length of 1 means there is no comma. Parts are not trimmed, so
                        // "ASDF1234, Ohio" prints "DL State:  Ohio" with the space kept, and any
                        // parts after the second are ignored.
                        if (driverInformationArray.Length == 1)
                        {
                            // Just print what's in the field
                            printer.Connection.Write(printerFormatter.Text($"DL#: {driverInformationArray[0]}"));
                        }
                        else if (driverInformationArray.Length > 1)
                        {
                            // Print both fields with their ostensible labels
                            printer.Connection.Write(printerFormatter.Text($"DL#: {driverInformationArray[0]}"));   // Always the first element
                            // Only the first two parts are used.
                            printer.Connection.Write(printerFormatter.Text($"DL State: {driverInformationArray[1]}")); // Always the second element
                        }
                    }
                    
                    // The date is again taken at print time.
                    printer.Connection.Write(printerFormatter.Text($"Date: {DateTime.Now.ToShortDateString()}"));
                    // The label is printed in line-print mode before switching to CPCL for the
                    // image.
                    printer.Connection.Write(printerFormatter.Text($"Driver Signature:"));

                    // Create driver signature image
                    var driverImgBm = BitmapFactory.DecodeByteArray(routeJob.DriverSignature, 0, routeJob.DriverSignature.Length);
                    // DriverSignature must hold decodable image bytes. It is stretched to 500 ×
                    // 500 like the customer image.
                    var driverImg = Bitmap.CreateScaledBitmap(driverImgBm, 500, 500, true);

                    // Prepare cpcl programming language
                    System.Threading.Thread.Sleep(200);
                    // The same pause, CPCL switch and command block as for the customer signature.
                    printer = ZebraPrinterFactory.GetInstance(PrinterLanguage.Cpcl, bluetoothConnection);
                    printer.Connection.Write(Encoding.ASCII.GetBytes("! UTILITIES\r\nIN-MILLIMETERS\r\nSETFF 2 2\r\nPRINT\r\n"));

                    // Print image and clear cpcl buffer from active programming language
                    printer.PrintImage(ZebraImageFactory.GetImage(driverImg), 0, 0, driverImg.Width, driverImg.Height, false);
                    // Pauses before returning to line-print mode.
                    System.Threading.Thread.Sleep(200);
                    // Switches back to line-print mode so the trailing blank lines go out as text.
                    printer = ZebraPrinterFactory.GetInstance(PrinterLanguage.LinePrint, bluetoothConnection);
                }
                #endregion

                // Add some more new lines to scroll past the cut/tear zone
                printer.Connection.Write(printerFormatter.BlankLine(2));

                // Close bluetooth connection so that the app won't crash due to "already connected"
                bluetoothConnection.Close();
            }
            catch (Exception)
            {
                // The "?." is needed because the exception may come before the connection is
                // created, for example while reading the configured address.
                bluetoothConnection?.Close();
                // A bare throw keeps the original exception and its stack trace for the caller.
                throw;
            }
        }

        /// <summary>
        /// Prints the Canadian tire-collection form. It follows the same connection flow as the US
        /// layout, but the header is fixed text and charges are grouped into fixed-width tables.
        /// </summary>
        private static void PrintCanadaJobFromZebra(RouteJobEntity routeJob, SysUserEntity loggedInUser, SupplierSiteEntity supplierSite, List<ChargeEntity> charges)
        {
            // Stays null until the configured address has been read, which is why the catch block
            // uses "?.".
            BluetoothConnectionInsecure bluetoothConnection = null;
            // Swapped between LinePrint and CPCL instances on the same connection around each
            // signature image.
            IZebraPrinter printer = null;
            // A separate formatter instance, so the width settings below apply only to this
            // layout.
            var printerFormatter = new ZebraPrinter();

            // Hard-coded printer width & character per inch 
            printerFormatter.PrinterWidth = 3.80m; 
            // Both settings are made before any formatter call, so every line of this form is
            // built with them.
            printerFormatter.CPI = 17;

            // Any failure from here on closes the connection in the catch block and is rethrown.
            try
            {
                // Falls back to empty when no user is passed. It is used only for the driver name
                // line.
                string driverName = string.Empty;

                // Built the same way as in the US layout: a null part counts as empty and the
                // result is trimmed.
                if (loggedInUser != null)
                {
                    driverName = (loggedInUser.Forename + " " + loggedInUser.Surname).Trim();
                }

                // Print header/truck layout for bill of lading
                // Get printer MAC address
                var bluetoothPrinterDeviceAddress = GarvoTraConfigurationCollection.Instance.BluetoothPrinterDeviceAddress;

                // Establish connection to printer
                bluetoothConnection = new BluetoothConnectionInsecure(bluetoothPrinterDeviceAddress);
                // The connection must be open before the factory wraps it.
                bluetoothConnection.Open();
                // The form starts in line-print mode.
                printer = ZebraPrinterFactory.GetInstance(PrinterLanguage.LinePrint, bluetoothConnection);
                // Two blank lines feed paper before the header.
                printer.Connection.Write(printerFormatter.BlankLine(2));

                // Print header
                var supplierSiteCityTownZone = string.Empty;
                // These two values are computed but the header below prints fixed text only.
                var supplierSiteCountryPostCode = string.Empty;

                // Only the address lines are built from the supplier site. Nothing else is read
                // from it.
                if (supplierSite != null)
                {
                    supplierSiteCityTownZone = supplierSite.CustomAddressBuilder(false, true, true, false, false, false, false);
                    supplierSiteCountryPostCode = supplierSite.CustomAddressBuilder(false, false, false, false, true, true, true);
                }

                // Fixed header lines, each centred by the formatter.
                printer.Connection.Write(printerFormatter.CenterJustifyText($"{"Alberta Recycling Management Authority"}"));
                printer.Connection.Write(printerFormatter.CenterJustifyText($"{"P.O. Box 189, Edmonton,"}"));
                printer.Connection.Write(printerFormatter.CenterJustifyText($"{"Alberta T5J2J1"}"));
                printer.Connection.Write(printerFormatter.CenterJustifyText($"{"Toll Free: 1-888-999-8762"}"));
                printer.Connection.Write(printerFormatter.CenterJustifyText($"{"Website: www.albertarecycling.ca"}"));
                printer.Connection.Write(printerFormatter.CenterJustifyText($"{"Email: tires@albertarecycling.ca"}"));
                // A blank line separates the contact block from the instruction line.
                printer.Connection.Write(printerFormatter.BlankLine());
                // Centred like the other header lines.
                printer.Connection.Write(printerFormatter.CenterJustifyText($"{"To arrange tire collection, contact Tire Collector/Hauler below."}"));

                // Print job details
                var customerSiteCityTownZone = string.IsNullOrWhiteSpace(routeJob.JobReference) ? string.Empty : "L" + routeJob.JobReference.Substring(Math.Max(0, routeJob.JobReference.Length - 6));
                // A blank line separates the header from the form title.
                printer.Connection.Write(printerFormatter.BlankLine());
                // The "NRW:" part is padded on the left to 25 characters. "NRW: L012345" is 12
                // characters, so 13 spaces sit between it and the title.
                printer.Connection.Write(printerFormatter.LeftJustifyText($"{$"TIRE COLLECTION FORM" + $"NRW: {customerSiteCityTownZone}".PadLeft(25)}"));
                printer.Connection.Write(printerFormatter.BlankLine());
                // Fixed form text, left-aligned through Text.
                printer.Connection.Write(printerFormatter.Text($"{"ELIGIBLE SCRAP TIRES COLLECTED AND DELIVERED TO AUTHORIZED"}"));
                // The second line of the same fixed text.
                printer.Connection.Write(printerFormatter.Text($"{"COLLECTION OR PROCESSOR SITE"}"));
                // Blank lines around the centred 50-dash rule.
                printer.Connection.Write(printerFormatter.BlankLine());
                // The rule is centred by the formatter.
                printer.Connection.Write(printerFormatter.CenterJustifyText($"{"--------------------------------------------------"}"));
                // The spacing below is fixed.
                printer.Connection.Write(printerFormatter.BlankLine());
                // The scale ticket number is left blank for writing in by hand.
                printer.Connection.Write(printerFormatter.Text($"{$" Scale Ticket #: "}"));
                // A blank line comes before the charge tables.
                printer.Connection.Write(printerFormatter.BlankLine());

                // Starts at 0, not null, so the total row always shows a number.
                decimal? totalTotalQuantity = 0;
                // The guard and the loop below both read ActualCharges.
                if (routeJob.ActualCharges?.Count > 0)
                {
                    // Seperate charges from the ActualCharges list into their respective categories
                    var categorizedCharges = new List<PrintMetadata>();
                    // Every charge is filed under exactly one key. The tables are printed later by
                    // group, so the printed order can differ from the list order.
                    foreach (var routeJobCharge in routeJob.ActualCharges)
                    {
                        // Each element is cast to ChargeEntity for its Name. The name must be
                        // non-null because ToUpper is called on it.
                        string chargeName = ((ChargeEntity)routeJobCharge).Name;
                        // Kept nullable. A missing quantity still makes a table, which shows "0".
                        decimal? quantity = routeJobCharge.ActualQuantity;

                        // The checks run in order and the first match wins. Matching is
                        // case-insensitive through ToUpper, so "plt 16in" goes to the PTL group,
                        // and a name containing both "MT" and "OTR" goes to the MT group.
                        if (chargeName.ToUpper().Contains(PTLSizeDescription) || chargeName.ToUpper().Contains(PLTSizeDescription))
                        {
                            // Tire type PTL
                            categorizedCharges.Add(new PrintMetadata(PTLSizeDescription, Tuple.Create(chargeName, quantity)));
                        }
                        else if (chargeName.ToUpper().Contains(MTSizeDescription))
                        {
                            // Tire type MT
                            categorizedCharges.Add(new PrintMetadata(MTSizeDescription, Tuple.Create(chargeName, quantity)));
                        }
                        else if (chargeName.ToUpper().Contains(OTRSizeDescription) || chargeName.ToUpper().Contains(OffRoadSizeDescription))
                        {
                            // Tire type OTR
                            categorizedCharges.Add(new PrintMetadata(OTRSizeDescription, Tuple.Create(chargeName, quantity)));
                        }
                        else
                        {
                            // All other charges that don't have a strict requirement to be printed to the ticket
                            categorizedCharges.Add(new PrintMetadata($"{chargeName.Replace(" ", "")}{((ChargeEntity)routeJobCharge).ChargeId}", Tuple.Create(chargeName, quantity)));
                        }

                        // A null quantity adds 0. Quantities 4, null and 2 give a total of 6.
                        totalTotalQuantity += quantity.HasValue ? quantity.Value : default;
                    }

                    // Print PTL tires, MT Tires, OTR Tires, Other charges if there are job charges
                    categorizedCharges.Where(x => x.Key == PTLSizeDescription).ToList().ForEach(ptlTuple =>
                    {
                        // Each PTL charge gets its own table, titled with the charge name and
                        // followed by one fixed description line. Where keeps the original order
                        // within the group.
                        PrintTableHeader(printer, printerFormatter, ptlTuple.Metadata.Item1, Tuple.Create("PLT Rim diameter up to 19.5in (50 cm)", string.Empty, string.Empty));
                        // The row shows only that charge's own quantity.
                        PrintTableBody(printer, printerFormatter, ptlTuple.Metadata.Item2);
                    });

                    // MT charges print after every PTL table, one table per charge.
                    categorizedCharges.Where(x => x.Key == MTSizeDescription).ToList().ForEach(mtlTuple =>
                    {
                        // One fixed description line under the charge name.
                        PrintTableHeader(printer, printerFormatter, mtlTuple.Metadata.Item1, Tuple.Create("MT Rim Diameter more than 19.5in (50 cm)", string.Empty, string.Empty));
                        PrintTableBody(printer, printerFormatter, mtlTuple.Metadata.Item2);
                    });

                    // OTR charges print after the MT tables.
                    categorizedCharges.Where(x => x.Key == OTRSizeDescription).ToList().ForEach(otrTuple =>
                    {
                        // All three description lines are filled here, so the OTR header is the
                        // tallest.
                        PrintTableHeader(printer, printerFormatter, otrTuple.Metadata.Item1, Tuple.Create("OTR small, medium and large", "Rim diameter from 8in (20cm) to 39in (99cm)", "Includes Agricultural Tires"));
                        // The body row is the same as for the other groups.
                        PrintTableBody(printer, printerFormatter, otrTuple.Metadata.Item2);
                    });

                    // Print all other tires that don't fall into any of the categories (Other and OtherMining)
                    categorizedCharges.Where(x => x.Key != OTRSizeDescription &&
                                                  x.Key != MTSizeDescription &&
                                                  x.Key != PTLSizeDescription).ToList().ForEach(other =>
                                                  {
                                                      // Other charges have keys built from their name
                                                      // without spaces plus their ChargeId (for example
                                                      // "RimFee7"). These never equal the three category
                                                      // keys, so each prints last with no description
                                                      // lines. A whitespace-only name makes the header
                                                      // print nothing, but the body row still prints.
                                                      PrintTableHeader(printer, printerFormatter, other.Metadata.Item1, Tuple.Create(string.Empty, string.Empty, string.Empty));
                                                      PrintTableBody(printer, printerFormatter, other.Metadata.Item2);
                                                  });

                    // Print totals
                    PrintTableHeader(printer, printerFormatter, "Total", new Tuple<string, string, string>(string.Empty, string.Empty, string.Empty));
                    // The total row uses the summed quantity of every charge in every group.
                    PrintTableBody(printer, printerFormatter, totalTotalQuantity);
                }

                // The zone and everything after it print even when there are no charges.
                printer.Connection.Write(printerFormatter.BlankLine());
                // TicketZone prints as stored.
                printer.Connection.Write(printerFormatter.Text($"  Zone: {routeJob.TicketZone}"));

                // A blank line comes before the registrant section.
                printer.Connection.Write(printerFormatter.BlankLine());
                // Section heading followed by a 38-dash rule.
                printer.Connection.Write(printerFormatter.Text($"{$"REGISTRANT INFORMATION (Collected From):"}"));
                printer.Connection.Write(printerFormatter.Text($"{"--------------------------------------"}"));
                // Each of these strings is longer than 10 characters, so PadLeft(10) returns it
                // unchanged and the lines print without indent.
                printer.Connection.Write(printerFormatter.Text($"{$"All tires suppliers are required to be registered with Alberta".PadLeft(10)}"));     
                printer.Connection.Write(printerFormatter.Text($"{$"Recycling as defined in the Alberta Tire Recycler Bylaws. As well".PadLeft(10)}"));    
                printer.Connection.Write(printerFormatter.Text($"{$"as landfills, Fleets and Dismantlers".PadLeft(10)}"));    
                printer.Connection.Write(printerFormatter.BlankLine());
                // CustomerSiteName is used as the registrant company name.
                printer.Connection.Write(printerFormatter.Text($"  Company Name: {routeJob.CustomerSiteName}"));
                printer.Connection.Write(printerFormatter.Text($"  Registration #: {routeJob.OperatorPermitNumber}"));
                // Only AddressLine1 is printed as the street.
                printer.Connection.Write(printerFormatter.Text($"  Street Address: {routeJob.AddressLine1}"));
                // "City:" is padded on the left to 25 characters and joined to the phone line, so
                // a short city name is pushed right.
                printer.Connection.Write(printerFormatter.Text($"  Phone #: {routeJob.ContactPhone}" + $"City: {routeJob.AddressLine4}".PadLeft(25)));
                // The pick-up date is the device date at print time.
                printer.Connection.Write(printerFormatter.Text($"  Date Picked Up: {DateTime.Now.ToShortDateString()}"));
                // Name, label and image print only when a customer signature was captured.
                if (routeJob.IsCustomerSignatureCaptured)
                {
                    printer.Connection.Write(printerFormatter.Text($"  Customer Name: {routeJob.CustomerSignatureName}"));
                    printer.Connection.Write(printerFormatter.Text($"  Customer Signature:"));
                    // Create customer signature image
                    var customerImgBm = BitmapFactory.DecodeByteArray(routeJob.CustomerSignature, 0, routeJob.CustomerSignature.Length);
                    // Scaled through TakePhotoHelper here, while the US layout and the disposal
                    // signatures use Bitmap.CreateScaledBitmap.
                    var customerImg = TakePhotoHelper.ScaleBitmap(customerImgBm, 500, 500);

                    // Prepare cpcl programming language
                    System.Threading.Thread.Sleep(200);
                    // The same 200 ms pause and CPCL switch as the US layout, on the open
                    // connection.
                    printer = ZebraPrinterFactory.GetInstance(PrinterLanguage.Cpcl, bluetoothConnection);
                    // The image after this command block prints at x offset 50, while the US
                    // layout and the disposal images use 0.
                    printer.Connection.Write(Encoding.ASCII.GetBytes("! UTILITIES\r\nIN-MILLIMETERS\r\nSETFF 2 2\r\nPRINT\r\n"));

                    // Print image and clear cpcl buffer from active programming language
                    printer.PrintImage(ZebraImageFactory.GetImage(customerImg), 50, 0, customerImg.Width, customerImg.Height, false);
                    // Pauses before going back to line-print mode.
                    System.Threading.Thread.Sleep(200);
                    // Restores line-print mode for the hauler section.
                    printer = ZebraPrinterFactory.GetInstance(PrinterLanguage.LinePrint, bluetoothConnection);
                }

                // A blank line comes before the hauler section.
                printer.Connection.Write(printerFormatter.BlankLine());
                // Hauler section heading followed by its rule.
                printer.Connection.Write(printerFormatter.Text($"{$"TIRE COLLECTOR/HAULER"}"));
                printer.Connection.Write(printerFormatter.Text($"{"--------------------------------------"}"));
                // Date Received is also the device date at print time.
                printer.Connection.Write(printerFormatter.Text($"  Date Received: {DateTime.Now.ToShortDateString()}"));
                // Fixed recycler and hauler details, not read from any entity.
                printer.Connection.Write(printerFormatter.Text($"{$"  RECYCLER COMPANY NAME: Northfield Rubber Works Corp."}")); 
                printer.Connection.Write(printerFormatter.Text($"{$"  RECYCLER PHONE NUMBER: 555-010-0001 & 555-010-0002"}")); 
                printer.Connection.Write(printerFormatter.Text($"{$"  HAULER COMPANY NAME: NRW"}"));
                // The driver lines print only with a captured signature. Without one, the hauler
                // section ends after the fixed lines.
                if (routeJob.IsDriverSignatureCaptured)
                {
                    // As in the US layout, the typed signature name wins over the logged-in
                    // driver's name.
                    if (!string.IsNullOrWhiteSpace(routeJob.DriverSignatureName))
                    {
                        // Indented by two spaces like the other hauler lines.
                        printer.Connection.Write(printerFormatter.Text($"  Driver Name: {routeJob.DriverSignatureName}"));
                    }
                    else
                    {
                        // May be empty when no user was passed.
                        printer.Connection.Write(printerFormatter.Text($"  Driver Name: {driverName}"));
                    }

                    // The label is printed in line-print mode before the image.
                    printer.Connection.Write(printerFormatter.Text($"  Driver Signature:"));
                    // Create driver signature image
                    var driverImgBm = BitmapFactory.DecodeByteArray(routeJob.DriverSignature, 0, routeJob.DriverSignature.Length);
                    // Scaled through the same helper as the customer signature.
                    var driverImg = TakePhotoHelper.ScaleBitmap(driverImgBm, 500, 500);

                    // Prepare cpcl programming language
                    System.Threading.Thread.Sleep(200);
                    // The same switch to CPCL for the driver image.
                    printer = ZebraPrinterFactory.GetInstance(PrinterLanguage.Cpcl, bluetoothConnection);
                    printer.Connection.Write(Encoding.ASCII.GetBytes("! UTILITIES\r\nIN-MILLIMETERS\r\nSETFF 2 2\r\nPRINT\r\n"));

                    // Print image and clear cpcl buffer from active programming language
                    printer.PrintImage(ZebraImageFactory.GetImage(driverImg), 50, 0, driverImg.Width, driverImg.Height, false);
                    // Pauses before going back to line-print mode.
                    System.Threading.Thread.Sleep(200);
                    // Back to line-print mode for the disposal sections.
                    printer = ZebraPrinterFactory.GetInstance(PrinterLanguage.LinePrint, bluetoothConnection);
                }

                // A blank line comes before the optional disposals block.
                printer.Connection.Write(printerFormatter.BlankLine());
                // This block prints only when there are disposals. The fixed "TIRES DELIVERED TO"
                // block below prints in every case.
                if(routeJob.Disposals?.Count > 0)
                {
                    // Heading for the recorded disposals.
                    printer.Connection.Write(printerFormatter.Text($"{$"TIRES DELIVERED TO"}"));
                    printer.Connection.Write(printerFormatter.Text($"{"--------------------------------------"}"));
                    // Each disposal gets a site line, a date line and an optional signature.
                    foreach (var disposal in routeJob.Disposals)
                    {
                        // SiteName prints as stored.
                        printer.Connection.Write(printerFormatter.Text($"  REGISTERED COLLECTION SITE: {disposal.SiteName}"));
                        // Date.Value requires every disposal to have a date. A null date throws
                        // InvalidOperationException, which goes to the catch block.
                        printer.Connection.Write(printerFormatter.Text($"  Date: {disposal.Date.Value.ToShortDateString()}"));
                        // A null or empty signature skips the label and the image, and the extra
                        // blank line below is skipped with them.
                        if(disposal.Signature?.Count() > 0)
                        {
                            // The label is printed in line-print mode before switching to CPCL.
                            printer.Connection.Write(printerFormatter.Text($"  Signature:"));
                            // Create disposal signature image
                            var disposalImgBm = BitmapFactory.DecodeByteArray(disposal.Signature, 0, disposal.Signature.Length);
                            // Stretched to exactly 500 × 500 with CreateScaledBitmap, as in the US
                            // layout.
                            var disposalImg = Bitmap.CreateScaledBitmap(disposalImgBm, 500, 500, true);

                            // Prepare cpcl programming language
                            System.Threading.Thread.Sleep(200);
                            // Switches to CPCL in the same way as the other images.
                            printer = ZebraPrinterFactory.GetInstance(PrinterLanguage.Cpcl, bluetoothConnection);
                            printer.Connection.Write(Encoding.ASCII.GetBytes("! UTILITIES\r\nIN-MILLIMETERS\r\nSETFF 2 2\r\nPRINT\r\n"));

                            // Print image and clear cpcl buffer from active programming language
                            printer.PrintImage(ZebraImageFactory.GetImage(disposalImg), 0, 0, disposalImg.Width, disposalImg.Height, false);
                            // Pauses before going back to line-print mode.
                            System.Threading.Thread.Sleep(200);
                            // Restores line-print mode before the next disposal or the fixed
                            // block.
                            printer = ZebraPrinterFactory.GetInstance(PrinterLanguage.LinePrint, bluetoothConnection);
                            // The blank line follows the image only, so disposals without a
                            // signature print with no gap between them.
                            printer.Connection.Write(printerFormatter.BlankLine());
                        }
                        
                    }
                }

                // Fixed delivery block with blank labels for writing in by hand.
                printer.Connection.Write(printerFormatter.Text($"{$"TIRES DELIVERED TO: "}"));
                // The same 38-dash rule as the other sections.
                printer.Connection.Write(printerFormatter.Text($"{"--------------------------------------"}"));
                // The site name here is fixed text.
                printer.Connection.Write(printerFormatter.Text($"{$"REGISTERED COLLECTION/PROCESSOR SITE: NRW "}"));
                // The received date is the device date at print time.
                printer.Connection.Write(printerFormatter.Text($"{$"DATE RECEIVED: {DateTime.Now.ToShortDateString()}"}"));
                // The signature and comments lines are left blank for writing in by hand.
                printer.Connection.Write(printerFormatter.Text($"{$"AUTHORIZED SIGNATURE: "}"));
                printer.Connection.Write(printerFormatter.Text($"{$"COMMENTS: "}"));

                // Add some more new lines to scroll past the cut/tear zone
                printer.Connection.Write(printerFormatter.BlankLine(2));

                // Close bluetooth connection so that the app won't crash due to "already connected"
                bluetoothConnection.Close();
            }
            catch (Exception)
            {
                // The "?." covers failures that happen before the connection exists.
                bluetoothConnection?.Close();
                // A bare throw rethrows the original exception to the caller after the connection
                // is closed.
                throw;
            }
        }

        /// <summary>
        /// Prints a table title, up to three description lines, and a ruled column header row.
        /// PrintTableBody is expected to follow with the data row.
        /// </summary>
        private static void PrintTableHeader(IZebraPrinter printer, ZebraPrinter printerFormatter, string title, Tuple<string, string, string> sizeDescriptions)
        {
            // If the printer, its connection or the formatter is missing, or the title is blank,
            // nothing at all is printed. sizeDescriptions itself must not be null.
            if (printer?.Connection != null && printerFormatter != null && !string.IsNullOrWhiteSpace(title))
            {
                // Titles are upper-cased, so the charge name prints in capitals.
                printer.Connection.Write(printerFormatter.Text($"{title.ToUpper()}"));
                // Each description line is optional. Empty strings are how callers ask for fewer
                // lines.
                if (!string.IsNullOrWhiteSpace(sizeDescriptions.Item1))
                {
                    printer.Connection.Write(printerFormatter.Text($"{sizeDescriptions.Item1.ToUpper()}"));
                }

                // The second description line is printed only when it is not blank.
                if (!string.IsNullOrWhiteSpace(sizeDescriptions.Item2))
                {
                    printer.Connection.Write(printerFormatter.Text($"{sizeDescriptions.Item2.ToUpper()}"));
                }

                // Only the OTR header fills this third line.
                if (!string.IsNullOrWhiteSpace(sizeDescriptions.Item3))
                {
                    printer.Connection.Write(printerFormatter.Text($"{sizeDescriptions.Item3.ToUpper()}"));
                }

                // Rule above the column header.
                printer.Connection.Write(printerFormatter.Text(FormatTableSeparator("-")));
                // Each header is centred in a 16-character cell: "# Of Tires" gets 3 spaces on
                // each side, and "Load Weight" gets 2 before and 3 after. With the bars the row is
                // 52 characters wide.
                printer.Connection.Write(printerFormatter.Text($"|{PadBoth("# Of Tires", WhiteSpaceTableBuffer)}|{PadBoth("% Of Tires", WhiteSpaceTableBuffer)}|{PadBoth("Load Weight", WhiteSpaceTableBuffer)}|"));
                // Rule below the column header.
                printer.Connection.Write(printerFormatter.Text(FormatTableSeparator("-")));
            }
        }

        /// <summary>
        /// Repeats the given separator 52 times to match the row width. With a separator longer
        /// than one character the rule would be longer than the rows.
        /// </summary>
        private static string FormatTableSeparator(string separator)
        {
            // Enumerable is the System.Linq alias declared in the usings.
            return string.Concat(Enumerable.Repeat<string>(separator, 52));
        }

        /// <summary>
        /// Centres source in a field of the given length, with any odd extra space going to the
        /// right.
        /// </summary>
        private static string PadBoth(string source, int length)
        {
            // This goes negative when source is longer than the cell.
            var spaces = length - source.Length;
            var padLeft = (spaces / 2) + source.Length;
            // For "Load Weight" (11) in 16: spaces = 5, padLeft = 2 + 11 = 13, so 2 spaces go in
            // front and PadRight adds 3 more. Text longer than the cell is returned unchanged and
            // widens that row.
            return source.PadLeft(padLeft).PadRight(length);
        }

        /// <summary>
        /// Prints one table row with the tire count in the first cell and the other two cells left
        /// empty, then a closing rule. Unlike PrintTableHeader, it has no null checks.
        /// </summary>
        private static void PrintTableBody(IZebraPrinter printer, ZebraPrinter printerFormatter, decimal? numOfTires)
        {
            // Print data
            printer.Connection.Write(printerFormatter.Text($"|{PadBoth(numOfTires?.ToString() ?? "0", WhiteSpaceTableBuffer)}|{PadBoth(string.Empty, WhiteSpaceTableBuffer)}|{PadBoth(string.Empty, WhiteSpaceTableBuffer)}|"));
            // The closing rule after each row.
            printer.Connection.Write(printerFormatter.Text(FormatTableSeparator("-")));
        }

        /// <summary>
        /// Gives two decimal places with rounding: 3.456 gives "3.46" and 5 gives "5.00".
        /// string.Format uses the current culture, so the decimal separator can be a comma.
        /// </summary>
        private static string Format(decimal amount)
        {
            // The custom format string "0.00" always shows two digits after the separator.
            return string.Format("{0:0.00}", amount);
        }

        /// <summary>
        /// Turns HTML terms text into plain text for the printer.
        /// </summary>
        private static string FormatHTMLTsAndCs(string tsAndCs)
        {
            // The lazy pattern removes each tag on its own, and entities are decoded afterwards:
            // "<p>A &amp; B</p>" becomes "A & B". Because entities are decoded after stripping, an
            // encoded tag such as "&lt;b&gt;" prints as "<b>". The dot does not match newlines, so
            // a tag split across lines is not removed.
            return WebUtility.HtmlDecode(Regex.Replace(tsAndCs, "<.*?>", string.Empty));
        }
    }
}
