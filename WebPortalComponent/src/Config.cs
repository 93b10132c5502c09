/*
 * Declares the configuration object the web portal component is set up with, together with the
 * callback contracts a host fills in and the small data types passed through them. Config groups
 * the portal settings, a navigation log and message box handlers. IWebPortalConfig exposes an
 * ICallback whose slots are delegates returning bool, and each callback receives one of the input
 * types declared at the bottom.
 */
using SYNOLIO.Mobile.Mapping.Android.GuidedNavigation;
using Java.Interop;
using WebPortalComponent.Callbacks;
using WebPortalComponent.Callbacks.TextToSpeech;

namespace WebPortalComponent;

public class Config
{
    public IWebPortalConfig WebPortalConfig { get; internal set; }
    public GuidedNavigationLog Log { get; set; }
    public IMessageBoxHandler MessageBoxHandler { get; internal set; }

    public interface IWebPortalConfig
    {
        /// <summary>
        /// The setter is internal, so only code inside this assembly can assign callbacks through
        /// the interface.
        /// </summary>
        ICallback Callbacks { get; internal set; }
    }


    public interface ICallback
    {
        IMapOrderClick MapOrderClick { get; set; }
        IMapLoaded MapLoaded { get; set; }
        ITextToSpeech TextToSpeech { get; set; }
    }

    public interface IMapLoaded
    {
        Func<MapLoadedCallbackInput, bool> MapLoaded { get; set; }
    }

    public interface IMapOrderClick
    {
        Func<MapOrderClickCallbackInput, bool> MapOrderClick { get; set; }
    }

    public interface IMessageBoxHandler
    {
        GuidedNavigationMessageBoxHandler
            AlertHandler { get; set; }

        GuidedNavigationMessageBoxHandler
            ConfirmHandler { get; set; }

        GuidedNavigationMessageBoxHandler
            PromptHandler { get; set; }
    }

    public interface ITextToSpeech
    {
        Func<SpeakRequest, bool> Speak { get; set; }
    }
}

public class Location
{
    public double Lat { get; set; }
    public double Lng { get; set; }
    public double Bearing { get; set; }
    public double Speed { get; set; }
    public double Accuracy { get; set; }
    public DateTime TimeStamp { get; set; }
}

public class Coord
{
    public double Lat { get; set; }
    public double Lng { get; set; }
}

public class ZoomAndHighlightOrderInput
{
    public string OrderId { get; internal set; }
    public int ZoomLevel { get; internal set; }
    public ZoomOptions ZoomOptions { get; internal set; }
}

public class ZoomOptions { }


public class MapOrderClickCallbackInput
{
    public string Id { get; internal set; }
}

/// <summary>
/// Carries no data; MapLoaded callbacks receive it only as a signal.
/// </summary>
public class MapLoadedCallbackInput
{
}
