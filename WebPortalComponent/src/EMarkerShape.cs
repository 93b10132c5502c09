/*
 * Lists marker shapes, valued zero through four in declaration order.
 */
namespace WebPortalComponent
{
    public enum EMarkerShape { WasteContainer, WasteContainerIcon, Terminal, CIRCLE, CUSTOMER_SITE };
}
