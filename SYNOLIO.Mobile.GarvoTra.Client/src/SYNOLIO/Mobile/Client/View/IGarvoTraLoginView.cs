/*
 * Extends the login view contract with a printer test handler and method.
 */
namespace SYNOLIO.Mobile.Client.View
{
    public interface IGarvoTraLoginView : ILoginView
    {
        Action TestPrinter { get; set; }
        void PerformPrinterTest();
    }
}
