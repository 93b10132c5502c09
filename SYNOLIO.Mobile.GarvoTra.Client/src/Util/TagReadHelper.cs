/*
 * Passes a tag string set by a caller on to every subscriber of TagRead, with no subscribers it
 * does nothing.
 */
namespace SYNOLIO.Mobile.GarvoTra.Client.Util
{
   
    public class TagReadHelper : ITagReadHelper
    {
        public event System.EventHandler<string> TagRead;

        public void SetTag(string tag)
        {
            this.TagRead?.Invoke(this, tag);
        }
    }
}
