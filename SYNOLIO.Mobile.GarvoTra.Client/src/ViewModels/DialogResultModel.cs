using System.Threading.Tasks;
using GalaSoft.MvvmLight;

namespace SYNOLIO.Mobile.GarvoTra.Client.ViewModels
{
    /// <summary>
    /// A dialog's view model; the dialog's result is set through DialogResult and awaited on its Task.
    /// </summary>
    public abstract class DialogResultModel<T> : ViewModelBase
    {
        public TaskCompletionSource<T> DialogResult { get; } = new TaskCompletionSource<T>();
    }
}
