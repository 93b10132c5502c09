/*
 * Declares an empty, non-generic marker interface for request agents.
 */
namespace SYNOLIO.Mobile.Client.Request
{
    public interface IRequestAgent
    {
    }
}
