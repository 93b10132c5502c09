namespace SYNOLIO.Mobile.GarvoTra.Client.Models
{
    /// <summary>
    /// A container tag as typed or scanned, and the last formatted value written back for it.
    /// </summary>
    public class TagModel
    {
        public string Tag { get; set; }
        public string LastFormattedTag { get; set; }

        // The formatted value written back raises the same change again; that one is not processed.
        public bool ShouldProcessTagChange(string tag)
        {
            return tag != LastFormattedTag;
        }
    }
}
