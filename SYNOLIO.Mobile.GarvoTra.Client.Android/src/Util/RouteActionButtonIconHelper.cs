/*
 * Translates icon names and action types from the work item action bar entity into integer values
 * through two fixed lookup tables.
 */
using SYNOLIO.Mobile.GarvoTra.Entity;
using IconName = SYNOLIO.Mobile.GarvoTra.Entity.WorkItemActionBarButtonEntity.IconName;
using ActionType = SYNOLIO.Mobile.GarvoTra.Entity.WorkItemActionBarButtonEntity.ActionType;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Util;

public static class RouteActionButtonIconHelper
{
    /// <summary>
    /// Icon names absent from this table make GetIcon return 0.
    /// </summary>
    private static readonly Dictionary<IconName, int> IconMapping = new()
    {
        { IconName.arrow_back, 2131231215 },
        { IconName.done_all, 2131231182 },
        { IconName.assignment, 2131231519 },
        { IconName.assignment_ind, 2131231523 },
        { IconName.assignment_late, 2131231527 },
        { IconName.assignment_return, 2131231531 },
        { IconName.assignment_returned, 2131231535 },
        { IconName.assignment_turned_in, 2131231539 },
        { IconName.all_inbox, 2131231543 },
        { IconName.arrow_advance, 2131231515 },
        { IconName.person_add_white, 2131231441 },
    };

    /// <summary>
    /// Only Success and Warning have entries; every other action type makes GetButtonColour return
    /// 0.
    /// </summary>
    private static readonly Dictionary<ActionType, int> ButtonColourMapping = new()
    {
        { ActionType.Success, 2131231870 },
        { ActionType.Warning, 2131231806 },
    };

    public static int GetIcon(IconName iconName)
    {
        // GetValueOrDefault returns the int default, 0, for a missing key instead of throwing.
        return IconMapping.GetValueOrDefault(iconName);
    }

    public static int GetButtonColour(ActionType buttonAction)
    {
        return ButtonColourMapping.GetValueOrDefault(buttonAction);
    }
}
