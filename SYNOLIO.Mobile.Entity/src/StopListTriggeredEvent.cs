namespace SYNOLIO.Mobile.Entity
{
    /// <summary>
    /// Entity for the 'StopListTriggeredEvent' for the Additional Mapping.
    /// </summary>
    public class StopListTriggeredEvent
    {
        /// <summary>
        /// XML mapping target for a stop-list event, with Status kept as raw text.
        /// </summary>
        public string Status { get; set; }
               
        public string FileName { get; set; }        
        
        public DateTime Date { get; set; }
    }
}
