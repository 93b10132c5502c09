/*
 * Plain message whose Handled flag, once set by a handler, stops later handlers receiving it.
 */
namespace SYNOLIO.Broadcast {
    public class BroadcastMessage : IBroadcastMessage {

        public bool Handled { get; set; }
        
    }
}
