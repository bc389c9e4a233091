// Stand-in for ZXing.Net.Mobile's barcode scanner (namespace ZXing.Mobile): the camera is the device's.
// Scan opens a "scan" request on the device host; the device answers it with the code it reads
// (`scan CODE`), or cancels it.
using System.Threading.Tasks;
using Xamarin.Forms.Internals;

namespace ZXing.Mobile
{
    public class MobileBarcodeScanningOptions
    {
        public bool AutoRotate { get; set; }
        public bool TryHarder { get; set; }
        public bool TryInverted { get; set; }
    }

    public class MobileBarcodeScanner
    {
        public string TopText { get; set; }
        public string BottomText { get; set; }

        // The code read, or null when the scan is cancelled.
        public async Task<Result> Scan(MobileBarcodeScanningOptions options)
        {
            var text = await DeviceHost.Request("scan", TopText, BottomText);
            return text == null ? null : new Result(text, null, null, BarcodeFormat.QR_CODE);
        }
    }
}
