/*
 * Holds the saved payment cards and deletes one on request. BuscaPagamentos fills Lista from the
 * API, and ExcluirCartaoCommand removes a card after confirmation; both are guarded by the same
 * IsBusy flag.
 */
using Model;

using System;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace eCommerce.ViewModel
{
    public class MeusCartoesViewModel : ViewModelBase
    {
        ObservableCollection<Cartao> lista;
        bool _isBusy = false;
        public ICommand ExcluirCartaoCommand { get; set; }

        public ObservableCollection<Cartao> Lista
        {
            get => lista;
            set
            {
                lista = value;
                Notify("Lista");
            }
        }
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

        public MeusCartoesViewModel()
        {
            ExcluirCartaoCommand = new Xamarin.Forms.Command<Cartao>(async (Cartao cartao) => await ExcluirCartao(cartao));
        }        

        /// <summary>
        /// Unlike the delete action, this method does not show errors; it passes them to the caller
        /// after the finally block clears IsBusy.
        /// </summary>
        public async System.Threading.Tasks.Task BuscaPagamentos()
        {
            if (IsBusy)
                return;

            IsBusy = true;

            try
            {
                var pagamentos = await Api.Ecommerce.ListaCartoesGetAsync();

                Lista = new ObservableCollection<Cartao>(pagamentos);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                IsBusy = false;
            }
        }

        public async System.Threading.Tasks.Task ExcluirCartao(Cartao cartao)
        {
            if (IsBusy)
                return;

            try
            {
                // The card number is the dialog text; declining changes nothing and never raises
                // IsBusy.
                if (await Global.MessageService.ShowMessageYesNoAsync(cartao.Numero, "Deseja Excluir o cartão?"))
                {
                    IsBusy = true;

                    await Api.Ecommerce.ExcluirCartaoDeleteAsync(cartao);

                    // The card is removed only after the API call succeeds, so a failed delete
                    // keeps it listed and shows the error instead.
                    Lista.Remove(cartao);

                    // Also raises the property notification for Lista on top of the collection's
                    // own removal event.
                    this.Notify("Lista");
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

    }
}
