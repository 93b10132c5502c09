/*
 * View contract for editing one mobile entity: the controller sets it, reads it back, and handles
 * Save and RetrySending.
 */
namespace SYNOLIO.Mobile.Client.View
{
    public interface IEntityEditorView : IView
    {
        Action Save { get; set; }
        Action RetrySending { get; set; }
        void SetEntity(SYNOLIO.Mobile.Entity.IMobileEntity entity);
        SYNOLIO.Mobile.Entity.IMobileEntity GetEntity();
    }
}
