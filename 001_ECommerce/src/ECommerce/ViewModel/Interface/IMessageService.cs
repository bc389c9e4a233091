/*
 * Alert contract; MessageService shows both kinds through DisplayAlert on the main page.
 */
using System.Threading.Tasks;

namespace eCommerce.ViewModel.Interface
{
    public interface IMessageService
    {
        Task ShowMessageAsync(string message, string title);
        Task<bool> ShowMessageYesNoAsync(string message, string title);
    }
}
