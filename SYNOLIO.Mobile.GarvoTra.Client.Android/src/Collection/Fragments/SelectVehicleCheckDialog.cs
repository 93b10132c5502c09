/*
 * Lists the checks recorded for one vehicle and reports the GUID of the tapped check to the host
 * through ISelectVehicleCheckDialogContext. NewInstance builds the title from the registration
 * number or the vehicle code, and stores the vehicle id in a Bundle. It also turns each entity
 * into display strings, kept both as CheckDetails and as parallel arrays. The arrays and the
 * Bundle are what survive recreation: OnSaveInstanceState writes them, OnCreate reads them back,
 * and GetData rebuilds the CheckDetails list from them when the list is empty. The row click
 * handler is attached on resume and removed on pause.
 */
using System;
using System.Collections.Generic;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client.Android;
using SYNOLIO.Mobile.Client.Android.Widgets;
using SYNOLIO.Mobile.Entity;
using Newtonsoft.Json;
using Resource = SYNOLIO.Mobile.Client.Android.Resource;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Collection.Fragments;

public class SelectVehicleCheckDialog : MobileDialogFragment, MobileDialogFragment.IMobileDialogEventListener
{
	private const string CancelButtonTag = "BUTTON_CANCEL";
	private const string StateKey = "SelectVehicleCheck_State";

	private global::Android.Views.View view;
	/// <summary>
	/// Looked up on every access, so it only works after OnCreateContentView has set view.
	/// </summary>
	private global::Android.Widget.ListView list => view.FindViewById<global::Android.Widget.ListView>(Resource.Id.checklog_list);
	/// <summary>
	/// Filled by SetData on a new instance; after recreation it starts empty and GetData refills it
	/// from the arrays.
	/// </summary>
	private readonly IList<CheckDetails> checks = new List<CheckDetails>();

	private global::Android.OS.Bundle state = new();

	/// <summary>
	/// Five parallel arrays indexed by row position: GUIDs maps a tapped row back to its check, and
	/// the others rebuild the rows after recreation.
	/// </summary>
	private string[] GUIDs;
	private int[] OwnerIDs;
	private string[] Types;
	private string[] Owners;
	private string[] Timestamps;

	protected ISelectVehicleCheckDialogContext SelectVehicleCheckContext => (ISelectVehicleCheckDialogContext) base.ParentContext;

	protected int VehicleID
	{
		get => state.GetInt("VehicleID"); 
		set => state.PutInt("VehicleID", value);
	}

	/// <summary>
	/// Example: a check with owner Self and type MidCheck gets the localized self and mid-check
	/// strings and its local time as short date plus HH:mm. Its GUID string is stored at the same
	/// index in GUIDs.
	/// </summary>
	private void SetData(IList<VehicleCheckEntity> entities)
	{
		Timestamps = new string[entities.Count];
		Owners = new string[entities.Count];
		GUIDs = new string[entities.Count];
		OwnerIDs = new int[entities.Count];
		Types = new string[entities.Count];

		for (int x = 0; x < entities.Count; x++)
		{
			var check = new CheckDetails
			{
				CheckTimestamp = $"{entities[x].Timestamp.ToLocalTime().ToShortDateString()} {entities[x].Timestamp.ToLocalTime().ToString("HH:mm")}",
				CheckOwner = GetCheckOwnerDescription(entities[x]),
				CheckOwnerID = entities[x].OwnerId.GetValueOrDefault(),
				CheckType = GetCheckTypeDescription(entities[x])
			};

			Timestamps[x] = check.CheckTimestamp;
			Owners[x] = check.CheckOwner;
			OwnerIDs[x] = check.CheckOwnerID;
			Types[x] = check.CheckType;

			// Kept as a string so it fits a string array in the saved state; OnItemSelected parses
			// it back into a Guid.
			GUIDs[x] = entities[x].GUID.ToString();
			checks.Add(check);
		}
	}

	private IList<CheckDetails> GetData()
	{
		// Rebuilds only while the list is empty, which after recreation means SetData never ran on
		// this instance.
		if (checks.Count == 0)
		{
			for (int x = 0; x < GUIDs.Length; x++)
			{
				var check = new CheckDetails()
				{
					CheckTimestamp = Timestamps[x],
					CheckOwner = Owners[x],
					CheckOwnerID = OwnerIDs[x],
					CheckType = Types[x]
				};
				checks.Add(check);
			}
		}

		return checks;
	}

	private string GetCheckOwnerDescription(VehicleCheckEntity check)
	{
		var description = string.Empty;

		switch (check.CheckOwner)
		{
			case VehicleCheckEntity.VehicleCheckOwner.Self:
				description = ApplicationEntry.AppContext.Resources.GetString(Resource.String.txt_vehicle_check_self);
				break;
			case VehicleCheckEntity.VehicleCheckOwner.InstantChange:
				description = ApplicationEntry.AppContext.Resources.GetString(Resource.String.txt_vehicle_check_instant_change);
				break;
			// Any owner value not listed, as well as Haulier, gets the haulier string.
			case VehicleCheckEntity.VehicleCheckOwner.Haulier:
			default:
				description = ApplicationEntry.AppContext.Resources.GetString(Resource.String.txt_vehicle_check_haulier);
				break;
		}

		return description;
	}

	private string GetCheckTypeDescription(VehicleCheckEntity check)
	{
		var description = string.Empty;

		switch (check.CheckType)
		{
			case VehicleCheckEntity.VehicleCheckType.PostCheck:
				description = ApplicationEntry.AppContext.Resources.GetString(Resource.String.txt_vehicle_check_post);
				break;
			case VehicleCheckEntity.VehicleCheckType.MidCheck:
				description = ApplicationEntry.AppContext.Resources.GetString(Resource.String.txt_vehicle_check_mid);
				break;
			// Any type value not listed, as well as PreCheck, gets the pre-check string.
			case VehicleCheckEntity.VehicleCheckType.PreCheck:
			default:
				description = ApplicationEntry.AppContext.Resources.GetString(Resource.String.txt_vehicle_check_pre);
				break;
		}

		return description;
	}

	public static SelectVehicleCheckDialog NewInstance(global::Android.App.Activity context, IList<VehicleCheckEntity> entities, VehicleEntity selectedVehicle, VehicleIdentifier vehicleIdentifier)
	{
		if (context is not ISelectVehicleCheckDialogContext)
		{
			throw new ArgumentException("context must implement ISelectVehicleCheckContext");
		}

		var fragment = new SelectVehicleCheckDialog();

		// The registration number is used only for that identifier; every other identifier puts
		// the vehicle code in the title.
		if (vehicleIdentifier == VehicleIdentifier.RegistrationNumber)
		{
			fragment.Title = string.Format(context.Resources.GetString(Resource.String.txt_checks_for_vehicle), selectedVehicle.RegistrationNo);
		}
		else
		{
			fragment.Title = string.Format(context.Resources.GetString(Resource.String.txt_checks_for_vehicle), selectedVehicle.VehicleCode);
		}

		fragment.VehicleID = selectedVehicle.VehicleId;
		fragment.SetData(entities);
		return fragment;
	}

	/// <summary>
	/// Saves the Bundle and all five arrays, which are needed to rebuild the rows and to map clicks
	/// to GUIDs after recreation.
	/// </summary>
	public override void OnSaveInstanceState(global::Android.OS.Bundle outState)
	{
		outState.PutBundle(StateKey, state);
		outState.PutStringArray("GUIDs", GUIDs);
		outState.PutStringArray("Timestamps", Timestamps);
		outState.PutStringArray("Owners", Owners);
		outState.PutIntArray("OwnerIDs", OwnerIDs);
		outState.PutStringArray("Types", Types);
		base.OnSaveInstanceState(outState);
	}

	public override void OnCreate(global::Android.OS.Bundle savedInstanceState)
	{
		if (savedInstanceState != null)
		{
			// Restored before base.OnCreate so the arrays are ready when OnCreateContentView calls
			// GetData.
			state = savedInstanceState.GetBundle(StateKey);
			GUIDs = savedInstanceState.GetStringArray("GUIDs");
			Timestamps = savedInstanceState.GetStringArray("Timestamps");
			Owners = savedInstanceState.GetStringArray("Owners");
			OwnerIDs = savedInstanceState.GetIntArray("OwnerIDs");
			Types = savedInstanceState.GetStringArray("Types");
		}

		base.OnCreate(savedInstanceState);
	}

	/// <summary>
	/// Paired with OnResume so the handler is removed on each pause and added on each resume, and
	/// repeated resumes don't stack handlers.
	/// </summary>
	public override void OnPause()
	{
		list.ItemClick -= OnItemSelected;
		base.OnPause();
	}

	public override void OnResume()
	{
		list.ItemClick += OnItemSelected;
		base.OnResume();
	}

	public override global::Android.Views.View? OnCreateContentView(global::Android.Views.LayoutInflater inflater, global::Android.Views.ViewGroup? container, global::Android.OS.Bundle? savedInstanceState)
	{
		view = inflater.Inflate(Resource.Layout.selectvehiclecheckdialog, null);

		// view must be set before this line because the list property looks itself up in view.
		list.Adapter = new VehicleCheckListAdapter(Activity, GetData());

		// The Cancel button is added here only when there is no saved state.
		if (savedInstanceState is null)
		{
			AddButton(ParentContext.Resources.GetString(global::Android.Resource.String.Cancel), CancelButtonTag, true);
		}

		// The dialog can't be dismissed by back or an outside tap, so it closes only through
		// Cancel or a row selection.
		Cancelable = false;

		return view;
	}

	#region DialogEventListener

	/// <summary>
	/// Makes this instance the listener, so button clicks arrive at DialogButtonClicked below.
	/// </summary>
	protected override IMobileDialogEventListener DialogEventListener => this;

	public void DialogButtonClicked(MobileDialogFragment dialog, string buttonTag)
	{
		if (buttonTag == CancelButtonTag)
		{
			Dismiss();
		}
	}

	private void OnDeleteClick(object sender, EventArgs e)
	{
	}

	#endregion

	private void OnItemSelected(object? s, global::Android.Widget.AdapterView.ItemClickEventArgs e)
	{
		Dismiss();
		// The position indexes GUIDs, which SetData or OnCreate filled in the same order as the
		// rows.
		SelectVehicleCheckContext.SelectVehicleCheck(new Guid(GUIDs[e.Position]));
	}

	public interface ISelectVehicleCheckDialogContext
	{
		void SelectVehicleCheck(Guid guid);
	}
}

/// <summary>
/// Display values for one row of the check list, built by SetData or rebuilt by GetData.
/// </summary>
public class CheckDetails
{
	public string CheckTimestamp;
	public string CheckOwner;
	public int CheckOwnerID;
	public string CheckType;
}
