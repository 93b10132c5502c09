namespace SYNOLIO.Mobile.Entity.Mapping
{
    public enum MarkerIconType
    {
        /// <summary>
        /// IconImage is 0 and is the default.
        /// </summary>
        IconImage,
        TextBubble
    }
}
