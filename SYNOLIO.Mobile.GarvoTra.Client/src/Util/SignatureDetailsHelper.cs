/*
 * Builds the lines of text shown with a signature for a container job. These are the job's site,
 * action, container, quantity and material, followed by optional sections for parts and for
 * charges with payment totals. Sections are separated by a divider line, and sub-lines are
 * indented by two spaces.
 */
using SYNOLIO.Mobile.GarvoTra.Client.Resources;
using SYNOLIO.Mobile.GarvoTra.Entity;
using System.Collections.Generic;
using System.Linq;

namespace SYNOLIO.Mobile.GarvoTra.Client.Util
{
    public static class SignatureDetailsHelper
    {
        private const string doubleSpace = "  ";
        private const string divider = "------------------------";

        public static List<string> GetContainerJobSigningForDetails(ContainerJobEntity containerJob, List<ContainerJobDetailEntity> jobParts)
        {
            var details = new List<string>();
            // A null job yields an empty list rather than null.
            if (containerJob == null)
                return details;

            details.Add(containerJob.SiteName);
            details.Add(containerJob.ActionDescription);
            details.Add(containerJob.ContainerTypeDescription);
            // A zero or negative quantity is left out instead of printed.
            if (containerJob.Quantity > 0)
                details.Add(containerJob.Quantity.ToString());
            
            details.Add(containerJob.MaterialDescription);
            if (jobParts != null)
            {
                // The parts heading appears only if at least one part has a container type
                // description. Parts without one are skipped, and each remaining part prints as "
                // Bin (2/3)", that is actual over planned quantity.
                if (jobParts.Any(x => (x.ContainerTypeDescription != null)))
                {
                    details.Add(divider);
                    details.Add(strings.ContainerJobSigningForDetails_PartsHeading);
                    foreach (var item in jobParts)
                    {
                        if (item.ContainerTypeDescription != null)
                            details.Add($"{doubleSpace}{item.ContainerTypeDescription} ({item.Quantity}/{item.PlannedQuantity})");
                    }
                    
                }
            }

            // A non-null charges collection, even an empty one, brings in the charges heading and
            // the whole payment block. A charge line is written only when name, actual quantity
            // and unit name are all present.
            if (containerJob.JobCharges != null)
            {
                details.Add(divider);
                details.Add(strings.ContainerJobSigningForDetails_ChargesHeading);
                foreach (var item in containerJob.JobCharges)
                {
                    if (item.Name != null)
                    {
                        if(item.ActualQuantity != null && item.UOMName != null)
                            details.Add($"{doubleSpace}{item.Name} ({item.ActualQuantity.Value} - {item.UOMName})");
                    }
                }

                details.Add(string.Empty);
                details.Add(strings.ContainerJobSigningForDetails_PaymentDetailsHeading);

                // Cash and each cheque line appear only for positive amounts, and cheques show
                // their number before the amount.
                if (containerJob.CashAmount > 0)
                {
                    details.Add($"{doubleSpace}{strings.ContainerJobSigningForDetails_PaymentDetails_CashLabel} : {containerJob.CashAmount:N2}");
                }
                if (containerJob.ChequeOneAmount > 0)
                {
                    details.Add($"{doubleSpace}{strings.ContainerJobSigningForDetails_PaymentDetails_ChequeOneLabel} : ({containerJob.ChequeOneNumber} - {containerJob.ChequeOneAmount:N2})");
                }
                if (containerJob.ChequeTwoAmount > 0)
                {
                    details.Add($"{doubleSpace}{strings.ContainerJobSigningForDetails_PaymentDetails_ChequeTwoLabel} : ({containerJob.ChequeTwoNumber} - {containerJob.ChequeTwoAmount:N2})");
                }

                // Total lines are always written within this block. Balance is received minus
                // charge: charge 100 and received 80 prints -20.00, formatted by N2 to two
                // decimals.
                details.AddRange(new List<string>()
                {
                    $"{doubleSpace}{strings.ContainerJobSigningForDetails_PaymentDetails_TotalChargeLabel} : {containerJob.TotalChargeAmount:N2}",
                    $"{doubleSpace}{strings.ContainerJobSigningForDetails_PaymentDetails_TotalReceivedLabel} : {containerJob.TotalReceivedAmount:N2}",
                    $"{doubleSpace}{strings.ContainerJobSigningForDetails_PaymentDetails_BalanceLabel} : {-containerJob.TotalChargeAmount + containerJob.TotalReceivedAmount:N2}"
                });
            }

            // The list always ends with a blank line, including when no charges section was
            // written.
            details.Add(string.Empty);

            return details;
        }
    }
}
