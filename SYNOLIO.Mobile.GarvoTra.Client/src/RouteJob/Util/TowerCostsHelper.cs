/*
 * Builds an itemized cost breakdown for a route job from rate tables carried as XML with an inline
 * schema in the job's AdditionalInfo. CalculateCosts parses that XML into a DataSet. It then adds
 * one entry per charge with a positive quantity that matches a WorkOrderCharge row by service code
 * ID. Next it adds one entry per consumable whose own XML names a child equipment type that maps
 * to a rental delivery service code. Last, it may add a top-up entry to reach a work-order
 * minimum. All steps append to one shared list and price their rows through CalculateAmount; the
 * minimum step sums the Amount of the entries already in the list, so it must run last.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.RouteJob.Util
{
    /// <summary>
    /// This helper class calculate the amount for given route job's service line items
    /// and consumable items
    /// </summary>
    public class TowerCostsHelper : ICalculateCosts
    {
        /// <summary>
        /// Calculates the amount for the given line charge and consumable items
        /// </summary>
        /// <param name="routeJob">Route Job entity</param>
        /// <param name="charges">Collection line charges</param>
        /// <param name="consumables">Collection of consumable items</param>
        public List<ChargeBreakdownEntity> CalculateCosts(RouteJobEntity routeJob, List<RouteJobCharge> charges, List<RouteJobConsumable> consumables)
        {
            // Stays null (rather than empty) when there is no job, no rate XML, payment input is
            // not allowed, or the XML cannot be read, so callers can tell "not calculated" apart
            // from "nothing to charge".
            List<ChargeBreakdownEntity> chargeBreakdowns = null;

            if (routeJob != null && routeJob.AdditionalInfo != null && routeJob.AllowPaymentInput)
            {
                DataSet dsRates = new DataSet("AdditionalInfo");
                using (StringReader sr = new StringReader(routeJob.AdditionalInfo))
                {
                    try
                    {
                        // ReadSchema makes the typed columns come from the inline schema, which
                        // the unboxing casts in CalculateAmount rely on (for example a column read
                        // as decimal must really hold decimal).
                        dsRates.ReadXml(sr, XmlReadMode.ReadSchema);
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("Exception in CalculateRouteJobChargesTower.CalculateTotalCharge:" + ex.Message);
                        // A malformed rate document gives up on the whole calculation and returns
                        // null, unlike a malformed consumable document, which only skips that
                        // consumable.
                        return chargeBreakdowns;
                    }
                }
                // calculate the total charge based on service line charge and consumables
                chargeBreakdowns = new List<ChargeBreakdownEntity>();                
                CalculateJobChargeAmounts(charges, dsRates, chargeBreakdowns);
                CalculateConsumableAmounts(consumables, dsRates, chargeBreakdowns);
                // Must follow both item steps, because the top-up is the gap between the
                // work-order minimum and the Amount already summed from their entries.
                CalculateWorkOrderMinimumAmount(dsRates, chargeBreakdowns);
            }

            return chargeBreakdowns;
        }

        /// <summary>
        /// Calculates the charges
        /// </summary>
        /// <param name="routeJobCharges">Service line charges</param>
        /// <param name="dsRates">Data set containing rates additional information</param>
        private static void CalculateJobChargeAmounts(List<RouteJobCharge> routeJobCharges, DataSet dsRates, List<ChargeBreakdownEntity> chargeBreakdowns)
        {
            if (routeJobCharges != null)
            {
                // The filter drops items whose ActualQuantity is zero, negative or null, because a
                // comparison with a null nullable value is false, so unused charges produce no
                // breakdown entry.
                foreach (RouteJobCharge routeJobCharge in routeJobCharges.Where(x => x.ActualQuantity > 0))
                {
                    CalculateJobChargeAmount(routeJobCharge, dsRates, chargeBreakdowns);
                }
            }
        }

        /// <summary>
        /// Calcualte the amount for given charge routejob charge
        /// </summary>
        /// <param name="routeJobCharge">Serivce line charge</param>
        /// <param name="dsRates">Data set containing rates additional information</param>
        private static void CalculateJobChargeAmount(RouteJobCharge routeJobCharge, DataSet dsRates, List<ChargeBreakdownEntity> chargeBreakdowns)
        {
            // Matches on ServiceCodeID, with the charge ID converted to a whole number and quoted
            // in the filter; only the first matching row is used, and a charge with no matching
            // row is silently left out.
            DataRow drWorkOrderCharge = dsRates.Tables["WorkOrderCharge"].Select(string.Format("ServiceCodeID = '{0}'", Convert.ToInt64(routeJobCharge.ChargeId))).FirstOrDefault();

            if (drWorkOrderCharge != null)
            {
                // Because the caller's filter already excludes null quantities, the fallback to 0
                // only matters if this method is called some other way.
                decimal quantity = routeJobCharge.ActualQuantity ?? 0;
                ChargeBreakdownEntity chargeBreakdown = CalculateAmount(dsRates, drWorkOrderCharge, quantity);
                chargeBreakdowns.Add(chargeBreakdown);
            }
        }

        /// <summary>
        /// Calculates consumables
        /// </summary>
        /// <param name="consumables">Route job consumables</param>
        /// <param name="dsRates">Data set containing rates additional information</param>
        private static void CalculateConsumableAmounts(List<RouteJobConsumable> consumables, DataSet dsRates, List<ChargeBreakdownEntity> chargeBreakdowns)
        {
            if (consumables != null)
            {
                foreach (RouteJobConsumable consumable in consumables.Where(x => x.ActualQuantity > 0))
                {
                    CalculateConsumableAmount(consumable, dsRates, chargeBreakdowns);
                }
            }
        }

        /// <summary>
        /// Calculate the amount for given consumable
        /// </summary>
        /// <param name="consumable">Consumable</param>
        /// <param name="dsRates">Data set containing rates additional information</param>
        private static void CalculateConsumableAmount(RouteJobConsumable consumable, DataSet dsRates, List<ChargeBreakdownEntity> chargeBreakdowns)
        {
            // Zero means "no child equipment type found", and it stops the lookup below, so a
            // consumable without usable XML adds nothing.
            Int64 childEquipmentTypeId = 0;

            if (!string.IsNullOrWhiteSpace(consumable.AdditionalInfo))
            {
                DataSet dsItemInfo = new DataSet("AdditionalInfo");
                using (StringReader sr = new StringReader(consumable.AdditionalInfo))
                {
                    try
                    {
                        // On failure this only logs, and any tables read before the error stay in
                        // dsItemInfo, so the checks below still run on whatever loaded.
                        dsItemInfo.ReadXml(sr, XmlReadMode.ReadSchema);
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("Exception in CalculateRouteJobChargesTower.CalculateTotalCharge:" + ex.Message);
                    }
                }

                if (dsItemInfo.Tables.Contains("AdditionalInfo"))
                {
                    DataTable dtAdditionalInfo = dsItemInfo.Tables["AdditionalInfo"];

                    if (dtAdditionalInfo.Columns.Contains("ChildEquipmentTypeID"))
                    {
                        if (dtAdditionalInfo.Rows.Count > 0)
                        {
                            DataRow drAdditionalInfo = dtAdditionalInfo.Rows[0];

                            if (drAdditionalInfo["ChildEquipmentTypeID"] != DBNull.Value)
                            {
                                // An unboxing cast, so the schema must type the column as a 64-bit
                                // integer; any other stored type throws instead of converting.
                                childEquipmentTypeId = (Int64)drAdditionalInfo["ChildEquipmentTypeID"];
                            }
                        }
                    }
                }
            }

            if (childEquipmentTypeId != 0)
            {
                DataRow drEquipmentRequest = dsRates.Tables["ServiceHistoryEquipmentRequest"].Select(String.Format("EquipmentTypeID = {0}", childEquipmentTypeId)).FirstOrDefault();

                if (drEquipmentRequest != null)
                {
                    // Two-step lookup: the equipment type gives the service code of the rental
                    // delivery charge, which then finds the WorkOrderCharge row by SvcCode; the
                    // code is escaped because it is placed inside quotes in the filter.
                    DataRow drWorkOrderCharge = dsRates.Tables["WorkOrderCharge"].Select(String.Format("SvcCode = '{0}'", EscapeString(drEquipmentRequest["RentalDeliveryChargeSvcCode"].ToString()))).FirstOrDefault();

                    if (drWorkOrderCharge != null)
                    {
                        // The whole consumable quantity is passed on; no-charge quantity is taken
                        // off later in CalculateAmount.
                        decimal quantity = Convert.ToDecimal(consumable.ActualQuantity);
                        ChargeBreakdownEntity chargeBreakdown = CalculateAmount(dsRates, drWorkOrderCharge, quantity);
                        chargeBreakdowns.Add(chargeBreakdown);
                    }
                }
            }
        }

        /// <summary>
        /// Calculates the amount
        /// </summary>
        /// <param name="dsRates">Data set containing rates additional information</param>
        /// <param name="drWorkOrderCharge">Work Order charge</param>
        /// <param name="quantity">Amount</param>
        private static ChargeBreakdownEntity CalculateAmount(DataSet dsRates, DataRow drWorkOrderCharge, decimal quantity)
        {
            decimal amount = 0;
            decimal taxAmount = 0;
            decimal surchargeAmount = 0;

            // Each field is unboxed with a direct cast, so the row must hold exactly Guid, short
            // and decimal values here; a DBNull or a different numeric type throws
            // InvalidCastException.
            Guid workOrderChargeUID = (Guid)drWorkOrderCharge["WorkOrderChargeUID"];
            short quantityType = (short)drWorkOrderCharge["QuantityType"];
            decimal noChargeQuantity = (decimal)drWorkOrderCharge["NoChargeQuantity"];
            decimal rate = (decimal)drWorkOrderCharge["Rate"];
            decimal minimumCharge = (decimal)drWorkOrderCharge["MinimumCharge"];
            decimal maxQuantity = (decimal)drWorkOrderCharge["MaximumQuantity"];
            decimal overMaxRate = (decimal)drWorkOrderCharge["OverMaximumQuantityRate"];

            // Work out quantity used for charge calculation
            decimal chargeableQuantity = quantity - noChargeQuantity;
            // Clamped at zero, so a quantity below the free allowance charges nothing per unit
            // instead of giving a negative amount.
            chargeableQuantity = chargeableQuantity < 0 ? 0 : chargeableQuantity;

            // Fixed and Step charge the flat rate whenever any quantity was used, even if all of
            // it is free. For example, quantity 1 with no-charge quantity 2 still gives the full
            // rate.
            if (quantityType == 0 || quantityType == 5) // Fixed / Step
            {
                if (quantity > 0)
                {
                    amount = Math.Round(rate, 2);
                }
            }
            else
            {
                // All other types charge per chargeable unit, for example (10 - 2) * 5 = 40.
                amount = Math.Round(chargeableQuantity * rate, 2);
            }

            // Fixed and type 7 ignore the quantity cap. Step adds the over-cap units at the
            // over-cap rate on top of its flat amount. Other types re-price as capped units at the
            // normal rate plus the excess at the over-cap rate, so quantity 10, free 2, rate 5,
            // max 6, over-cap rate 3 gives 6*5 + 2*3 = 36 instead of 40.
            if (quantityType != 0 && quantityType != 7) // other than Fixed and Other
            {
                if (maxQuantity != 0 && overMaxRate != 0 && chargeableQuantity > maxQuantity)
                {
                    if (quantityType == 5)
                    {
                        amount += Math.Round((chargeableQuantity - maxQuantity) * overMaxRate, 2);
                    }
                    else
                    {
                        // The cap only applies when both the maximum and the over-cap rate are
                        // non-zero; if either is zero, the plain per-unit amount stands.
                        amount = Math.Round(maxQuantity * rate + (chargeableQuantity - maxQuantity) * overMaxRate, 2);
                    }
                }
            }

            if (quantityType != 0 && quantityType != 5 && quantityType != 7) // other than Fixed, Step and Other
            {
                // The per-line minimum only lifts amounts for rated lines; a zero rate keeps the
                // amount at zero even if a minimum is set.
                if (minimumCharge > 0 && rate > 0 && minimumCharge > amount)
                {
                    amount = minimumCharge;
                }
            }

            // Surcharges are computed after the cap and the minimum, so a percentage surcharge
            // uses the final amount. For example, a rate of 0.1 on 36 gives 3.6, because the rate
            // is used as a direct multiplier.
            foreach (DataRow drSurcharge in dsRates.Tables["Surcharge"].Select(String.Format("WorkOrderChargeUID = '{0}'", workOrderChargeUID)))
            {
                Guid serviceCodeSurchargeUID = (Guid)drSurcharge["ServiceCodeSurchargeUID"];
                decimal surchargeRate = (decimal)drSurcharge["Rate"];
                short surchargeRateType = (short)drSurcharge["SurchargeRateType"];

                decimal surchargePrice;

                switch (surchargeRateType)
                {
                    case 0:// Fixed
                        surchargePrice = Math.Round(surchargeRate, 2);
                        break;
                    case 1: // Percentage
                        surchargePrice = Math.Round(surchargeRate * amount, 2);
                        break;
                    case 3: // Amount per Quanitty
                        // Amount per quantity uses the chargeable quantity, not the raw quantity,
                        // so free units carry no surcharge.
                        surchargePrice = Math.Round(chargeableQuantity * surchargeRate, 2);
                        break;
                    default:
                        surchargePrice = 0;
                        break;
                }

                surchargeAmount += surchargePrice;

                // Tax rows tied to a surcharge tax only that surcharge's price, with each product
                // rounded before summing; a 0.2 rate on 3.6 adds 0.72.
                foreach (DataRow drTax in dsRates.Tables["Tax"].Select(String.Format("ServiceCodeSurchargeUID = '{0}'", serviceCodeSurchargeUID)))
                {
                    decimal taxRate = (decimal)drTax["TaxRate"];
                    taxAmount += Math.Round(taxRate * surchargePrice, 2);
                }
            }

            // Only tax rows with no surcharge link apply to the base amount, so no tax row is
            // counted twice; with a 0.2 rate, 36 adds 7.2, giving a total tax of 7.92 in the
            // example.
            foreach (DataRow drTax in dsRates.Tables["Tax"].Select(String.Format("WorkOrderChargeUID = '{0}' AND ServiceCodeSurchargeUID IS NULL", workOrderChargeUID)))
            {
                decimal taxRate = (decimal)drTax["TaxRate"];
                taxAmount += Math.Round(taxRate * amount, 2);
            }

            // Quantity reports the raw quantity passed in, not the chargeable one; Amount excludes
            // tax and surcharges, which are kept in their own fields.
            ChargeBreakdownEntity chargeBreakdown = new ChargeBreakdownEntity()
            {
                Name = drWorkOrderCharge["SvcCode"].ToString(),
                Description = drWorkOrderCharge["BillingDescription"].ToString(),
                Quantity = quantity,
                Rate = rate,
                RateTypeDescription = GetRateTypeDescription((short)drWorkOrderCharge["QuantityType"]),
                MinimumCharge = minimumCharge,
                Amount = amount,
                TaxAmount = taxAmount,
                SurchargeAmount = surchargeAmount
            };

            return chargeBreakdown;
        }

        private static void CalculateWorkOrderMinimumAmount(DataSet dsRates, List<ChargeBreakdownEntity> chargeBreakdowns)
        {
            DataTable dtWorkOrderCharge = dsRates.Tables["WorkOrderCharge"];
            DataRow drWorkOrderCharge = null;

            if (dtWorkOrderCharge != null)
            {
                // Only the first row flagged as the work-order minimum is used; if the
                // WorkOrderCharge table is absent, no minimum applies.
                drWorkOrderCharge = dtWorkOrderCharge.Select("IsWOMinimum = 1").FirstOrDefault();
            }

            if (drWorkOrderCharge != null)
            {
                // Compares only base amounts, without tax or surcharges. For example, entries of
                // 36 and 20 give 56; with a minimum of 75, an entry for 19 is added.
                decimal calculatedCharges = chargeBreakdowns.Count == 0 ? 0 : chargeBreakdowns.Sum(x => x.Amount);
                decimal minimumCharge = (decimal)drWorkOrderCharge["MinimumCharge"];
                decimal amount = 0;

                if (calculatedCharges < minimumCharge)
                {
                    amount = minimumCharge - calculatedCharges;

                    if (amount > 0)
                    {
                        Guid workOrderChargeUID = (Guid)drWorkOrderCharge["WorkOrderChargeUID"];

                        decimal surchargeAmount = 0;
                        decimal taxAmount = 0;

                        foreach (DataRow drSurcharge in dsRates.Tables["Surcharge"].Select(String.Format("WorkOrderChargeUID = '{0}'", workOrderChargeUID)))
                        {
                            Guid serviceCodeSurchargeUID = (Guid)drSurcharge["ServiceCodeSurchargeUID"];
                            decimal surchargeRate = (decimal)drSurcharge["Rate"];
                            short surchargeRateType = (short)drSurcharge["SurchargeRateType"];

                            decimal surchargePrice;

                            // Unlike CalculateAmount, only fixed and percentage surcharges apply
                            // here; amount-per-quantity and any other type count as zero for the
                            // top-up.
                            switch (surchargeRateType)
                            {
                                case 0:// Fixed
                                    surchargePrice = Math.Round(surchargeRate, 2);
                                    break;
                                case 1: // Percentage
                                    surchargePrice = Math.Round(surchargeRate * amount, 2);
                                    break;
                                default:
                                    surchargePrice = 0;
                                    break;
                            }

                            surchargeAmount += surchargePrice;

                            foreach (DataRow drTax in dsRates.Tables["Tax"].Select(String.Format("ServiceCodeSurchargeUID = '{0}'", serviceCodeSurchargeUID)))
                            {
                                decimal taxRate = (decimal)drTax["TaxRate"];
                                taxAmount += Math.Round(taxRate * surchargePrice, 2);
                            }

                        }

                        foreach (DataRow drTax in dsRates.Tables["Tax"].Select(String.Format("WorkOrderChargeUID = '{0}' AND ServiceCodeSurchargeUID IS NULL", workOrderChargeUID)))
                        {
                            decimal taxRate = (decimal)drTax["TaxRate"];
                            taxAmount += Math.Round(taxRate * amount, 2);
                        }
                        // The top-up is shown as one unit at the gap amount, so Rate,
                        // MinimumCharge and Amount all equal the gap, while the name and
                        // description come from the minimum row.
                        ChargeBreakdownEntity chargeBreakdown = new ChargeBreakdownEntity()
                        {
                            Name = drWorkOrderCharge["SvcCode"].ToString(),
                            Description = drWorkOrderCharge["BillingDescription"].ToString(),
                            Quantity = 1,
                            Rate = amount,
                            RateTypeDescription = GetRateTypeDescription((short)drWorkOrderCharge["QuantityType"]),
                            MinimumCharge = amount,
                            Amount = amount,
                            TaxAmount = taxAmount,
                            SurchargeAmount = surchargeAmount
                        };
                        chargeBreakdowns.Add(chargeBreakdown);
                    }
                }
            }
        }

        /// <summary>
        /// Maps the quantity type to the label shown on the breakdown; any type other than 0, 1, 4
        /// or 5 returns null.
        /// </summary>
        private static string GetRateTypeDescription(short quantityType)
        {
            string rateTypeDescription = null;

            switch (quantityType)
            {
                case 0:  // Fixed
                case 5:  // Step
                    rateTypeDescription = "flat";
                    break;
                case 1:  // Per Unit
                case 4:  // Base + Additional
                    rateTypeDescription = "per unit";
                    break;
            }

            return rateTypeDescription;
        }

        private static string EscapeString(string str)
        {
            // Doubles single quotes so the value stays one quoted literal in a DataTable.Select
            // filter, for example O'Neil becomes O''Neil; null stays null.
            return str?.Replace("'", "''");
        }


    }
}
