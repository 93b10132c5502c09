/*
 * Names the client operating system; zero means none was given.
 */
namespace SYNOLIO.Mobile
{
    public enum ClientPlatform
    {
        Unspecified = 0,
        Windows = 1,
        Android = 2, 
        iOS = 3,
    }
}
