/*
 * Loads the "about us" footer option as formatted text, using the company code and the user's
 * configured menu option. The load starts from the constructor without being awaited, and a
 * failure is shown as an error message.
 */
using System;
using System.Threading.Tasks;
using Model;
using Util;
using Xamarin.Forms;

namespace eCommerce.ViewModel
{
    public class SobreNosViewModel : ViewModelBase
    {

        private FormattedString _texto;
        public FormattedString Texto { get => _texto; set { _texto = value; Notify("Texto"); } }

        public SobreNosViewModel()
        {
            BuscarSobreNos();
        }

        private async Task BuscarSobreNos()
        {
            try
            {
                Texto = await Api.Ecommerce.MenusRodapeOpcaoHtmlGetAsync(Global.CdEmpresa, Global.UsuarioGlobal.CdMenuOpcaoSobreNos);
            }
            catch (Exception ex)
            {
                await Global.MessageService.ShowMessageAsync(ex.Message, "Erro");
            }
        }


    }
}
