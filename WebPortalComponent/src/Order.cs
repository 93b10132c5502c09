/*
 * Order type declared with no members of its own.
 */
namespace WebPortalComponent
{
    public class Order
    {
    }
}
