/*
 * Shows alerts on Application.Current.MainPage. The yes/no variant returns true when Sim is
 * chosen.
 */
using System.Threading.Tasks;
using Xamarin.Forms;

namespace eCommerce.Views.Implementacao
{
    public class MessageService : ViewModel.Interface.IMessageService
    {
        public async Task ShowMessageAsync(string message, string title)
        {
            // DisplayAlert takes the title first, the reverse of this method's parameter order.
            await Application.Current.MainPage.DisplayAlert(title, message, "OK");
        }

        public async Task<bool> ShowMessageYesNoAsync(string message, string title)
        {
            return await Application.Current.MainPage.DisplayAlert(title, message, "Sim", "Não");
        }
    }
}
