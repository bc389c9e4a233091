/*
 * Loads the terms-of-use text for the current company into Texto when the view model is created
 * and reports any failure in a message.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace eCommerce.ViewModel
{
    public class TermosDeUsoViewModel : ViewModelBase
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

        public TermosDeUsoViewModel()
        {
            // The fetch is started without awaiting, so the constructor returns at once and Texto
            // arrives later through its notification.
            BuscarTermosDeUso();
        }

        private async Task BuscarTermosDeUso()
        {
            try
            {
                // A missing user or an id of 0 falls back to the company's own terms menu option.
                var menuOpcaoId = Global.UsuarioGlobal?.CdMenuOpcaoTermosDeUso ?? 0;
                if (menuOpcaoId == 0)
                    menuOpcaoId = (await Api.Empresa.EmpresaGetAsync(Global.CdEmpresa)).CdMenuOpcaoTermosDeUso;
                
                Texto = await Api.Ecommerce.MenusRodapeOpcaoHtmlGetAsync(Global.CdEmpresa, menuOpcaoId);
            }
            catch (Exception ex)
            {
                await Global.MessageService.ShowMessageAsync(ex.Message, "Erro");
            }
        }

    }
}
