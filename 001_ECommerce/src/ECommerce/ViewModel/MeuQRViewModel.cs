/*
 * Supplies the CPF shown for the user's QR code, taking it from the logged-in user when present
 * and otherwise fetching the client record, with the fetch guarded by IsBusy.
 */
using System;
using Xamarin.Forms;

namespace eCommerce.ViewModel
{
    public class MeuQRViewModel : ViewModelBase
    {
        private string cpf;
        public string CPF
        {
            get => cpf;
            set
            {
                cpf = value;
                Notify("CPF");
            }
        }
        private bool _isBusy;
        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                _isBusy = value;
                Notify("IsBusy");
            }
        }

        public async System.Threading.Tasks.Task RetornaCpfCliente()
        {
            try
            {
                // A CPF already on the global user returns early, before the busy check and
                // without any request.
                if (!string.IsNullOrEmpty(Global.UsuarioGlobal.Cpf))
                {
                    CPF = Global.UsuarioGlobal.Cpf;
                    return;
                }

                if (IsBusy)
                    return;

                IsBusy = true;

                var cliente = await Api.Cliente.ClienteGetAsync();
                // A null client response leaves CPF null rather than failing.
                CPF = cliente?.Cpf;
            }
            catch (Exception ex)
            {
                await Global.MessageService.ShowMessageAsync("Não foi possível gerar o QRCode \n" + ex.Message, "Erro");
            }
            finally
            {
                IsBusy = false;
            }
        }


    }
}
