/*
 * Print text sizes; Small and Medium alias SMALL and MEDIUM.
 */
namespace SYNOLIO.Mobile.Entity
{
    public enum PrintTextSizeEnum
    {
        SMALL,
        MEDIUM,
        LARGE,
        SmallBold,
        LargeBold,
        Size30px,
        Small = SMALL,
        Medium = MEDIUM
    }
}
