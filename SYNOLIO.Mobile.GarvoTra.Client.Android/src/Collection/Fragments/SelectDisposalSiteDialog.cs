/*
 * Shows a list of disposal site names with radio buttons for find on map, navigate and
 * turn-by-turn. It reports the tapped row index and the chosen mode to the host through
 * ISelectDisposalSiteDialogContext. NewInstance checks that the activity implements that interface
 * and fills a Bundle with the names and the navigation setting. That Bundle is saved and restored
 * with the instance state, so the list and the setting survive recreation. When navigation is
 * disabled, the navigate and turn-by-turn rows are hidden and get no click handlers.
 */
namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Collection.Fragments;

using System;
using System.Collections.Generic;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client.Android.Widgets;

public class SelectDisposalSiteDialog : MobileDialogFragment
{
	private const string StateKey = "SelectDisposalSite_State";

	/// <summary>
	/// Backs Names and EnableNavigation, so both live in one Bundle that OnSaveInstanceState stores
	/// under StateKey and OnCreate restores.
	/// </summary>
	private global::Android.OS.Bundle state = new();

	/// <summary>
	/// The cast relies on the interface check made in NewInstance.
	/// </summary>
	protected ISelectDisposalSiteDialogContext SelectDisposalSiteContext => (ISelectDisposalSiteDialogContext) base.ParentContext;

	protected IList<string> Names
	{
		get => state.GetStringArrayList("Names"); 
		set => state.PutStringArrayList("Names", value);
	}

	protected bool EnableNavigation
	{
		get => state.GetBoolean("EnableNavigation"); 
		set => state.PutBoolean("EnableNavigation", value);
	}

	public static SelectDisposalSiteDialog NewInstance(global::Android.App.Activity context, List<string> names)
	{
		if (context is not ISelectDisposalSiteDialogContext)
		{
			throw new ArgumentException("context must implement ISelectDisposalSiteDialogContext");
		}

		var fragment = new SelectDisposalSiteDialog();

		fragment.Title = context.Resources.GetString(Resource.String.txt_select_disposal_site);
		// Read once from the configuration and kept in the Bundle, so a restored dialog uses the
		// value it was opened with.
		fragment.EnableNavigation = GarvoTraConfigurationCollection.Instance.EnableNavigation;

		fragment.Names = names;

		return fragment;
	}

	public override void OnSaveInstanceState(global::Android.OS.Bundle outState)
	{
		outState.PutBundle(StateKey, state);
		base.OnSaveInstanceState(outState);
	}

	public override void OnCreate(global::Android.OS.Bundle savedInstanceState)
	{
		if (savedInstanceState != null)
		{
			// Replaces the freshly created Bundle with the saved one before the base call, so the
			// content view built later sees the restored names.
			state = savedInstanceState.GetBundle(StateKey);
		}
		base.OnCreate(savedInstanceState);
	}

	public override global::Android.Views.View? OnCreateContentView(global::Android.Views.LayoutInflater inflater, global::Android.Views.ViewGroup? container, global::Android.OS.Bundle? savedInstanceState)
	{
		var view = inflater.Inflate(Resource.Layout.selectdisposalsitedialog, null);
		var list = view.FindViewById<global::Android.Widget.ListView>(Resource.Id.dialog_site_list);
		var FindOnMap = view.FindViewById<global::Android.Widget.RadioButton>(Resource.Id.rad_find_on_map);
		var Navigate = view.FindViewById<global::Android.Widget.RadioButton>(Resource.Id.rad_navigate);
		var TurnByTurn = view.FindViewById<global::Android.Widget.RadioButton>(Resource.Id.rad_turn_by_turn);

		// Rows appear in Names order, so the Position reported on click is an index into the list
		// passed to NewInstance.
		list.Adapter = new global::Android.Widget.ArrayAdapter<string>(base.ParentContext, global::Android.Resource.Layout.SimpleListItem1, Names);

		// Each radio button's click unchecks the other two, which keeps the three choices mutually
		// exclusive.
		FindOnMap.Click += (s, e) =>
		{
			Navigate.Checked = false;
			TurnByTurn.Checked = false;
		};

		// Without navigation, Navigate and TurnByTurn get no handlers and their rows are made
		// Invisible, which keeps their space in the layout.
		if (EnableNavigation)
		{
			Navigate.Click += (s, e) =>
			{
				FindOnMap.Checked = false;
				TurnByTurn.Checked = false;
			};

			TurnByTurn.Click += (s, e) =>
			{
				FindOnMap.Checked = false;
				Navigate.Checked = false;
			};
		}
		else
		{
			var navigateLinearLayout = view.FindViewById<global::Android.Widget.LinearLayout>(Resource.Id.navigateLinearLayout);
			if (navigateLinearLayout is not null) navigateLinearLayout.Visibility = global::Android.Views.ViewStates.Invisible;

			var turnbyturnLinearLayout = view.FindViewById<global::Android.Widget.LinearLayout>(Resource.Id.turnbyturnLinearLayout);
			if (turnbyturnLinearLayout is not null) turnbyturnLinearLayout.Visibility = global::Android.Views.ViewStates.Invisible;
		}

		list.ItemClick += (s, e) =>
		{
			// Dismisses first and then reports. Navigate takes priority over TurnByTurn if both
			// are checked, and find on map is used when neither is.
			Dismiss();
			if (Navigate.Checked)
			{
				SelectDisposalSiteContext.SelectDisposalSite(e.Position, NavigationTypeEnum.NavigationType);
			}
			else if (TurnByTurn.Checked)
			{
				SelectDisposalSiteContext.SelectDisposalSite(e.Position, NavigationTypeEnum.TurnByTurnType);
			}
			else
			{
				SelectDisposalSiteContext.SelectDisposalSite(e.Position, NavigationTypeEnum.FindOnMapType);
			}
		};

		return view;
	}

	public interface ISelectDisposalSiteDialogContext
	{
		void SelectDisposalSite(int index, NavigationTypeEnum type);
	}
}
