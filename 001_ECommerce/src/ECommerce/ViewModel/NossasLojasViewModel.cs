/*
 * Loads the branches (Filial) of the current company from the API and offers commands that open
 * WhatsApp, the phone dialer or the mail client for one branch. Each command takes the Filial as
 * its parameter, builds a URI from that branch's fields and passes it to the Xamarin.Essentials
 * Launcher. If building or launching fails, an error dialog is shown instead of the exception
 * escaping. BuscaListaFiliais uses IsBusy to skip overlapping calls, and it swaps in a new
 * collection through the ListaFiliais setter.
 */
using Model;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace eCommerce.ViewModel
{
    public class NossasLojasViewModel : ViewModelBase
    {
        private ObservableCollection<Filial> listaFiliais;
        /// <summary>
        /// The setter raises a change notification, so assigning a new collection in
        /// BuscaListaFiliais refreshes the binding.
        /// </summary>
        public ObservableCollection<Filial> ListaFiliais
        {
            get { return listaFiliais; }
            set { listaFiliais = value; Notify(nameof(ListaFiliais)); }
        }

        /// <summary>
        /// Serves as the view's loading flag and as the guard that stops BuscaListaFiliais from
        /// running twice at once.
        /// </summary>
        private bool _isBusy;
        public bool IsBusy
        {
            get { return _isBusy; }
            set { _isBusy = value; Notify(nameof(IsBusy)); }
        }

        /// <summary>
        /// Each of the three commands expects the Filial being acted on as its command parameter.
        /// </summary>
        public ICommand AbreWhatsappCommand { get; set; }
        public ICommand AbreTelefoneCommand { get; set; }
        public ICommand AbreEmailCommand { get; set; }

        public NossasLojasViewModel()
        {
            ListaFiliais = new ObservableCollection<Filial>();

            //Command que abre whatsapp
            AbreWhatsappCommand = new Command<Filial>(async (loja) =>
            {
                try
                {
                    // The greeting names the branch by AppNome, placed between asterisks, and ends
                    // with a newline.
                    string mensagem = "Olá, sou cliente da Loja: *" + loja.AppNome + "* e estou com uma dúvida.\n";

                    await Xamarin.Essentials.Launcher.OpenAsync(new Uri($"whatsapp://send?phone=" + loja.WhatsAppNumero + "&text=" + mensagem));
                }
                catch (Exception)
                {
                    await Global.MessageService.ShowMessageAsync("Não foi possível abrir o WhatsApp.", "Erro");
                }
            });

            //Command que abre Telefone
            AbreTelefoneCommand = new Command<Filial>(async (loja) =>
            {
                try
                {
                    // A tel: URI hands TelefoneNumero to the device's dialer.
                    await Xamarin.Essentials.Launcher.OpenAsync(new Uri("tel:" + loja.TelefoneNumero));
                }
                catch (Exception)
                {
                    await Global.MessageService.ShowMessageAsync("Não foi possível abrir o Telefone.", "Erro");
                }
            });

            //Command que abre E-mail
            AbreEmailCommand = new Command<Filial>(async (loja) =>
            {
                try
                {
                    string mensagem = "";
                    // The subject becomes "Loja: " followed by AppNome, and mensagem leaves the
                    // body empty.
                    await Xamarin.Essentials.Launcher.OpenAsync(new Uri("mailto:" + loja.EmailPedido + "?subject=Loja: " + loja.AppNome + "&body=" + mensagem));
                }
                catch (Exception)
                {
                    await Global.MessageService.ShowMessageAsync("Não foi possível abrir E-mail.", "Erro");
                }
            });
        }

        public async Task BuscaListaFiliais()
        {
            // A second call made during a load returns at once without fetching.
            if (IsBusy)
                return;
            IsBusy = true;

            try
            {
                var response = await Api.Lojas.ListaFiliaisGetAsync(Global.CdEmpresa);
                // A null response keeps the current list as it is.
                if (response != null)
                    ListaFiliais = new ObservableCollection<Filial>(response);
            }
            catch (Exception erro)
            {
                await Global.MessageService.ShowMessageAsync(erro.Message, "Erro");
            }
            finally
            {
                // Runs after both success and error, so a failed load does not block later calls.
                IsBusy = false;

            }
        }

    }
}
