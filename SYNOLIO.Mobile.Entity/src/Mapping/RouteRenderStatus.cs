/*
 * Route rendering states; Route constructors set None, and Rendered and Completed both equal
 * RenderFinished.
 */
namespace SYNOLIO.Mobile.Entity.Mapping
{
    public enum RouteRenderStatus
    {
        None,
        RenderInProgress,
        RenderFinished,
        RenderFailed,
        Empty,
        Rendering = RenderInProgress,
        Rendered = RenderFinished,
        Completed = RenderFinished,
        Error = RenderFailed
    }
}
