/*
 * Implements Config.IWebPortalConfig with Callbacks implemented explicitly, so it is reachable
 * only through that interface.
 */
namespace WebPortalComponent;

public class WebPortalConfig : Config.IWebPortalConfig
{
    public ILocationOverride LocationOverride { get; set; }
    public bool EnableDebugging { get; set; }
    public Action RootUrlInvalid { get; set; }

    Config.ICallback Config.IWebPortalConfig.Callbacks { get; set; }
}
