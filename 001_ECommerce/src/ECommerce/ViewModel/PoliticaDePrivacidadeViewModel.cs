/*
 * Loads the privacy policy as formatted text from the footer menu option set for the current user
 * and company, and shows any load error as a message.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace eCommerce.ViewModel
{
    /// <summary>
    /// Classe referente para exibir a política de privacidade.
    /// </summary>
    public class PoliticaDePrivacidadeViewModel : ViewModelBase
    {
        private FormattedString _texto;

        public FormattedString Texto
        {
            get { return _texto; }
            set
            {
                _texto = value;
                Notify(nameof(Texto));
            }
        }

        public PoliticaDePrivacidadeViewModel()
        {
            // The load starts without being awaited, so the constructor returns before Texto is
            // filled and the binding updates when Texto is later set.
            BuscarPoliticaDePrivacidade();
        }

        private async Task BuscarPoliticaDePrivacidade()
        {
            try
            {
                this.Texto = await Api.Ecommerce.MenusRodapeOpcaoHtmlGetAsync(Global.CdEmpresa, Global.UsuarioGlobal.CdMenuOpcaoPoliticaPrivacidade);
            }
            catch (Exception e)
            {
                await Global.MessageService.ShowMessageAsync(e.Message, "Erro");
            }
        }
    }
}
