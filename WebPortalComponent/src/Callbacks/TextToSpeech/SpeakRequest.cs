/*
 * Request passed to the ITextToSpeech.Speak delegate: the text and a Flush flag.
 */
namespace WebPortalComponent.Callbacks.TextToSpeech;

public class SpeakRequest
{
    public string Text { get; set; }
    public bool Flush { get; set; }
}
