/*
 * Computes a job's total charge from rate tables that travel with the job as XML with an embedded
 * schema in AdditionalInfo. CalculateTotalCharge loads that XML into a DataSet, builds one
 * LineItemAmount per priced job charge and per priced job detail, and may then add a work-order
 * minimum item that tops the sum up. Job charges and details are both priced by CalculateAmount,
 * which applies the no-charge quantity, maximum-quantity overage rates, per-charge minimums,
 * surcharges and taxes from the WorkOrderCharge, Surcharge and Tax tables. The returned total adds
 * up only the Amount of each line item.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.Container.Charges
{
    /// <summary>
    /// Stateless: every call parses its own DataSet, so one instance can serve any number of jobs.
    /// </summary>
    public class CalculateChargesTower : ICalculateJobChargesTotal
    {
        public decimal CalculateTotalCharge(ContainerJobEntity job, IList<ContainerJobDetailEntity> jobDetails)
        {
            var sum = decimal.Zero;
            // A missing job or missing rate XML yields zero rather than an error.
            if (job == null || job.AdditionalInfo == null)
            {
                return sum;
            }

            // Table names come from the XML, not from the DataSet name. ReadSchema takes column
            // types from the inline schema, and the casts in CalculateAmount rely on those types.
            var dsRates = new DataSet("AdditionalInfo");
            {
                using (var reader = new StringReader(job.AdditionalInfo))
                {
                    try
                    {
                        dsRates.ReadXml(reader, XmlReadMode.ReadSchema);
                    }
                    catch (Exception e)
                    {
                        // Malformed XML is written to the console and treated as no charges, so
                        // callers never see the parse exception.
                        Console.WriteLine("Exception in CalculateChargesTower.CalculateTotalCharge:" + e.Message);
                        return sum;
                    }
                }
            }

            // Each line item carries its own amount, surcharge and tax; the steps below append to
            // this one list in order.
            var lineItemAmounts = new List<LineItemAmount>();
            // CDTH - 14184 Work Order Rates based on the Job 
            CalculateJobChargeAmounts(job, dsRates, lineItemAmounts);
            // Job charges and details must both be in the list before the minimum step, because
            // that step tops up to its minimum from their summed amounts.
            CalculateJobDetailAmounts(jobDetails, dsRates, lineItemAmounts);
            //Must be last 
            CalculateWorkOrderMinimumAmount(dsRates, lineItemAmounts);

            // With no line items the total stays zero. Only Amount is summed, so SurchargeTotal
            // and TaxTotal do not reach the result; for example, items of 12.00 and 8.00 plus a
            // minimum item of 30.00 give 50.00.
            if (lineItemAmounts.Count > 0)
            {
                //Work Orders Rate Amount calculation
                sum = lineItemAmounts.Sum(x => x.Amount);
            }

            return sum;
        }

        // CDTH - 14184 Work Order Rates based on the Job      
        private static void CalculateJobChargeAmounts(ContainerJobEntity job, DataSet dsRates, List<LineItemAmount> lineItemAmounts)
        {
            // A job without charges adds nothing, and each charge is priced on its own.
            if (job.JobCharges == null)
                return;
            foreach (var jobCharge in job.JobCharges)
            {
                CalculateJobChargeAmount(jobCharge, dsRates, lineItemAmounts);
            }
        }

        // CDTH - 14184 Work Order Rates based on the Job
        private static void CalculateJobChargeAmount(JobChargeEntity jobCharge, DataSet dsRates, ICollection<LineItemAmount> lineItemAmounts)
        {
                var amount = 0m;
                var surchargeTotal = 0m;
                var taxTotal = 0m;

                // The job charge id is matched against WorkOrderChargeID and only the first
                // matching row is used; a charge with no row adds no line item.
                var drWorkOrderCharge = dsRates.Tables["WorkOrderCharge"]
                  .Select($"WorkOrderChargeID = '{jobCharge.JobChargeId}'")
                  .FirstOrDefault();
                if (drWorkOrderCharge != null)
                {
                    // A missing actual quantity is priced as 0, but the line item is still added,
                    // and a minimum charge or a fixed surcharge can still give it a value.
                    var quantity = jobCharge.ActualQuantity.GetValueOrDefault();
                    CalculateAmount(dsRates, drWorkOrderCharge, quantity, out amount, out surchargeTotal, out taxTotal);
                    //Add Work Order Charge to list 
                    lineItemAmounts.Add(new LineItemAmount(jobCharge.JobChargeId, amount, surchargeTotal, taxTotal, LineItemType.JobCharge));
                }
        }

        // CDTH - 14184 Work Order Rates based on the Job
        private static void CalculateJobDetailAmounts(IList<ContainerJobDetailEntity> jobDetails, DataSet dsRates, List<LineItemAmount> lineItemAmounts)
        {
            // A null details list adds nothing.
            if (jobDetails == null)
                return;
            foreach (var jobDetail in jobDetails)
            {
                CalculateJobDetailAmount(jobDetail, dsRates, lineItemAmounts);
            }
        }

        // CDTH - 14184 Work Order Rates based on the Job
        private static void CalculateJobDetailAmount(ContainerJobDetailEntity jobDetail, DataSet dsRates, List<LineItemAmount> lineItemAmounts)
        {
                var amount = 0m;
                var surchargeTotal = 0m;
                var taxTotal = 0m;

                // Detail pricing takes two lookups: the container type selects an equipment row,
                // and that row's RentalDeliveryChargeSvcCode selects the WorkOrderCharge row by
                // SvcCode. A miss at either step skips the detail.
                var drEquipment = dsRates.Tables["ServiceHistoryEquipmentRequest"].Select($"EquipmentTypeID = {jobDetail.ContainerTypeId}")
                                    .FirstOrDefault();
                if (drEquipment != null)
                {
                    // The service code is escaped because it is placed inside a quoted filter
                    // literal.
                    var drWorkOrderCharge = dsRates.Tables["WorkOrderCharge"].Select($"SvcCode = '{EscapeString(drEquipment["RentalDeliveryChargeSvcCode"].ToString())}'")
                        .FirstOrDefault();
                    if (drWorkOrderCharge != null)
                    {
                        // The detail's Quantity is converted to decimal so it goes through the
                        // same pricing as job charges.
                        var quantity = Convert.ToDecimal(jobDetail.Quantity);
                        CalculateAmount(dsRates, drWorkOrderCharge, quantity, out amount, out surchargeTotal, out taxTotal);
                        //Add Job Detail Charge to list 
                        lineItemAmounts.Add(new LineItemAmount(jobDetail.Id, amount, surchargeTotal, taxTotal, LineItemType.JobDetail));
                    }
                }
        }

        // CDTH - 14184 Work Order Rates based on the Job
        /// <summary>
        /// Calculate the Work Order Charge for the passed in Quantity
        /// </summary>
        private static void CalculateAmount(DataSet dsRates, DataRow drWorkOrderCharge, decimal quantity,
            out decimal amount,
            out decimal surchargeTotal,
            out decimal taxTotal)
        {
            // The outputs start at zero so that every path leaves them assigned.
            amount = 0;
            surchargeTotal = 0;
            taxTotal = 0;

            // These unboxing casts need each column to be present, non-null and of exactly this
            // type; otherwise an InvalidCastException propagates out of CalculateTotalCharge.
            var workOrderChargeUid = (Guid)drWorkOrderCharge["WorkOrderChargeUID"];
            var quantityType = (short)drWorkOrderCharge["QuantityType"];
            var noChargeQty = (decimal)drWorkOrderCharge["NoChargeQuantity"];
            var rate = (decimal)drWorkOrderCharge["Rate"];
            var minimumCharge = (decimal)drWorkOrderCharge["MinimumCharge"];
            var maximumQty = (decimal)drWorkOrderCharge["MaximumQuantity"];
            var overMaximumQtyRate = (decimal)drWorkOrderCharge["OverMaximumQuantityRate"];
            // The no-charge quantity is free, and the chargeable quantity never drops below zero.
            // For example, quantity 10 with 2 free gives 8, and quantity 1 with 2 free gives 0.
            var chargeableQty = quantity - noChargeQty;
            if (chargeableQty < 0) chargeableQty = 0;

            // Types 0 and 5 charge the rate once for any positive quantity, whatever the free
            // quantity. Every other type, including 7, charges per chargeable unit, for example 8
            // × 1.50 = 12.00.
            if (quantityType == 0 || quantityType == 5)
            {
                //Flat or Fixed
                if (quantity > 0)
                    amount = Math.Round(rate, 2);
            }
            else
            {
                amount = Math.Round(chargeableQty * rate, 2);
            }

            //Max > 0, Rate > 0, maxRate > 0 and actual > max
            if (quantityType != 0 && quantityType != 7) //except flat or custom
            {
                // Overage applies only when the maximum and the over-maximum rate are both
                // non-zero and the chargeable quantity exceeds the maximum. With maximum 5,
                // over-rate 2.00, rate 1.50 and 8 chargeable, type 5 gives 1.50 + 3 × 2.00 = 7.50,
                // while other per-unit types give 5 × 1.50 + 3 × 2.00 = 13.50.
                if (maximumQty != 0 && overMaximumQtyRate != 0)
                    if (chargeableQty > maximumQty)
                    {
                        if (quantityType == 5)
                            //Fixed
                            amount = amount + Math.Round((chargeableQty - maximumQty) * overMaximumQtyRate, 2);
                        else
                            amount =
                                Math.Round(maximumQty * rate + (chargeableQty - maximumQty) * overMaximumQtyRate, 2);
                    }
            }

            //Minimum Charge can be 0
            switch (quantityType)
            {
                // Flat, fixed and custom charges ignore the per-charge minimum.
                case 0:
                    //Flat
                    break;
                case 5:
                    //Fixed
                    break;
                case 7:
                    //Custom Charge
                    break;
                default:
                    // The minimum replaces the amount only when both the minimum and the rate are
                    // positive, so 12.00 becomes 20.00 under a 20.00 minimum, but a zero rate
                    // keeps the amount unchanged.
                    if (minimumCharge > 0 && rate > 0 && minimumCharge > amount)
                        amount = minimumCharge;
                    break;
            }

            //Surcharge
            foreach (var drSurchargeCharge in dsRates.Tables["Surcharge"]
                .Select($"WorkOrderChargeUID = '{workOrderChargeUid}'"))
            {
                // Surcharges are the Surcharge rows linked by WorkOrderChargeUID. They are
                // computed after the minimum, so percentage surcharges use the final amount.
                var serviceCodeSurchargeUid = (Guid)drSurchargeCharge["ServiceCodeSurchargeUID"];
                var surchargeRate = (decimal)drSurchargeCharge["Rate"];
                var surchargeRateType = (short)drSurchargeCharge["SurchargeRateType"];
                decimal surchargeAmount;
                // Type 0 is a fixed sum, type 1 a fraction of the amount (0.10 on 20.00 gives
                // 2.00), and type 3 a rate per chargeable unit. Any other type adds 0, and that 0
                // still passes through the surcharge tax loop.
                switch (surchargeRateType)
                {
                    case 0:
                        surchargeAmount = surchargeRate;
                        break;
                    case 1:
                        surchargeAmount = Math.Round(surchargeRate * amount, 2);
                        break;
                    case 3:
                        surchargeAmount = Math.Round(chargeableQty * surchargeRate, 2);
                        break;
                    default:
                        surchargeAmount = 0;
                        break;
                }
                surchargeTotal += surchargeAmount;

                //Surcharge Tax
                foreach (var drSurchargeTax in dsRates.Tables["Tax"]
                    .Select($"ServiceCodeSurchargeUID = '{serviceCodeSurchargeUid}'"))
                {
                    // Each surcharge is taxed by the Tax rows keyed to its
                    // ServiceCodeSurchargeUID, and each tax is rounded on its own.
                    var serviceCodeSurchargeTaxRate = (decimal)drSurchargeTax["TaxRate"];
                    taxTotal += Math.Round(serviceCodeSurchargeTaxRate * surchargeAmount, 2);
                }
            }

            //Tax
            foreach (var drTaxCharge in dsRates.Tables["Tax"]
                .Select($"WorkOrderChargeUID = '{workOrderChargeUid}'"))
            {
                // The Tax table also holds rows keyed by WorkOrderChargeUID, and these tax only
                // the final amount. For example, a rate of 0.08 on 20.00 adds 1.60.
                var serviceCodeTaxRate = (decimal)drTaxCharge["TaxRate"];
                taxTotal += Math.Round(serviceCodeTaxRate * amount, 2);
            }
        }

        // CDTH - 14184 Work Order Rates based on the Job
        /// <summary>
        /// Work Order Charge Minimum: minimum amount to bill if the total charges don't equal the min
        /// </summary>
        private static void CalculateWorkOrderMinimumAmount(DataSet dsRates, List<LineItemAmount> lineItemAmounts)
        {
            // Without a WorkOrderCharge table or a row flagged IsWOMinimum, no minimum item is
            // added; when several rows are flagged, the first one is used.
            var workOrderCharge = dsRates.Tables["WorkOrderCharge"];
            DataRow drWorkOrderCharge = null;
            if (workOrderCharge != null)
            {
                drWorkOrderCharge = workOrderCharge
                    .Select("IsWOMinimum = 1")
                    .FirstOrDefault();
            }

            if (drWorkOrderCharge != null)
            {
                // The minimum is compared with the summed amounts of the items already in the
                // list, excluding their surcharges and taxes.
                var lineItemSum = lineItemAmounts.Count == 0 ? 0 : lineItemAmounts.Sum(x => x.Amount);
                var minimumCharge = (decimal)drWorkOrderCharge["MinimumCharge"];
                var amount = 0m;
                var surchargeTotal = 0m;
                var taxTotal = 0m;

                if (lineItemSum < minimumCharge)
                {
                    // The item covers the shortfall. For example, items totalling 30.00 under a
                    // 50.00 minimum add 20.00, which brings the amount sum exactly to the minimum.
                    amount = minimumCharge - lineItemSum;
                    if (amount > 0)
                    {
                        var workOrderChargeUid = (Guid)drWorkOrderCharge["WorkOrderChargeUID"];

                        //Based on Rate, get the surcharge
                        foreach (var drSurchargeCharge in dsRates.Tables["Surcharge"]
                            .Select($"WorkOrderChargeUID = '{workOrderChargeUid}'"))
                        {
                            var serviceCodeSurchargeUid = (Guid)drSurchargeCharge["ServiceCodeSurchargeUID"];
                            var surchargeRate = (decimal)drSurchargeCharge["Rate"];
                            var surchargeRateType = (short)drSurchargeCharge["SurchargeRateType"];
                            decimal surchargeAmount;
                            // Only fixed (0) and percentage (1) surcharges apply to the minimum
                            // item; per-unit and other types contribute 0.
                            switch (surchargeRateType)
                            {
                                case 0:
                                    surchargeAmount = surchargeRate;
                                    break;
                                case 1:
                                    surchargeAmount = Math.Round(surchargeRate * amount, 2);
                                    break;
                                default:
                                    surchargeAmount = 0;
                                    break;
                            }
                            surchargeTotal += surchargeAmount;

                            //Surcharge Tax
                            foreach (var drSurchargeTax in dsRates.Tables["Tax"]
                                .Select($"ServiceCodeSurchargeUID = '{serviceCodeSurchargeUid}'"))
                            {
                                var serviceCodeSurchargeTaxRate = (decimal)drSurchargeTax["TaxRate"];
                                taxTotal += Math.Round(serviceCodeSurchargeTaxRate * surchargeAmount, 2);
                            }
                        }

                        //Get taxt total for Work Order Minimum charge
                        foreach (var drTaxCharge in dsRates.Tables["Tax"]
                            .Select($"WorkOrderChargeUID = '{workOrderChargeUid}'"))
                        {
                            var serviceCodeTaxRate = (decimal)drTaxCharge["TaxRate"];
                            // Taxes for the minimum item come from the Tax rows on the minimum
                            // row's WorkOrderChargeUID, applied to the shortfall amount.
                            taxTotal += Math.Round(serviceCodeTaxRate * amount, 2);
                        }

                        // Id 0 marks the minimum item, which is not tied to any job charge or
                        // detail.
                        lineItemAmounts.Add(new LineItemAmount(0, amount, surchargeTotal, taxTotal, LineItemType.WorkOrderMinimum));
                    }
                }
            }
        }

        // CDTH - 14184 Work Order Rates based on the Job
        /// <summary>
        /// Escapes external input that is used in constructing of SQL statement
        /// Replaces the character: ' with ''
        /// Invoked to escape constants use in the construction of an SQL statement
        /// </summary>
        private static string EscapeString(string str)
        {
            // A null input yields null.
            return str?.Replace("'", "''");
        }

        /// <summary>
        /// Holds the result for one item; Id is the job charge id, the job detail id, or 0 for the
        /// work-order minimum.
        /// </summary>
        private class LineItemAmount
        {
            public int Id { get; set; }
            public decimal Amount { get; set; }
            public decimal SurchargeTotal { get; set; }
            public decimal TaxTotal { get; set; }
            public LineItemType LineItemType { get; set; }

            public LineItemAmount(int id, decimal amount, decimal surchargeTotal, decimal taxTotal, LineItemType lineItemType)
            {
                Id = id;
                Amount = amount;
                SurchargeTotal = surchargeTotal;
                TaxTotal = taxTotal;
                LineItemType = lineItemType;
            }
        }

        /// <summary>
        /// Records which pricing step created a line item.
        /// </summary>
        private enum LineItemType
        {
            JobCharge,
            JobDetail,
            WorkOrderMinimum
        }
    }
}
