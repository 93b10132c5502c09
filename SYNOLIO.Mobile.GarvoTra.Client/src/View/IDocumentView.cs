/*
 * Receives the document process entities the view builds its buttons from.
 */
using SYNOLIO.Mobile.Client.View;
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.View
{
    public interface IDocumentView : IView
    {
        void ConfigureButtons(IList<IDocumentProcessEntity> documents);
    }
}
