/*
 * Shows a waste material profile as read-only detail fields in an Android activity. The caller
 * sets CloseAction and calls SetProfile. SetProfile switches to the UI thread, fills each text
 * view only when its value is present, and rebuilds the chemicals table one row per chemical. Both
 * the up arrow and the back gesture go through DoClose, which does not finish the activity. It
 * only invokes CloseAction, so whoever sets that callback decides what closing means.
 */
using System;
using SYNOLIO.Mobile.GarvoTra.Client.Manifest.View;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client.Android;
using Android.App;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using Debug = System.Diagnostics.Debug;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Manifest;

public class
    ManifestProfileDetailsView : MobileActivity, IManifestProfileDetailsView
{
    /// <summary>
    /// When left null, both the up arrow and back do nothing and the activity stays on screen.
    /// </summary>
    public Action CloseAction { get; set; }

    protected override void OnCreateActivity(Bundle bundle)
    {
        base.OnCreateActivity(bundle);

        SetContentView(Resource.Layout.ManifestProfileDetailsLayout);

        Title = Resources.GetString(Resource.String.ProfileDetailsActivityTitle);

        // Clicks on the up arrow arrive in OnOptionsItemSelected with the Home id.
        SupportActionBar.SetDisplayHomeAsUpEnabled(true);

        // Routes the system back press to DoBack, so it takes the same close path as the up arrow.
        OnBackPressedDispatcher.AddCallback(this, new BackPressedCallback(DoBack, true));
    }

    protected override void UpdateStatus(string message)
    {
        //nothign to update
    }

    public override bool OnOptionsItemSelected(IMenuItem item)
    {
        // Only the Home item in group 0 is handled here, closing through CloseAction. Every other
        // item, in any group, goes to the base class.
        switch (item.GroupId)
        {
            case 0:
                switch (item.ItemId)
                {
                    case global::Android.Resource.Id.Home:
                        DoClose();
                        return true;
                    default:
                        return base.OnOptionsItemSelected(item);
                }
            default:
                return base.OnOptionsItemSelected(item);
        }
    }

    public void SetProfile(CustomerSiteManifestMaterialProfileEntity profile)
    {
        // The work runs on the UI thread, so SetProfile may be called from any thread. A field
        // whose value is null or empty is left untouched, so its view keeps the text it had from
        // the layout or from an earlier call.
        RunOnUiThread(() =>
        {
            if (profile.ExpiryDate != null)
            {
                TextView expiryDateDisplay = FindViewById<TextView>(Resource.Id.expiryDateDisplay);
                // The "d" format gives the current culture's short date pattern, with no time
                // part.
                expiryDateDisplay.Text = profile.ExpiryDate.Value.ToString("d");
            }

            if (!(string.IsNullOrEmpty(profile.ProfileStatus)))
            {
                TextView profileStatusDisplay = FindViewById<TextView>(Resource.Id.profileStatusDisplay);
                profileStatusDisplay.Text = profile.ProfileStatus;
            }

            if (!(string.IsNullOrEmpty(profile.WasteName)))
            {
                TextView wasteNameDisplay = FindViewById<TextView>(Resource.Id.wasteNameDisplay);
                wasteNameDisplay.Text = profile.WasteName;
            }

            if (!(string.IsNullOrEmpty(profile.WasteGenerationProcess)))
            {
                TextView wasteGenerationProcessDisplay =
                    FindViewById<TextView>(Resource.Id.wasteGenerationProcessDisplay);
                wasteGenerationProcessDisplay.Text = profile.WasteGenerationProcess;
            }

            if (!(string.IsNullOrEmpty(profile.ShippingName)))
            {
                TextView shippingNameDisplay = FindViewById<TextView>(Resource.Id.shippingNameDisplay);
                shippingNameDisplay.Text = profile.ShippingName;
            }

            if (!(string.IsNullOrEmpty(profile.HazMatCodes)))
            {
                TextView hazMatCodesDisplay = FindViewById<TextView>(Resource.Id.hazMatCodesDisplay);
                hazMatCodesDisplay.Text = profile.HazMatCodes;
            }

            TableLayout chemicalsTable = FindViewById<TableLayout>(Resource.Id.chemicalsTable);

            // The row at index 0 is kept, and all later rows are removed before new ones are
            // added, so a second SetProfile call does not duplicate chemicals. One RemoveViews
            // call clears them all: with 4 children it removes indexes 1 to 3.
            while (chemicalsTable.ChildCount > 1)
            {
                chemicalsTable.RemoveViews(1, chemicalsTable.ChildCount - 1);
            }

            // Chemicals is enumerated without a null check, so a profile must carry a list. An
            // empty list leaves only the first row.
            foreach (CustomerSiteManifestMaterialProfileEntity.ManifestMaterialProfileChemical chemical in
                     profile.Chemicals)
            {
                TableRow row = new TableRow(this);

                // Converts 3 dp to pixels for the screen density, so 3 dp at density 2.0 gives 6
                // px. The cast drops any fractional pixel.
                int padding = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 3, Resources.DisplayMetrics);

                TextView plainTextBox = new TextView(this);
                plainTextBox.Text = chemical.Name;
                plainTextBox.SetTextSize(ComplexUnitType.Sp, 12);
                plainTextBox.SetPadding(padding, padding, padding, padding);
                // Each cell names its column index explicitly, 0 to 4, so name, min, max, units
                // and description line up with the table's columns. Width wraps the text.
                plainTextBox.LayoutParameters = new TableRow.LayoutParams(0)
                {
                    Width = TableRow.LayoutParams.WrapContent
                };
                row.AddView(plainTextBox);

                TextView minPlainTextBox = new TextView(this);
                minPlainTextBox.Text = chemical.Min;
                minPlainTextBox.SetTextSize(ComplexUnitType.Sp, 12);
                minPlainTextBox.SetPadding(padding, padding, padding, padding);
                minPlainTextBox.LayoutParameters = new TableRow.LayoutParams(1)
                {
                    Width = TableRow.LayoutParams.WrapContent
                };
                row.AddView(minPlainTextBox);

                TextView maxPlainTextBox = new TextView(this);
                maxPlainTextBox.Text = chemical.Max;
                maxPlainTextBox.SetTextSize(ComplexUnitType.Sp, 12);
                maxPlainTextBox.SetPadding(padding, padding, padding, padding);
                maxPlainTextBox.LayoutParameters = new TableRow.LayoutParams(2)
                {
                    Width = TableRow.LayoutParams.WrapContent
                };
                row.AddView(maxPlainTextBox);

                TextView unitsPlainTextBox = new TextView(this);
                unitsPlainTextBox.Text = chemical.Units;
                unitsPlainTextBox.SetTextSize(ComplexUnitType.Sp, 12);
                unitsPlainTextBox.SetPadding(padding, padding, padding, padding);
                unitsPlainTextBox.LayoutParameters = new TableRow.LayoutParams(3)
                {
                    Width = TableRow.LayoutParams.WrapContent
                };
                row.AddView(unitsPlainTextBox);

                TextView descriptionPlainTextBox = new TextView(this);
                descriptionPlainTextBox.Text = chemical.Description;
                descriptionPlainTextBox.SetTextSize(ComplexUnitType.Sp, 12);
                descriptionPlainTextBox.SetPadding(padding, padding, padding, padding);
                descriptionPlainTextBox.LayoutParameters = new TableRow.LayoutParams(4)
                {
                    Width = TableRow.LayoutParams.WrapContent
                };
                row.AddView(descriptionPlainTextBox);

                chemicalsTable.AddView(row);
            }

            if (!string.IsNullOrEmpty(profile.MaterialState))
            {
                TextView materialStateDisplay = FindViewById<TextView>(Resource.Id.materialStateDisplay);
                materialStateDisplay.Text = profile.MaterialState;
            }

            // pH appears only when both ends exist, each with one decimal, so low 6.5 and high 8
            // show as "6.5 - 8.0".
            if (profile.PHLow != null && profile.PHHigh != null)
            {
                TextView pHDisplay = FindViewById<TextView>(Resource.Id.pHDisplay);
                pHDisplay.Text = $"{profile.PHLow:0.0} - {profile.PHHigh:0.0}";
            }

            if (!(string.IsNullOrEmpty(profile.Color)))
            {
                TextView colorDisplay = FindViewById<TextView>(Resource.Id.colorDisplay);
                colorDisplay.Text = profile.Color;
            }

            if (!(string.IsNullOrEmpty(profile.StrongOdorDesc)))
            {
                TextView strongOdorDisplay = FindViewById<TextView>(Resource.Id.strongOdorDisplay);
                strongOdorDisplay.Text = profile.StrongOdorDesc;
            }

            if (!(string.IsNullOrEmpty(profile.Layers)))
            {
                TextView layersDisplay = FindViewById<TextView>(Resource.Id.layersDisplay);
                layersDisplay.Text = profile.Layers;
            }

            // Unlike pH, either end alone is enough, and a missing end becomes empty: low 1.2 with
            // no high shows "1.20 - ". N2 uses the culture's group separator above 999.
            if (profile.SpecificGravityLow != null || profile.SpecificGravityHigh != null)
            {
                TextView specificGravityDisplay = FindViewById<TextView>(Resource.Id.specificGravityDisplay);
                specificGravityDisplay.Text = $"{(profile.SpecificGravityLow != null ? profile.SpecificGravityLow.Value.ToString("N2") : "")} - {(profile.SpecificGravityHigh != null ? profile.SpecificGravityHigh.Value.ToString("N2") : "")}";
            }

            // Uses the same either-end rule and N2 formatting as specific gravity.
            if (profile.FreeLiquidsLow != null || profile.FreeLiquidsHigh != null)
            {
                TextView freeLiquidsDisplay = FindViewById<TextView>(Resource.Id.freeLiquidsDisplay);
                freeLiquidsDisplay.Text = $"{(profile.FreeLiquidsLow != null ? profile.FreeLiquidsLow.Value.ToString("N2") : "")} - {(profile.FreeLiquidsHigh != null ? profile.FreeLiquidsHigh.Value.ToString("N2") : "")}";
            }

            if (!(string.IsNullOrEmpty(profile.StateCodes)))
            {
                TextView stateCodesDisplay = FindViewById<TextView>(Resource.Id.stateCodesDisplay);
                stateCodesDisplay.Text = profile.StateCodes;
            }

            if (!(string.IsNullOrEmpty(profile.PackingGroup)))
            {
                TextView packingGroupDisplay = FindViewById<TextView>(Resource.Id.packingGroupDisplay);
                packingGroupDisplay.Text = profile.PackingGroup;
            }

            if (profile.CertOfDestructionDisposalReq != null)
            {
                TextView certOfDestructionReqTextField = FindViewById<TextView>(Resource.Id.certOfDestructionReqTextField);
                // True shows as "1" and false as "0"; null leaves the field as it was.
                certOfDestructionReqTextField.Text = profile.CertOfDestructionDisposalReq.Value ? "1" : "0";
            }

            if (!(string.IsNullOrEmpty(profile.SpecialHandlingInstructions)))
            {
                TextView specialHandlingInstructionsTextField =
                    FindViewById<TextView>(Resource.Id.specialHandlingInstructionsTextField);
                specialHandlingInstructionsTextField.Text = profile.SpecialHandlingInstructions;
            }

            if (profile.DOTDermalCode != null)
            {
                TextView dOTDermalCodeTextField = FindViewById<TextView>(Resource.Id.dOTDermalCodeTextField);
                // Printed with ToString and no format, unlike the numeric ranges above.
                dOTDermalCodeTextField.Text = profile.DOTDermalCode.Value.ToString();
            }

            if (!(string.IsNullOrEmpty(profile.GCode)))
            {
                TextView gCodeTextField = FindViewById<TextView>(Resource.Id.gCodeTextField);
                gCodeTextField.Text = profile.GCode;
            }

            if (!(string.IsNullOrEmpty(profile.HCodes)))
            {
                TextView hCodesTextField = FindViewById<TextView>(Resource.Id.hCodesTextField);
                hCodesTextField.Text = profile.HCodes;
            }

            if (!(string.IsNullOrEmpty(profile.WCode)))
            {
                TextView wCodeTextField = FindViewById<TextView>(Resource.Id.wCodeTextField);
                wCodeTextField.Text = profile.WCode;
            }

            if (!(string.IsNullOrEmpty(profile.ApprovalStatus)))
            {
                TextView approvalStatusTextField = FindViewById<TextView>(Resource.Id.approvalStatusTextField);
                approvalStatusTextField.Text = profile.ApprovalStatus;
            }
        });
    }

    void DoBack()
    {
        DoClose();
    }

    /// <summary>
    /// Closing depends entirely on CloseAction, because nothing here finishes the activity.
    /// </summary>
    void DoClose()
    {
        if (CloseAction != null)
        {
            CloseAction();
        }
    }
}
