/*
 * Renders a route job's charges into a LinearLayout as rows of TextViews, taking the Context and
 * string resources for every view from the wrapped Fragment. AddGridToContainer is the only entry
 * point. It clears the container, then builds one of two layouts. The first is a five-column
 * breakdown table from ChargeBreakdowns, made of a header row, detail rows and four summary rows
 * from the private row builders. The second is a two-column list from ActualCharges. Cells have
 * zero width and LinearLayout weights, so column widths follow the row's width rather than the
 * text.
 */
using System.Linq;
using SYNOLIO.Mobile.GarvoTra.Entity;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
namespace SYNOLIO.Mobile.GarvoTra.Client.Android.RouteJob.Fragments;
using Fragment = AndroidX.Fragment.App.Fragment;
using View = global::Android.Views.View;
public class ChargeBreakdownGrid(Fragment fragment)
{
    /// <summary>
    /// Supplies the Context for every new view and the Resources for captions. It starts as the
    /// constructor argument, can be replaced later, and is read again on each build.
    /// </summary>
    public Fragment Fragment
    {
        get;
        set;
    } = fragment;

    public void AddGridToContainer(LinearLayout container, RouteJobEntity routeJob)
    {
        // Clearing first lets a caller rebuild on the same container without stacking old rows.
        // When both lists are null or empty, the container is left empty.
        container.RemoveAllViews();

        // Use breakdowns if available, otherwise fall back to legacy ActualCharges format
        if (routeJob.ChargeBreakdowns?.Count > 0)
        {
            // Add header row
            var header = CreateHeaderRow();
            // The header uses the same weights as CreateDetailRow, so its captions sit over the
            // detail cells.
            container.AddView(header);

            // Add breakdown rows for each charge
            foreach (var breakdown in routeJob.ChargeBreakdowns.Where(x => x.Quantity > 0).OrderBy(x => x.Description))
            {
                // Only entries with a positive Quantity get a row, ordered by Description, so an
                // entry with Quantity 0 is not listed.
                var row = CreateDetailRow(breakdown);
                container.AddView(row);
            }

            // Add summary row
            var summaryRow = CreateSummaryRow(
                Fragment.Resources.GetString(Resource.String.charge_subtotal),
                routeJob.ChargeBreakdowns.Sum(x => x.Amount).ToString("C"));
            // The subtotal above and the tax, surcharge and total rows below each sum over every
            // entry in ChargeBreakdowns, including entries whose zero quantity kept them out of
            // the detail rows.
            container.AddView(summaryRow);

            var taxRow = CreateSummaryRow(
                Fragment.Resources.GetString(Resource.String.charge_tax),
                routeJob.ChargeBreakdowns.Sum(x => x.TaxAmount).ToString("C"));
            container.AddView(taxRow);

            var surchargeRow = CreateSummaryRow(
                Fragment.Resources.GetString(Resource.String.charge_surcharge),
                routeJob.ChargeBreakdowns.Sum(x => x.SurchargeAmount).ToString("C"));
            container.AddView(surchargeRow);

            var totalRow = CreateSummaryRow(
                Fragment.Resources.GetString(Resource.String.charge_total),
                routeJob.ChargeBreakdowns.Sum(x => x.TotalAmount).ToString("C"),
                isBold: true);
            // Each sum is formatted with "C", the current culture's currency format; for example,
            // 12.5 shows as $12.50 under en-US. Only the total row passes isBold.
            container.AddView(totalRow);
        }
        else if (routeJob.ActualCharges?.Count > 0)
        {
            // Legacy format fallback
            var layoutParams = new LinearLayout.LayoutParams(
                ViewGroup.LayoutParams.MatchParent,
                ViewGroup.LayoutParams.WrapContent);

            // One row per legacy charge, with two equal-weight columns: the name on the left and
            // the quantity with its unit right-aligned.
            foreach (var charge in routeJob.ActualCharges)
            {
                var row = new LinearLayout(Fragment.Context);
                // Every legacy row is given the one layoutParams instance built above.
                row.LayoutParameters = layoutParams;

                var nameText = new TextView(Fragment.Context);
                nameText.Text = charge.Name;
                nameText.LayoutParameters = new LinearLayout.LayoutParams(0, ViewGroup.LayoutParams.WrapContent, 1.0f);
                nameText.SetTextAppearance(Fragment.Context, Resource.Style.TextAppearanceMedium);
                row.AddView(nameText);

                var quantityText = new TextView(Fragment.Context);
                // A null ActualQuantity shows as 0, so a charge with unit name "kg" and no
                // quantity reads "0 - kg", and one with quantity 3 reads "3 - kg".
                quantityText.Text = $"{(charge.ActualQuantity.HasValue ? charge.ActualQuantity.Value.ToString() : "0")} - {charge.UOMName}";
                quantityText.LayoutParameters = new LinearLayout.LayoutParams(0, ViewGroup.LayoutParams.WrapContent, 1.0f);
                quantityText.Gravity = GravityFlags.Right;
                row.AddView(quantityText);

                container.AddView(row);
            }
        }
    }

    /// <summary>
    /// Builds the bold caption row with a total weight of 6. The description caption has weight 2
    /// and the other four have weight 1, so on a 600-pixel row the description gets 200 pixels and
    /// each other column 100.
    /// </summary>
    private LinearLayout CreateHeaderRow()
    {
        var row = new LinearLayout(Fragment.Context);
        row.LayoutParameters = new LinearLayout.LayoutParams(
            ViewGroup.LayoutParams.MatchParent,
            ViewGroup.LayoutParams.WrapContent);

        // This single LayoutParams instance is set on all four right-aligned cells, so a change to
        // it affects every one of them.
        var columnParams = new LinearLayout.LayoutParams(0, ViewGroup.LayoutParams.WrapContent, 1.0f);

        // Description column (wider)
        var descHeader = new TextView(Fragment.Context);
        descHeader.Text = Fragment.Resources.GetString(Resource.String.CaptionDescription);
        descHeader.LayoutParameters = new LinearLayout.LayoutParams(0, ViewGroup.LayoutParams.WrapContent, 2.0f);
        descHeader.SetTypeface(null, global::Android.Graphics.TypefaceStyle.Bold);
        row.AddView(descHeader);

        // Quantity header
        var qtyHeader = new TextView(Fragment.Context);
        qtyHeader.Text = Fragment.Resources.GetString(Resource.String.ChargeBreakdownGridHeaderQty);
        qtyHeader.LayoutParameters = columnParams;
        qtyHeader.Gravity = GravityFlags.Right;
        qtyHeader.SetTypeface(null, global::Android.Graphics.TypefaceStyle.Bold);
        row.AddView(qtyHeader);

        // Rate header
        var rateHeader = new TextView(Fragment.Context);
        rateHeader.Text = Fragment.Resources.GetString(Resource.String.ChargeBreakdownGridHeaderRate);
        rateHeader.LayoutParameters = columnParams;
        rateHeader.Gravity = GravityFlags.Right;
        rateHeader.SetTypeface(null, global::Android.Graphics.TypefaceStyle.Bold);
        row.AddView(rateHeader);

        // Minimum Charge header
        var minHeader = new TextView(Fragment.Context);
        minHeader.Text = Fragment.Resources.GetString(Resource.String.ChargeBreakdownGridHeaderMin);
        minHeader.LayoutParameters = columnParams;
        minHeader.Gravity = GravityFlags.Right;
        minHeader.SetTypeface(null, global::Android.Graphics.TypefaceStyle.Bold);
        row.AddView(minHeader);

        // Total header
        var totalHeader = new TextView(Fragment.Context);
        totalHeader.Text = Fragment.Resources.GetString(Resource.String.ChargeBreakdownGridHeaderTotal);
        totalHeader.LayoutParameters = columnParams;
        totalHeader.Gravity = GravityFlags.Right;
        totalHeader.SetTypeface(null, global::Android.Graphics.TypefaceStyle.Bold);
        row.AddView(totalHeader);

        return row;
    }

    /// <summary>
    /// Builds one breakdown row with the header's weights. When RateTypeDescription is not blank,
    /// the description cell appends it in parentheses; for example, "Haul" with "Hourly" becomes
    /// "Haul (Hourly)".
    /// </summary>
    private LinearLayout CreateDetailRow(ChargeBreakdownEntity chargeBreakdown)
    {
        var row = new LinearLayout(Fragment.Context);
        row.LayoutParameters = new LinearLayout.LayoutParams(
            ViewGroup.LayoutParams.MatchParent,
            ViewGroup.LayoutParams.WrapContent);

        var columnParams = new LinearLayout.LayoutParams(0, ViewGroup.LayoutParams.WrapContent, 1.0f);

        // Description column (wider, includes rate type name if applicable)
        var descriptionText = string.IsNullOrWhiteSpace(chargeBreakdown.RateTypeDescription)
            ? chargeBreakdown.Description
            : $"{chargeBreakdown.Description} ({chargeBreakdown.RateTypeDescription})";

        var descCell = new TextView(Fragment.Context);
        descCell.Text = descriptionText;
        descCell.LayoutParameters = new LinearLayout.LayoutParams(0, ViewGroup.LayoutParams.WrapContent, 2.0f);
        descCell.SetTextAppearance(Fragment.Context, Resource.Style.TextAppearanceMedium);
        row.AddView(descCell);

        // Quantity
        var qtyCell = new TextView(Fragment.Context);
        // The pattern keeps at least one integer digit and up to six decimals, with trailing zeros
        // dropped: 2.50 shows as "2.5", 0.125 as "0.125" and 4 as "4". Rate uses the same pattern.
        qtyCell.Text = chargeBreakdown.Quantity.ToString("#########0.######");
        qtyCell.LayoutParameters = columnParams;
        qtyCell.Gravity = GravityFlags.Right;
        row.AddView(qtyCell);

        // Rate
        var rateCell = new TextView(Fragment.Context);
        rateCell.Text = chargeBreakdown.Rate.ToString("#########0.######");
        rateCell.LayoutParameters = columnParams;
        rateCell.Gravity = GravityFlags.Right;
        row.AddView(rateCell);

        // Minimum Charge
        var minCell = new TextView(Fragment.Context);
        // Minimum charge and total use currency formatting, unlike quantity and rate.
        minCell.Text = chargeBreakdown.MinimumCharge.ToString("C");
        minCell.LayoutParameters = columnParams;
        minCell.Gravity = GravityFlags.Right;
        row.AddView(minCell);

        // Total
        var totalCell = new TextView(Fragment.Context);
        // The Total column shows Amount, the same field the subtotal row sums, not TotalAmount.
        totalCell.Text = chargeBreakdown.Amount.ToString("C");
        totalCell.LayoutParameters = columnParams;
        totalCell.Gravity = GravityFlags.Right;
        row.AddView(totalCell);

        return row;
    }

    /// <summary>
    /// Weights here are 4 for the spacer, 2 for the label and 1 for the value, 7 in all. On a
    /// 700-pixel row the label starts at 400 pixels and the value takes the last 100. isBold
    /// affects only the label.
    /// </summary>
    private LinearLayout CreateSummaryRow(string name, string value, bool isBold = false)
    {
        var row = new LinearLayout(Fragment.Context);
        row.LayoutParameters = new LinearLayout.LayoutParams(
            ViewGroup.LayoutParams.MatchParent,
            ViewGroup.LayoutParams.WrapContent);

        // Spacer to push label to the right
        var spacer = new TextView(Fragment.Context);
        // The spacer holds no text; it exists only to take up weight.
        spacer.LayoutParameters = new LinearLayout.LayoutParams(0, ViewGroup.LayoutParams.WrapContent, 4.0f);
        row.AddView(spacer);

        // Label
        var labelView = new TextView(Fragment.Context);
        labelView.Text = name;
        labelView.LayoutParameters = new LinearLayout.LayoutParams(0, ViewGroup.LayoutParams.WrapContent, 2.0f);
        labelView.SetTextAppearance(Fragment.Context, Resource.Style.TextAppearanceMedium);
        if (isBold)
        {
            labelView.SetTypeface(null, global::Android.Graphics.TypefaceStyle.Bold);
        }
        row.AddView(labelView);

        // Value
        var valueView = new TextView(Fragment.Context);
        valueView.Text = value;
        valueView.LayoutParameters = new LinearLayout.LayoutParams(0, ViewGroup.LayoutParams.WrapContent, 1.0f);
        valueView.Gravity = GravityFlags.Right;
        row.AddView(valueView);

        return row;
    }
}
