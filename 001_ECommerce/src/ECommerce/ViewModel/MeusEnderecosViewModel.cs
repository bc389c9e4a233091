/*
 * Manages the customer's address list. BuscaEnderecos loads it, the new and edit commands open the
 * address form, and the delete command removes an entry after confirmation. Loading and deleting
 * share the IsBusy flag, while navigation to the form runs without it.
 */
using Model;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace eCommerce.ViewModel
{
    public class MeusEnderecosViewModel : ViewModelBase
    {
        bool _isBusy = false;
        /// <summary>
        /// Stays null until BuscaEnderecos succeeds, since the constructor does not create it.
        /// </summary>
        ObservableCollection<Endereco> listaEnderecos;

        public ICommand NovoEnderecoCommand { get; set; }
        public ICommand EditarEnderecoCommand { get; set; }
        public ICommand ExcluirEnderecoCommand { get; set; }
        public bool IsBusy
        {
            get
            {
                return _isBusy;
            }

            set
            {
                _isBusy = value;
                Notify("IsBusy");
            }
        }
        public ObservableCollection<Endereco> ListaEnderecos
        {
            get => listaEnderecos;
            set
            {
                listaEnderecos = value;
                Notify("ListaEnderecos");
            }
        }

        public MeusEnderecosViewModel()
        {
            EditarEnderecoCommand = new Xamarin.Forms.Command<Endereco>(async (Endereco endereco) => await EditarEndereco(endereco));
            ExcluirEnderecoCommand = new Xamarin.Forms.Command<Endereco>(async (Endereco endereco) => await ExcluirEndereco(endereco));
            // Null opens the form with no address, while the edit command passes the chosen one.
            NovoEnderecoCommand = new Xamarin.Forms.Command( async () => await Global.NavigationService.NavigateToCadastroEndereco(null));

        }
        async System.Threading.Tasks.Task EditarEndereco(Endereco endereco)
        {
            try
            {
                await Global.NavigationService.NavigateToCadastroEndereco(endereco);
            }
            catch (Exception ex)
            {
                await Global.MessageService.ShowMessageAsync(ex.Message, "Erro");
            }
        }

        async System.Threading.Tasks.Task ExcluirEndereco(Endereco endereco)
        {
            if (IsBusy)
                return;

            try
            {
                // The address's name is the dialog text; only a yes raises IsBusy and sends the
                // delete request.
                if (await Global.MessageService.ShowMessageYesNoAsync(endereco.NomeEndereco, "Deseja Excluir o Endereço?"))
                {
                    IsBusy = true;

                    await Api.Endereco.ExcluirEnderecoDeleteAsync(endereco);

                    // The entry is removed locally only after the API delete succeeds; a failure
                    // leaves it in place and shows the error.
                    ListaEnderecos.Remove(endereco);

                    // Raises the ListaEnderecos notification in addition to the collection's own
                    // removal event.
                    this.Notify("ListaEnderecos");
                }

            }
            catch (Exception ex)
            {
                await Global.MessageService.ShowMessageAsync(ex.Message, "Erro");
            }
            finally
            {
                IsBusy = false;
            }
        }

        public async System.Threading.Tasks.Task BuscaEnderecos()
        {
            if (IsBusy)
                return;

            IsBusy = true;

            try
            {
                // The fetched list replaces the collection as a whole, which raises the
                // ListaEnderecos notification; errors are shown rather than thrown.
                var enderecos = await Api.Endereco.EnderecosCliente_v2_GetAsync();

                ListaEnderecos = new ObservableCollection<Endereco>(enderecos);
            }
            catch (Exception ex)
            {
                await Global.MessageService.ShowMessageAsync(ex.Message, "Erro");
            }
            finally
            {
                IsBusy = false;
            }
        }

    }
}
