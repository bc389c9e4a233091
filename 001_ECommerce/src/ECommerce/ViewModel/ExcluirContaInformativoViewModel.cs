/*
 * Exposes the logged-in user's company name for display, copied once from Global.UsuarioGlobal
 * when the view model is built.
 */
using eCommerce.ViewModel;
using Util;
using Command = Xamarin.Forms.Command;
using Api;
using Newtonsoft.Json;
using Model;


namespace eCommerce.ViewModel
{
    public class ExcluirContaInformativoViewModel : ViewModelBase
    {

        #region PROPERTIES

        private string nmEmpresa;
        public string NmEmpresa
        {
            get => nmEmpresa;
            set
            {
                nmEmpresa = value;
                Notify(nameof(NmEmpresa));
            }
        }
        #endregion

        #region CONSTRUTOR
        public ExcluirContaInformativoViewModel()
        {
            NmEmpresa = Global.UsuarioGlobal.NmEmpresa;
        }

        #endregion

    }
}
