using SYNOLIO.Mobile.Hardware.Services.Interface;

namespace SYNOLIO.Mobile.Entity
{
    /// <summary>
    /// Mobnile XML mapping for Hardware Stoplist Update.
    /// </summary>
    public class StoplistUpdate : SYNOLIO.Mobile.Hardware.Services.Interface.IStoplistUpdate
    {
        /// <summary>
        /// Gets or sets ListId.
        /// </summary>
        public Guid ListId { get; set; }

        /// <summary>
        /// Gets or sets Status .
        /// </summary>
        public string Status { get; set; }

        /// <summary>
        /// Gets or sets Date .
        /// </summary>
        public DateTime Date { get; set; }

        /// <summary>
        /// Gets or sets ExportReference.
        /// </summary>
        public string ExportReference { get; set; }

        /// <summary>
        /// Gets or sets IType.
        /// </summary>
        public string IType { get; set; }

        /// <summary>
        /// Gets or sets FileData.
        /// </summary>
        public string FileData { get; set; }
    }
}
