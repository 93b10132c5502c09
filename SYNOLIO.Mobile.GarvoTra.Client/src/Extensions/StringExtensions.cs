/*
 * Builds a display label for a route group: its name, or "{PendingItems}X Jobs" (for example "3X
 * Jobs") when the name is blank.
 */
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.Extensions
{
    public static class StringExtensions
    {
        public static string ConvertToGroupName(this RouteGroupEntity routeGroupItem, bool ignoreType = false)
        {
            if (ignoreType)
            {
                if (string.IsNullOrWhiteSpace(routeGroupItem.Name))
                { return $"{routeGroupItem.PendingItems}X Jobs"; }

                return routeGroupItem.Name;
            }

            // Without ignoreType, a name is shown only for RunGroup groups; every other type gets
            // the pending-count label.
            if (routeGroupItem.RouteGroupType != RouteGroupType.RunGroup
                || string.IsNullOrWhiteSpace(routeGroupItem.Name))
            { return $"{routeGroupItem.PendingItems}X Jobs"; }

            return routeGroupItem.Name;
        }
    }
}
