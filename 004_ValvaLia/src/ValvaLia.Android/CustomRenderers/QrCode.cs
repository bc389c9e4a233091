/*
 * Scans a barcode with ZXing's mobile scanner, showing the given top and bottom text, and returns
 * the decoded text.
 */
using eCommerce.ViewModel.Interface;
using System.Threading.Tasks;
using ZXing.Mobile;

namespace ValvaLia.Droid.CustomRendereres
{
    public class QrCode : IQrCode
    {
        public async Task<string> ScanAsync(string _topText, string _bottomText)
        {
            var options = new MobileBarcodeScanningOptions
            {
                AutoRotate = false,
                TryInverted = true,
                TryHarder = true
            };
            var scanner = new MobileBarcodeScanner
            {
                TopText = _topText,
                BottomText = _bottomText
            };

            var result = await scanner.Scan(options);
            // A null result becomes an empty string, so callers never receive null.
            return result is not null ? result.Text : string.Empty;
        }
    }
}
