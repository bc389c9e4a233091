/*
 * Scans a code asynchronously into text; Android registers QrCode for it.
 */
using System.Threading.Tasks;

namespace eCommerce.ViewModel.Interface
{
    public interface IQrCode
    {
        Task<string> ScanAsync(string topText, string bottomText);
    }
}
