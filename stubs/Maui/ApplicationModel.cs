// Stand-in of Microsoft.Maui.ApplicationModel (Microsoft.Maui.Essentials): nothing to set up off Android.
namespace Microsoft.Maui.ApplicationModel
{
    public static class Platform
    {
        public static void Init(object application)
        {
        }
    }
}
