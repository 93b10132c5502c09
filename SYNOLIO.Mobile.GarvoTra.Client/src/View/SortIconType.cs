/*
 * Names sort icon states; the last three names alias the first three.
 */
namespace SYNOLIO.Mobile.GarvoTra.Client.View
{
    public enum SortIconType
    {
        NoAction, 
        SmallSort, 
        BigSort,
        OrderedByProximity = BigSort, SortByProximity = SmallSort, Filter = NoAction
    }
}
