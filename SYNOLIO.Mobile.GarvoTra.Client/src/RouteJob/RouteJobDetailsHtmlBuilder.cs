/*
 * Builds HTML fragments that describe a route job for display: a charges section, a scanned-items
 * summary, a service description and the job's details text. Each public method takes a
 * RouteJobEntity, writes div, bold and underline markup with non-breaking-space indents into a
 * StringBuilder and returns the resulting string. The charges, scanned-items and
 * service-description builders return an empty string when their data is absent, while the name
 * builder always emits a div. Free text taken from the entity passes through EscapeHtml, and
 * headings and labels come from the localized Resources.strings.
 */
using System.Security;
using System.Text;
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.RouteJob;

/// <summary>
/// Holds no state, so one instance can build fragments for any number of jobs.
/// </summary>
public class RouteJobDetailsHtmlBuilder
{
        public RouteJobDetailsHtmlBuilder()
        {
        }

        /// <summary>
        /// Breakdowns take priority over actual charges: when both lists have entries, only the
        /// breakdown lines and totals are written, and actual charges appear only when
        /// ChargeBreakdowns is null or empty. A null list counts as empty because ?.Count &gt; 0 is
        /// false for null.
        /// </summary>
        public string BuildChargeHtml(RouteJobEntity routeJob)
        {
            StringBuilder sb = new StringBuilder();
            if (routeJob.ChargeBreakdowns?.Count > 0 || routeJob.ActualCharges?.Count > 0)
            {
                sb.AppendFormat("<div>");
                sb.AppendFormat("<b><u>{0}</u></b>", Resources.strings.Charges);
                sb.AppendFormat("</div>");

                if (routeJob.ChargeBreakdowns?.Count > 0)
                {
                    sb.AppendFormat("<div>");

                    // Lines with zero or negative quantity are hidden and the rest are sorted by
                    // description, but the totals below sum over every breakdown, hidden ones
                    // included.
                    foreach (var charge in routeJob.ChargeBreakdowns.Where(x => x.Quantity > 0).OrderBy(x => x.Description))
                    {
                        // A rate type adds a bracketed suffix, e.g. Description "Bin Lift" with
                        // RateTypeDescription "Per Lift" gives "Bin Lift (Per Lift)"; a blank rate
                        // type leaves the description unchanged.
                        var description = string.IsNullOrWhiteSpace(charge.RateTypeDescription)
                            ? charge.Description
                            : $"{charge.Description} ({charge.RateTypeDescription})";
                        sb.AppendFormat("&nbsp;&nbsp;{0}", EscapeHtml(description));
                        sb.AppendFormat("<br/>");
                        // The custom format drops trailing zeros and keeps up to six decimals, so
                        // 2.50 prints as 2.5 and 3 prints as 3; minimum and total use the current
                        // culture's currency format.
                        sb.AppendFormat("&nbsp;&nbsp;{0}: {1}", Resources.strings.Qty, charge.Quantity.ToString("#########0.######"));
                        sb.AppendFormat("&nbsp;&nbsp;{0}: {1}", Resources.strings.Rate, charge.Rate.ToString("#########0.######"));
                        sb.AppendFormat("&nbsp;&nbsp;{0}: {1}", Resources.strings.Min, charge.MinimumCharge.ToString("C"));
                        sb.AppendFormat("&nbsp;&nbsp;{0}: {1}", Resources.strings.Total, charge.Amount.ToString("C"));
                        sb.AppendFormat("<br/>");
                    }

                    sb.AppendFormat("</div>");

                    sb.AppendFormat("<div>");
                    sb.AppendFormat("<b>&nbsp;&nbsp;{0}:</b> {1}", Resources.strings.Subtotal, routeJob.ChargeBreakdowns.Sum(x => x.Amount).ToString("C"));
                    sb.AppendFormat("<br/>");
                    sb.AppendFormat("<b>&nbsp;&nbsp;{0}:</b> {1}", Resources.strings.Taxes, routeJob.ChargeBreakdowns.Sum(x => x.TaxAmount).ToString("C"));
                    sb.AppendFormat("<br/>");
                    sb.AppendFormat("<b>&nbsp;&nbsp;{0}:</b> {1}", Resources.strings.Surcharges, routeJob.ChargeBreakdowns.Sum(x => x.SurchargeAmount).ToString("C"));
                    sb.AppendFormat("<br/>");
                    sb.AppendFormat("<b>&nbsp;&nbsp;{0}:</b> {1}", Resources.strings.TotalCharges, routeJob.ChargeBreakdowns.Sum(x => x.TotalAmount).ToString("C"));
                    sb.AppendFormat("</div>");
                }
                else if (routeJob.ActualCharges?.Count > 0)
                {
                    sb.AppendFormat("<div>");

                    foreach (var charge in routeJob.ActualCharges)
                    {
                        sb.AppendFormat("&nbsp;&nbsp;{0}", EscapeHtml(charge.Name));
                        // A missing actual quantity prints as 0, and the label here is the literal
                        // text Qty instead of a resource string.
                        sb.AppendFormat("&nbsp;&nbsp;Qty: {0} - {1}", charge.ActualQuantity.HasValue ? charge.ActualQuantity.Value.ToString() : "0", EscapeHtml(charge.UOMName));
                        sb.AppendFormat("<br/>");
                    }

                    sb.AppendFormat("</div>");
                }
            }

            return sb.ToString();
        }

        public string BuildScannedItemHtml(RouteJobEntity routeJob)
        {
            StringBuilder sb = new StringBuilder();
            // Items with zero or negative quantity are left out; if none remain, the method
            // returns an empty string with no heading.
            List<ExpectedScannedItem> scannedItems = routeJob.ExpectedScannedItems.Where(x => x.Quantity > 0).ToList();
            if (scannedItems.Any())
            {
                sb.AppendFormat("<div>");
                sb.AppendFormat("<b><u>{0}</u></b>", Resources.strings.ScannedItemsDetailsSummary);
                sb.AppendFormat("</div>");
                sb.AppendFormat("<div>");

                foreach (var scannedItem in scannedItems)
                {
                    sb.AppendFormat("&nbsp;&nbsp;{0}", EscapeHtml(scannedItem.Description));
                    sb.AppendFormat("<br/>");
                    sb.AppendFormat("&nbsp;&nbsp;{0}: {1}", Resources.strings.Quantity, scannedItem.Quantity);
                    // Weight is shown with one decimal place, e.g. 12.34 shows as 12.3.
                    sb.AppendFormat("&nbsp;&nbsp;{0}: {1}", Resources.strings.Weight, scannedItem.Weight.ToString("0.0"));
                    sb.AppendFormat("<br/>");
                }

                sb.AppendFormat("</div>");
            }

            return sb.ToString();
        }

        public string BuildServiceDescriptionHtml(RouteJobEntity routeJob)
        {
            StringBuilder sb = new StringBuilder();
            // A null or empty description yields an empty string, but a whitespace-only one still
            // produces the section.
            if (!string.IsNullOrEmpty(routeJob.ServiceDescription))
            {
                sb.AppendFormat("<div>");
                sb.AppendFormat("<b><u>{0}</u></b>", Resources.strings.ServiceDescriptionSummary);
                sb.AppendFormat("</div>");

                sb.AppendFormat("<div>");
                sb.AppendFormat("{0}", EscapeHtml(routeJob.ServiceDescription));
                sb.AppendFormat("<br/>");
                sb.AppendFormat("</div>");
            }

            return sb.ToString();
        }

        /// <summary>
        /// Unlike the other builders, this one returns a div even when Details is empty.
        /// </summary>
        public string BuildRouteJobNameHtml(RouteJobEntity routeJob)
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendFormat("<div>");
            sb.AppendFormat("{0}", EscapeHtml(routeJob.Details));
            sb.AppendFormat("</div>");

            return sb.ToString();
        }

        /// <summary>
        /// SecurityElement.Escape replaces &lt;, &gt;, &amp;, " and ' with entities, so entity text
        /// is shown as text instead of being read as markup.
        /// </summary>
        private string EscapeHtml(string value)
        {
            return SecurityElement.Escape(value);
        }
}
