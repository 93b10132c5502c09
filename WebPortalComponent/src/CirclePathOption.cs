// a class that represents optioins to be passed on a circle

namespace WebPortalComponent
{
    /// <summary>
    /// Drawing options for the circle around an external order.
    /// </summary>
    public class CirclePathOption
    {
        public string color;
        public int opacity;

    }

}
