/*
 * Loads the exchange-and-returns text for the current company into Texto when created, using the
 * menu option stored on the signed-in user.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace eCommerce.ViewModel
{
    public class TrocaDevolucaoViewModel : ViewModelBase
    {
        FormattedString _texto;
        public FormattedString Texto
        {
            get { return _texto; }
            set
            {
                _texto = value;
                Notify("Texto");
            }
        }

        public TrocaDevolucaoViewModel()
        {
            BuscarTrocaDevolucao();
        }

        private async Task BuscarTrocaDevolucao()
        {
            try
            {
                // With no signed-in user this throws inside the try, so the error is shown as a
                // message.
                Texto = await Api.Ecommerce.MenusRodapeOpcaoHtmlGetAsync(Global.CdEmpresa, Global.UsuarioGlobal.CdMenuOpcaoTrocaDevolucao);
            }
            catch (Exception ex)
            {
                await Global.MessageService.ShowMessageAsync(ex.Message, "Erro");
            }
        }

    }
}
