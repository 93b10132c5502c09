/*
 * Builds the list of lines to print on a job ticket from a JobEntity. GetPrinterLines uses the
 * job's custom ticket template when it has at least one line, and otherwise a fixed default
 * layout. It then pads the result with blank lines and sorts it by LineNumber. In custom lines,
 * each ##Name## token is replaced with the value of the JobEntity property of that name, looked up
 * by reflection. Both builders catch exceptions, broadcast a notification through the given
 * IBroadcaster, and return the lines built before the failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Broadcast.Notification;
using SYNOLIO.Mobile.GarvoTra.Client.Resources;
using SYNOLIO.Mobile.GarvoTra.Client.Util;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.Util
{
    public class JobTicketPrintHelper
    {
        /// <summary>
        /// Returns the ticket sorted by LineNumber, with at least the seven padding lines even if
        /// the chosen builder returned nothing. The job must not be null, because nothing here
        /// catches an exception from reading job.CustomJobTicket.
        /// </summary>
        public static List<PrinterLine> GetPrinterLines(JobEntity job, IBroadcaster broadcaster)
        {
            // This initial list is discarded and replaced by the chosen builder's list, and the
            // padding lines are then appended to that list.
            var printerLines = new List<PrinterLine>();

            // A CustomJobTicket that is empty but not null still falls back to the default layout.
            if (job.CustomJobTicket != null && job.CustomJobTicket.Count > 0)
                printerLines = GetCustomPrinterLines(job, broadcaster);
            else
                printerLines = GetDefaultPrinterLines(job, broadcaster);

            //Add 2 blank lines at the start of the ticket
            for (int i = 0; i < 2; i++)
            {
                // These lines are appended after the content, but LineNumber 0 sorts them ahead of
                // the default lines, which start at 1. Custom lines numbered 0 were added first,
                // so the stable sort keeps them before the padding.
                printerLines.Add(new PrinterLine
                {
                    LineNumber = 0,
                    TextSize = PrintTextSizeEnum.Small
                });
            }

            //Add 5 blank lines at the end to make sure the ticket prints fully (comes out the printer) before it is torn off
            for (int i = 0; i < 5; i++)
            {
                // int.MaxValue sorts these after every other line. A custom line also numbered
                // int.MaxValue still comes before them because it was added earlier.
                printerLines.Add(new PrinterLine
                {
                    LineNumber = int.MaxValue,
                    TextSize = PrintTextSizeEnum.Small
                });
            }

            return printerLines.OrderBy(x => x.LineNumber).ToList();
        }

        /// <summary>
        /// Copies each template line's number and text size unchanged and substitutes tokens in its
        /// text. Line order is decided later by the sort in GetPrinterLines, not here.
        /// </summary>
        private static List<PrinterLine> GetCustomPrinterLines(JobEntity job, IBroadcaster broadcaster)
        {
            var printerLines = new List<PrinterLine>();

            try
            {
                foreach (var ticketLine in job.CustomJobTicket)
                {
                    var lineText = ticketLine.TextToPrint;

                    // Null or whitespace text becomes an empty line that still keeps its number
                    // and text size, so the template can use it as a spacer.
                    if (string.IsNullOrWhiteSpace(lineText))
                    {
                        lineText = string.Empty;
                    }
                    else
                    {
                        //Attempt to replace any properties defined like ##PropertyName## with the value from the JobEntity
                        var regexMatches = Regex.Matches(lineText, @"##(\w+)##");
                        // The pattern needs word characters between two pairs of hashes, so
                        // "Ticket: ##TicketNo##" gives the single match "##TicketNo##", while
                        // "####" or "##Ticket No##" give none. Matches are collected from the text
                        // before any replacement is made.
                        if (regexMatches.Count > 0)
                        {
                            foreach (Match match in regexMatches)
                            {
                                // Removing every "##" leaves the bare name, for example
                                // "TicketNo". GetProperty with only a name finds public properties
                                // by exact, case-sensitive name.
                                var propertyName = match.Value.Replace("##", "");
                                var propertyValue = string.Empty;

                                try
                                {
                                    //Find the property on the JobEntity
                                    var property = job.GetType().GetProperty(propertyName);
                                    if (property != null)
                                    {
                                        //We found the property, get the value
                                        var value = property.GetValue(job, null);
                                        // A property whose value is null prints as nothing rather
                                        // than as a placeholder.
                                        if (value != null)
                                        {
                                            //We found he value, convert to a string
                                            propertyValue = value.ToString();
                                        }
                                        else
                                        {
                                            //Unable to find a value for this property, set to the string empty
                                            propertyValue = string.Empty;
                                        }
                                    }
                                    else
                                    {
                                        // An unknown name is written into the printed text, so a
                                        // mistyped token shows up on the ticket itself.
                                        propertyValue = "Unknown property - " + match.Value;
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // An exception from reading the property is turned into text
                                    // for this token only, so the rest of the line and the ticket
                                    // still print.
                                    propertyValue = string.Format("Error converting value {0}. Error: {1}", match.Value, ex.Message);
                                }

                                // Replace swaps every occurrence of the token in the line. If a
                                // token appears twice, the first pass replaces both, and the
                                // second match then finds nothing left to replace.
                                lineText = lineText.Replace(match.Value, propertyValue);
                            }
                        }
                    }

                    // LineNumber and TextSize are taken from the template without checking them.
                    printerLines.Add(new PrinterLine
                    {
                        LineNumber = ticketLine.LineNumber,
                        TextSize = ticketLine.TextSize,
                        TextToPrint = lineText,
                    });
                }
            }
            catch (Exception ex)
            {
                // Lines added before the exception are kept. For example, if the third template
                // line throws, the two lines already built are returned and padded.
                broadcaster.Broadcast(new NotificationMessage("Exception in JobTicketPrintHelper.GetCustomPrinterLines", ex, null));
            }

            return printerLines;
        }

        /// <summary>
        /// Numbers lines from 1 in the order they are added, using post-increment. A skipped
        /// optional line does not use up a number, so the numbering has no gaps.
        /// </summary>
        private static List<PrinterLine> GetDefaultPrinterLines(JobEntity job, IBroadcaster broadcaster)
        {
            var printerLines = new List<PrinterLine>();
            int lineNumber = 1;

            try
            {
                printerLines.Add(new PrinterLine { LineNumber = lineNumber++, TextSize = PrintTextSizeEnum.LargeBold, TextToPrint = Resources.strings.JobTicketPrintHelper_DefaultPrinterLines_DutyOfCare });
                printerLines.Add(new PrinterLine { LineNumber = lineNumber++, TextSize = PrintTextSizeEnum.LargeBold, TextToPrint = Resources.strings.JobTicketPrintHelper_DefaultPrinterLines_TransferNote });
                // A line with no TextToPrint acts as a blank spacer. The same pattern separates
                // the sections further down.
                printerLines.Add(new PrinterLine { LineNumber = lineNumber++, TextSize = PrintTextSizeEnum.Small });

                printerLines.Add(new PrinterLine { LineNumber = lineNumber++, TextSize = PrintTextSizeEnum.Small, TextToPrint = string.Format(Resources.strings.JobTicketPrintHelper_DefaultPrinterLines_TicketNumber, job.TicketNo) });

                // The date uses ToShortDateString, so its format follows the device's current
                // culture.
                if (job.JobDate.HasValue)
                    printerLines.Add(new PrinterLine { LineNumber = lineNumber++, TextSize = PrintTextSizeEnum.Small, TextToPrint = string.Format(Resources.strings.JobTicketPrintHelper_DefaultPrinterLines_Date, job.JobDate.Value.ToShortDateString()) });

                printerLines.Add(new PrinterLine { LineNumber = lineNumber++, TextSize = PrintTextSizeEnum.Small, TextToPrint = string.Format(Resources.strings.JobTicketPrintHelper_DefaultPrinterLines_Action, job.ActionDescription) });


                // The vehicle code comes from the application-wide logged-in vehicle, not from the
                // job.
                var vehicleCode = ApplicationManager.Instance.LoggedInVehicle.VehicleCode;
                if (!string.IsNullOrWhiteSpace(vehicleCode))
                    printerLines.Add(new PrinterLine { LineNumber = lineNumber++, TextSize = PrintTextSizeEnum.Small, TextToPrint = string.Format(Resources.strings.JobTicketPrintHelper_DefaultPrinterLines_VehicleReg, vehicleCode) });

                var loggedInUser = LoggedInUserHelper.GetLoggedInUser(broadcaster);
                // Trim removes the joining space when one part is empty, so only the part that is
                // set prints. When both parts are empty the result is empty and the driver line is
                // skipped.
                string driverName = (loggedInUser.Forename + " " + loggedInUser.Surname).Trim();
                if (!string.IsNullOrWhiteSpace(driverName))
                    printerLines.Add(new PrinterLine { LineNumber = lineNumber++, TextSize = PrintTextSizeEnum.Small, TextToPrint = string.Format(Resources.strings.JobTicketPrintHelper_DefaultPrinterLines_DriverName, driverName) });

                if (!string.IsNullOrWhiteSpace(job.SICCode))
                    printerLines.Add(new PrinterLine { LineNumber = lineNumber++, TextSize = PrintTextSizeEnum.Small, TextToPrint = string.Format(Resources.strings.JobTicketPrintHelper_DefaultPrinterLines_SICCode, job.SICCode) });

                if (!string.IsNullOrWhiteSpace(job.ContactName))
                    printerLines.Add(new PrinterLine { LineNumber = lineNumber++, TextSize = PrintTextSizeEnum.Small, TextToPrint = string.Format(Resources.strings.JobTicketPrintHelper_DefaultPrinterLines_PrimaryContact, job.ContactName) });

                printerLines.Add(new PrinterLine { LineNumber = lineNumber++, TextSize = PrintTextSizeEnum.Small });

                if (!string.IsNullOrWhiteSpace(job.Address))
                {
                    printerLines.Add(new PrinterLine { LineNumber = lineNumber++, TextSize = PrintTextSizeEnum.SmallBold, TextToPrint = Resources.strings.JobTicketPrintHelper_DefaultPrinterLines_SiteAddress });
                    // Each comma-separated part of the address goes on its own trimmed line, so
                    // "A, B" prints "A" and "B". Consecutive commas produce a blank line.
                    foreach (var addressLine in job.Address.Split(','))
                    {
                        printerLines.Add(new PrinterLine { LineNumber = lineNumber++, TextSize = PrintTextSizeEnum.Small, TextToPrint = addressLine.Trim() });
                    }
                    printerLines.Add(new PrinterLine { LineNumber = lineNumber++, TextSize = PrintTextSizeEnum.Small });
                }

                // The time prints as 24-hour "HH:mm" followed by the culture's short date. The
                // space inside the format string separates the two.
                if (job.TimeInCustomerSite.HasValue)
                    printerLines.Add(new PrinterLine { LineNumber = lineNumber++, TextSize = PrintTextSizeEnum.Small, TextToPrint = string.Format(Resources.strings.JobTicketPrintHelper_DefaultPrinterLines_TimeOnSite, job.TimeInCustomerSite.Value.ToString("HH:mm ") + job.TimeInCustomerSite.Value.ToShortDateString()) });

                if (job.TimeOutCustomerSite.HasValue)
                    printerLines.Add(new PrinterLine { LineNumber = lineNumber++, TextSize = PrintTextSizeEnum.Small, TextToPrint = string.Format(Resources.strings.JobTicketPrintHelper_DefaultPrinterLines_TimeOffSite, job.TimeOutCustomerSite.Value.ToString("HH:mm ") + job.TimeOutCustomerSite.Value.ToShortDateString()) });

                printerLines.Add(new PrinterLine { LineNumber = lineNumber++, TextSize = PrintTextSizeEnum.Small });

                printerLines.Add(new PrinterLine { LineNumber = lineNumber++, TextSize = PrintTextSizeEnum.SmallBold, TextToPrint = Resources.strings.JobTicketPrintHelper_DefaultPrinterLines_Container });

                // The quantity line is omitted when Quantity is zero or negative.
                if (job.Quantity > 0) //Min quantity is 1 so this should only be blank for fees
                    printerLines.Add(new PrinterLine { LineNumber = lineNumber++, TextSize = PrintTextSizeEnum.Small, TextToPrint = string.Format(Resources.strings.JobTicketPrintHelper_DefaultPrinterLines_Container_Quantity, job.Quantity) });

                // The description line is always added, even when ContainerTypeDescription is
                // empty.
                printerLines.Add(new PrinterLine { LineNumber = lineNumber++, TextSize = PrintTextSizeEnum.Small, TextToPrint = string.Format(Resources.strings.JobTicketPrintHelper_DefaultPrinterLines_Container_Description, job.ContainerTypeDescription) });

                if (!string.IsNullOrWhiteSpace(job.DeviceContainerTag))
                    printerLines.Add(new PrinterLine { LineNumber = lineNumber++, TextSize = PrintTextSizeEnum.Small, TextToPrint = string.Format(Resources.strings.JobTicketPrintHelper_DefaultPrinterLines_Container_Tag, job.DeviceContainerTag) });

                printerLines.Add(new PrinterLine { LineNumber = lineNumber++, TextSize = PrintTextSizeEnum.Small });

                printerLines.Add(new PrinterLine { LineNumber = lineNumber++, TextSize = PrintTextSizeEnum.SmallBold, TextToPrint = Resources.strings.JobTicketPrintHelper_DefaultPrinterLines_Waste });

                if (!string.IsNullOrWhiteSpace(job.EWCCode))
                    printerLines.Add(new PrinterLine { LineNumber = lineNumber++, TextSize = PrintTextSizeEnum.Small, TextToPrint = string.Format(Resources.strings.JobTicketPrintHelper_DefaultPrinterLines_Waste_EWCCode, job.EWCCode) });

                printerLines.Add(new PrinterLine { LineNumber = lineNumber++, TextSize = PrintTextSizeEnum.Small, TextToPrint = string.Format(Resources.strings.JobTicketPrintHelper_DefaultPrinterLines_Waste_MaterialDescription, job.MaterialDescription) });

                printerLines.Add(new PrinterLine { LineNumber = lineNumber++, TextSize = PrintTextSizeEnum.Small });

                // Any requirement level other than Mandatory or Optional leaves out the whole
                // signature block, including its trailing spacer.
                if (job.CustomerSignatureRequirement == RequirementLevelEnum.Mandatory || job.CustomerSignatureRequirement == RequirementLevelEnum.Optional)
                {
                    printerLines.Add(new PrinterLine { LineNumber = lineNumber++, TextSize = PrintTextSizeEnum.LargeBold, TextToPrint = Resources.strings.JobTicketPrintHelper_DefaultPrinterLines_CustomerSignature });

                    if (!string.IsNullOrWhiteSpace(job.CustomerSignatureName))
                        printerLines.Add(new PrinterLine { LineNumber = lineNumber++, TextSize = PrintTextSizeEnum.Small, TextToPrint = string.Format(Resources.strings.JobTicketPrintHelper_DefaultPrinterLines_CustomerSignature_PrintedName, job.CustomerSignatureName) });

                    // The reason is printed as its numeric id value, not as a description.
                    if (job.CustomerSignatureNotCapturedReasonId.HasValue)
                        printerLines.Add(new PrinterLine { LineNumber = lineNumber++, TextSize = PrintTextSizeEnum.Small, TextToPrint = string.Format(Resources.strings.JobTicketPrintHelper_DefaultPrinterLines_CustomerSignature_NoSignatureReason, job.CustomerSignatureNotCapturedReasonId.Value) });

                    // The answer defaults to "No" and becomes "Yes" only when the signature data
                    // is present and not empty.
                    string signedText = Resources.strings.JobTicketPrintHelper_DefaultPrinterLines_CustomerSignature_SignedNo;
                    if (job.CustomerSignature != null && job.CustomerSignature.Length > 0)
                        signedText = Resources.strings.JobTicketPrintHelper_DefaultPrinterLines_CustomerSignature_SignedYes;

                    printerLines.Add(new PrinterLine { LineNumber = lineNumber++, TextSize = PrintTextSizeEnum.Small, TextToPrint = string.Format(Resources.strings.JobTicketPrintHelper_DefaultPrinterLines_CustomerSignature_Signed, signedText) });

                    printerLines.Add(new PrinterLine { LineNumber = lineNumber++, TextSize = PrintTextSizeEnum.Small });
                }

                // The footer is always the last content line, unless an earlier step threw and cut
                // the ticket short.
                printerLines.Add(new PrinterLine { LineNumber = lineNumber++, TextSize = PrintTextSizeEnum.Small, TextToPrint = Resources.strings.JobTicketPrintHelper_DefaultPrinterLines_FooterText });
            }
            catch (Exception ex)
            {
                // As with custom tickets, the lines built before the failure are returned, so a
                // partial ticket still gets padded and printed.
                broadcaster.Broadcast(new NotificationMessage("Exception in JobTicketPrintHelper.GetDefaultPrinterLines", ex, null));
            }

            return printerLines;
        }
    }
}
