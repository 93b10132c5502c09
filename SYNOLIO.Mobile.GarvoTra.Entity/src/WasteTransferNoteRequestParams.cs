/*
 * Request parameters holding one job id, typed against the generic base.
 */
using SYNOLIO.Mobile.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Entity
{
    public class WasteTransferNoteRequestParams : BaseRequestParams<WasteTransferNoteRequestParams>
    {
        public int JobId { get; set; }
    }
}
