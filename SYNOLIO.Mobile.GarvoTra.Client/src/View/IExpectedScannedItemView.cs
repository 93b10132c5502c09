/*
 * Scanning list of expected items. The view reports barcodes, selection, search text and OK. It
 * gives feedback by vibrating and by playing a sound, with the error variant chosen by isError.
 */
using SYNOLIO.Mobile.Client.View;
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.View
{
    public interface IExpectedScannedItemView : IView
    {
        Action<string> BarcodeScanned { get; set; }
        Action<ExpectedScannedItem> SelectedItemChanged { get; set; }
        Action<string> SearchTextChanged { get; set; }
        Action OK { get; set; }
        void Vibrate();
        void PlaySound(bool isError = false);
        void SetSearchText(string text);
        void SetItems(List<ExpectedScannedItem> items);
        void SetSelectedItem(ExpectedScannedItem item);
    }
}
