/*
 * Drives a web-portal map fragment for guided navigation. The constructor builds the config and
 * registers callbacks for marker clicks, map load and speech, plus the alert, confirm and prompt
 * handlers. The host then calls StartGuidedNavigation, feeds positions through UpdateLocation,
 * fills three marker lists and calls RefreshMarkers to push their union to the map. Map calls are
 * skipped until OnMapLoaded sets isMapLoaded; that callback pushes the markers and zooms to the
 * first work item. Speech is created lazily on the first Speak callback, which blocks until
 * Android reports that the engine has initialised. Most methods catch exceptions and broadcast
 * them as notification messages.
 */
using System.Globalization;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Broadcast.Notification;
using SYNOLIO.Mobile.Mapping.Android.GuidedNavigation;
using WebPortalComponent;

namespace SYNOLIO.Mobile.Mapping.Android;
using Location = global::WebPortalComponent.Location;

public class GuidedNavigationHelper
{
    /// <summary>
    /// The same instance is handed to the config in the constructor, so positions passed to its
    /// UpdateLocation reach the map through that config.
    /// </summary>
    private readonly GuidedNavigationLocationOverride guidedNavigationLocationOverride;
    private readonly WebPortalFragment guidedNavigationFragment;
    private readonly GuidedNavigationConfig guidedNavigationConfig;
    private readonly IBroadcastController broadcastController;
    private readonly LogonInfo logonInfo;
    /// <summary>
    /// Set only by OnMapLoaded and never reset; RefreshMarkers, SetMapCenter and
    /// ZoomAndHighlightMarker do nothing while it is false.
    /// </summary>
    private bool isMapLoaded;
    /// <summary>
    /// Stored even when the fragment is null, so ZoomAndHighlightMarker can recentre on the newest
    /// position when it gets no marker id.
    /// </summary>
    private Location lastKnownLocation;
    private global::Android.Speech.Tts.TextToSpeech textToSpeechHandler;
    /// <summary>
    /// Speech state: ttsInitialised is checked outside the lock and set once the engine has
    /// answered; ttsAvailable becomes true only when that answer is Success; ttsInitialisedEvent is
    /// signalled by OnTTSInitialised.
    /// </summary>
    private object ttsInitialisationLock = new object();
    private volatile bool ttsInitialised = false;
    private bool ttsAvailable = false;
    private ManualResetEvent ttsInitialisedEvent = new ManualResetEvent(false);

    public System.Collections.Generic.List<ExternalOrder> WorkItemMarkers { get; private set; } = new System.Collections.Generic.List<ExternalOrder>();
    public System.Collections.Generic.List<ExternalOrder> DisposalSiteMarkers { get; private set; } = new System.Collections.Generic.List<ExternalOrder>();
    public System.Collections.Generic.List<ExternalOrder> LiftEventMarkers { get; private set; } = new System.Collections.Generic.List<ExternalOrder>();

    /// <summary>
    /// The last list sent to the map. ZoomAndHighlightMarker checks ids against it, so a marker
    /// added since the last RefreshMarkers cannot be zoomed to.
    /// </summary>
    private List<ExternalOrder> externalOrders = new List<ExternalOrder>();
    
    private GuidedNavigationMessageBoxHandler guidedNavigationMessageBoxHandler { get; set; }
    private string selectedMarkerId = string.Empty;
    public Action<string> GuidedNavigationWorkItemMarkerClicked { get; set; }

    /// <summary>
    /// Adapts the Java init listener to a .NET delegate; it derives from Java.Lang.Object so
    /// Android can call it.
    /// </summary>
    private class OnInitListener : Java.Lang.Object, global::Android.Speech.Tts.TextToSpeech.IOnInitListener
    {
        private readonly Action<global::Android.Speech.Tts.OperationResult> onInit;

        public OnInitListener(Action<global::Android.Speech.Tts.OperationResult> onInit)
        {
            this.onInit = onInit;
        }

        public void OnInit([global::Android.Runtime.GeneratedEnum] global::Android.Speech.Tts.OperationResult status)
        {
            this.onInit(status);
        }
    }
    
    public GuidedNavigationHelper(WebPortalFragment webPortalFragment, IBroadcastController broadcastController, LogonInfo logonInfo)
    {
        guidedNavigationFragment = webPortalFragment;
        this.broadcastController = broadcastController;

        guidedNavigationLocationOverride = new GuidedNavigationLocationOverride();
        guidedNavigationConfig = new GuidedNavigationConfig(this.broadcastController, guidedNavigationLocationOverride);

        // Registering call back handlers to configure the fragment with
        guidedNavigationConfig.WebPortalConfig.Callbacks.MapOrderClick.MapOrderClick = OnGuidedNavigationWorkItemMarkerClicked;
        // Until this callback fires, calls that need the map are dropped rather than queued.
        guidedNavigationConfig.WebPortalConfig.Callbacks.MapLoaded.MapLoaded = OnMapLoaded;
        guidedNavigationConfig.WebPortalConfig.Callbacks.TextToSpeech.Speak = OnSpeak;

        // Configure the message handler for the Guided Navigation
        guidedNavigationMessageBoxHandler = new GuidedNavigationMessageBoxHandler(this.broadcastController);
        // One handler instance serves alert, confirm and prompt dialogs.
        guidedNavigationConfig.MessageBoxHandler.AlertHandler = guidedNavigationMessageBoxHandler;
        guidedNavigationConfig.MessageBoxHandler.ConfirmHandler = guidedNavigationMessageBoxHandler;
        guidedNavigationConfig.MessageBoxHandler.PromptHandler = guidedNavigationMessageBoxHandler;

        this.logonInfo = logonInfo;
    }

    public void SetGuidedNavigationVisibility(global::Android.Views.ViewStates state)
    {
        if (guidedNavigationFragment != null)
        {
            guidedNavigationFragment.View.Visibility = state;
        }
    }

    public void StartGuidedNavigation()
    {
        try
        {
            if (guidedNavigationFragment != null)
            {
                // Hands the fragment the config built in the constructor, with its callbacks and
                // dialog handlers.
                guidedNavigationFragment.Configure(guidedNavigationConfig, logonInfo, "/");
            }
        }
        catch (Exception e)
        {
            this.broadcastController.BroadcastMessage(new NotificationMessage(e, nameof(this.StartGuidedNavigation)));
        }
    }
    
    public void EndGuidedNavigation()
    {
        try
        {
            if (textToSpeechHandler != null)
            {
                // Stop drops queued and current speech before Shutdown releases the engine.
                textToSpeechHandler.Stop();
                textToSpeechHandler.Shutdown();
            }

            if (guidedNavigationFragment != null)
            {
                guidedNavigationFragment.Dispose();
            }
        }
        catch (Exception e)
        {
            this.broadcastController.BroadcastMessage(new NotificationMessage(e, nameof(this.EndGuidedNavigation)));
        }
    }

    public void UpdateLocation(Location location)
    {
        this.lastKnownLocation = location;
        
        // Call for updating the screen about the current location.
        if (guidedNavigationFragment != null && guidedNavigationLocationOverride != null)
        {
            try
            {
                // Only forwarded when the fragment exists; lastKnownLocation above is updated
                // either way.
                guidedNavigationLocationOverride.UpdateLocation(location);
            }
            catch (Exception e)
            {
                this.broadcastController.BroadcastMessage(new NotificationMessage(e, nameof(this.UpdateLocation)));
            }
        }
    }
    
    public ExternalOrder GetWorkItemMarkerById(string markerId)
    {
        // Returns null when no work item has this id.
        return WorkItemMarkers.FirstOrDefault(x => x.Id.Equals(markerId));
    }

    public void AddWorkItemMarker(ExternalOrder marker)
    {
        // Work items are de-duplicated by Id; the disposal-site and lift-event lists below accept
        // duplicates.
        if (!(WorkItemMarkers.Any(m => marker.Id == m.Id)))
        {
            WorkItemMarkers.Add(marker);
        }
    }

    public void ClearWorkItemMarkers()
    {
        // Swaps in a new list instead of clearing, so callers holding the old list keep its
        // contents; the map itself keeps showing the old markers until RefreshMarkers runs.
        WorkItemMarkers = new System.Collections.Generic.List<ExternalOrder>();
    }
    
    public void AddDisposalSiteMarker(ExternalOrder marker)
    {
        DisposalSiteMarkers.Add(marker);
    }

    public void ClearDisposalSiteMarkers()
    {
        DisposalSiteMarkers = new System.Collections.Generic.List<ExternalOrder>();
    }
    
    public void AddLiftEventMarker(ExternalOrder marker)
    {
        LiftEventMarkers.Add(marker);
    }

    public void ClearLiftEventMarkers()
    {
        LiftEventMarkers = new System.Collections.Generic.List<ExternalOrder>();
    }

    public void RefreshMarkers()
    {
        if (guidedNavigationFragment != null && isMapLoaded)
        {
            try
            {
                // Work items come first, then disposal sites, then lift events; Union drops
                // repeats by ExternalOrder's equality, not by Id.
                externalOrders = WorkItemMarkers.Union(DisposalSiteMarkers).Union(LiftEventMarkers).ToList();

                // The success callback only writes to the console; failures reported by the map
                // are broadcast.
                guidedNavigationFragment.Gateway.SetMapExternalOrders(arg =>
                    {
                        Console.WriteLine("Success!");
                    }, externalOrders,
                    exception =>
                    {
                        this.broadcastController.BroadcastMessage(new NotificationMessage(exception));
                    });
            }
            catch (Exception e)
            {
                this.broadcastController.BroadcastMessage(new NotificationMessage(e, nameof(this.RefreshMarkers)));
            }
        }
    }

    public void SetMapCenter(SetMapCenterInput centerInput)
    {
        if (guidedNavigationFragment != null && isMapLoaded)
        {
            try
            {
                guidedNavigationFragment.Gateway.SetMapCenter(
                    arg =>
                    {
                        Console.WriteLine("Success!");
                    }, centerInput,
                    exception =>
                    {
                        this.broadcastController.BroadcastMessage(new NotificationMessage(exception));
                    });
            }
            catch (Exception e)
            {
                this.broadcastController.BroadcastMessage(new NotificationMessage(e, nameof(this.SetMapCenter)));
            }

        }
    }
    
    public void ZoomAndHighlightMarker(string markerId)
    {
        selectedMarkerId = markerId;
        // Three outcomes: a non-empty id present in externalOrders zooms to that marker at level
        // 10; an empty or null id with a known location recentres on that location at level 10;
        // anything else does nothing.
        if (guidedNavigationFragment != null && isMapLoaded && !string.IsNullOrEmpty(markerId) && externalOrders.Any(e => e.Id == markerId))
        {
            try
            {
                guidedNavigationFragment.Gateway.ZoomAndHighlightOrder(
                    arg =>
                    {
                        Console.WriteLine("Success!");
                    },
                    new ZoomAndHighlightOrderInput()
                    {
                        OrderId = markerId,
                        ZoomLevel = 10,
                        ZoomOptions = new ZoomOptions(),
                    },
                    exception =>
                    {
                        this.broadcastController.BroadcastMessage(new NotificationMessage(exception));
                    });
            }
            catch (Exception e)
            {
                this.broadcastController.BroadcastMessage(new NotificationMessage(e, nameof(this.ZoomAndHighlightMarker)));
            }
        }
        else if (guidedNavigationFragment != null && isMapLoaded && string.IsNullOrEmpty(markerId) && lastKnownLocation != null)
        {
            // SetMapCenter repeats the fragment and map-loaded checks, then sends the call.
            SetMapCenter(new SetMapCenterInput()
            {
                Coord = new Coord()
                {
                    Lat = lastKnownLocation.Lat,
                    Lng = lastKnownLocation.Lng
                },
                ZoomLevel = 10,
                ZoomOptions = new ZoomOptions(),
            });
        }
    }

    public ExternalOrder FindGuidedNavigationWorkItemMarkerById(string markerId)
    {
        return WorkItemMarkers.FirstOrDefault(gnm => gnm.Id == markerId);
    }
    
    private bool OnGuidedNavigationWorkItemMarkerClicked(MapOrderClickCallbackInput input)
    {
        // Reports the clicked order id to the subscriber and returns true whether or not one is
        // set.
        GuidedNavigationWorkItemMarkerClicked?.Invoke(input.Id);
        return true;
    }
    
    private bool OnMapLoaded(MapLoadedCallbackInput input)
    {
        // Must be set before RefreshMarkers, which returns early while the flag is false.
        this.isMapLoaded = true;

        // Runs before the zoom because ZoomAndHighlightMarker only accepts ids found in
        // externalOrders, which this call fills.
        this.RefreshMarkers();
        
        // The map was just loaded, so going forward we can zoom to the selected marker
        if (WorkItemMarkers?.Count > 0)
        {
            // With no work items this block is skipped and the map keeps its initial view.
            this.ZoomAndHighlightMarker(WorkItemMarkers[0].Id);
        }
        
        return true;
    }
    
    private bool OnSpeak(WebPortalComponent.Callbacks.TextToSpeech.SpeakRequest request)
    {
        // On the first call this blocks until the engine reports its init result; later calls
        // return at once.
        this.InitialiseTTS();

        // Text-to-speech was configured unsuccessfully. The "Speak" callback won't be fired.
        if (!this.ttsAvailable)
        {
            return false;
        }

        // Newer platforms take a Bundle plus a separate utterance id; older ones take a string
        // dictionary of parameters.
        if (global::Android.OS.Build.VERSION.SdkInt >= global::Android.OS.BuildVersionCodes.Kitkat) // Android version is 4.4 (API level 19) or higher
        {
            var mapParams = new global::Android.OS.Bundle();
            // The id is the text's hash, so identical texts share an utterance id.
            mapParams.PutString("utteranceId", request.Text.GetHashCode().ToString());
            // specify the playback volume for streaming text-to-speech, from 0.0 to 1.0 inclusive (default value is 1.0)
            mapParams.PutString("volume", "1");

            this.textToSpeechHandler.Speak(
                request.Text,
                request.Flush ? global::Android.Speech.Tts.QueueMode.Flush : global::Android.Speech.Tts.QueueMode.Add, 
                mapParams,
                request.Text.GetHashCode().ToString());
        }
        else
        {
            this.textToSpeechHandler.Speak(
                request.Text, 
                request.Flush ? global::Android.Speech.Tts.QueueMode.Flush : global::Android.Speech.Tts.QueueMode.Add, 
                new Dictionary<string, string>
                {
                    { "utteranceId", request.Text.GetHashCode().ToString() },
                    { "volume", "1" } // specify the playback volume for streaming text-to-speech, from 0.0 to 1.0 inclusive (default value is 1.0)
                });
        }

        return true;
    }
    
    private void InitialiseTTS()
    {
        // TTS object has not been set up yet, so initialise it.
        if (!this.ttsInitialised)
        {
            lock (this.ttsInitialisationLock)
            {
                // The constructor starts initialisation asynchronously; the listener calls
                // OnTTSInitialised when it finishes.
                this.textToSpeechHandler = new global::Android.Speech.Tts.TextToSpeech(
                    global::Android.App.Application.Context, 
                    new OnInitListener(this.OnTTSInitialised));
                
                // Wait until initialisation started in the above call is complete.
                this.ttsInitialisedEvent.WaitOne();
                // Set even when initialisation failed, so there is no retry and ttsAvailable stays
                // false.
                this.ttsInitialised = true;
            }
        }
    }
    
    private void OnTTSInitialised([global::Android.Runtime.GeneratedEnum] global::Android.Speech.Tts.OperationResult status)
    {
        try
        {
            // use a 2-letter language code from ISO 639-1
            // use a 2-letter country code from ISO 3166-1
            if (status == global::Android.Speech.Tts.OperationResult.Success)
            {
                // The locale combines the UI culture's language with the current region, for
                // example "en" and "GB" giving en_GB.
                if (CultureInfo.CurrentUICulture.TwoLetterISOLanguageName != null)
                {
                    var ttsLanguageCode = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
                    var ttsCountryCode = RegionInfo.CurrentRegion.TwoLetterISORegionName;
                    this.textToSpeechHandler.SetLanguage(new Java.Util.Locale(ttsLanguageCode, ttsCountryCode));
                }
                
                // Reached only on Success, after the language was applied.
                this.ttsAvailable = true;
            }
        }
        finally
        {
            // Signalled in finally so the thread blocked in InitialiseTTS is released even if
            // setting the locale throws.
            this.ttsInitialisedEvent.Set();
        }
    }
}
