namespace SYNOLIO.Mobile.Client.View
{
    public interface IBoxView : IView
    {
    }
}
