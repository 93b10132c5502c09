namespace SYNOLIO.Broadcast {
    /// <summary>
    /// Message contract; the flag below is the only shared state between handlers of one broadcast.
    /// </summary>
    public interface IBroadcastMessage {

        /// <summary>
        /// Tells the handler to stop listening or propegation and don't let anyone else hear this message
        /// move along, nothing to hear here
        /// </summary>
        bool Handled { get; set; }

    }
}
