/*
 * Chooses which identifier the route job view takes as input; the later names are aliases of
 * Serial and Tag.
 */
namespace SYNOLIO.Mobile.GarvoTra.Client.RouteJob.View
{
    public enum RouteJobInputFieldMode
    {
        None,
        Serial,
        Tag,
        SerialNo = Serial,
        UseSerialNumber = Serial,
        UseTag = Tag
    }
}
