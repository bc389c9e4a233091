/*
 * Shows a paged list of notifications that loads more as the user scrolls, and lets the user
 * delete entries. ExecuteLoadCommand resets to page 1 and replaces the list. TresholdReached, run
 * by RemainingItemsThresholdReachedCommand, fetches the next page of QtdePorPagina items and
 * appends it. ExcluirNotificacao asks for confirmation, deletes the item through the API and then
 * removes it locally. All three share IsBusy, so a call that arrives while another is running is
 * ignored rather than queued.
 */
using Model;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace eCommerce.ViewModel
{
    public class NotificacoesViewModel : ViewModelBase
    {
        private bool _isBusy;
        public bool IsBusy
        {
            get { return _isBusy; }
            set { _isBusy = value; Notify(nameof(IsBusy)); }
        }

        /// <summary>
        /// In Xamarin.Forms, 1 fires the command when one unseen item remains, and -1 turns the
        /// trigger off.
        /// </summary>
        private int _remainingItemsThreshold;
        public int RemainingItemsThreshold
        {
            get { return _remainingItemsThreshold; }
            set { _remainingItemsThreshold = value; Notify(nameof(RemainingItemsThreshold)); }
        }

        /// <summary>
        /// The page index starts at 1; after the first load of 20 items, the next threshold fetch
        /// asks for page 2.
        /// </summary>
        private int PaginaAtual { get; set; } = 1;

        private int QtdePorPagina { get; set; } = 20;

        private ObservableCollection<Notificacao> _lista;
        public ObservableCollection<Notificacao> Lista
        {
            get { return _lista; }
            set { _lista = value; Notify(nameof(Lista)); }
        }

        /// <summary>
        /// Set only when a full load returns no items; nothing in this class clears it.
        /// </summary>
        private string _emptyView;
        public string EmptyView
        {
            get { return _emptyView; }
            set { _emptyView = value; Notify(nameof(EmptyView)); }
        }

        public ICommand RemainingItemsThresholdReachedCommand { get; set; }
        public ICommand LoadNotificacaoCommand { get; set; }
        public ICommand ExcluirNotificacaoCommand { get; set; }

        public NotificacoesViewModel()
        {
            Lista = new ObservableCollection<Notificacao>();
            RemainingItemsThreshold = 1;
            LoadNotificacaoCommand = new Command(async () => await ExecuteLoadCommand());
            RemainingItemsThresholdReachedCommand = new Command(async () => await TresholdReached());
            ExcluirNotificacaoCommand = new Command<Notificacao>(async (notificacao) => await ExcluirNotificacao(notificacao));
        }

        private async Task ExecuteLoadCommand()
        {
            if (IsBusy) return;

            IsBusy = true;
            try
            {
                // Turns the threshold back on, since an earlier empty page may have set it to -1.
                RemainingItemsThreshold = 1;
                PaginaAtual = 1;
                // Clearing first empties the view while the request runs; the list is then
                // replaced with a new collection.
                Lista.Clear();
                var response = await Api.Notificacao.ListaNotificacaoGetAsync(PaginaAtual, QtdePorPagina);
                Lista = new ObservableCollection<Notificacao>(response);
                if (Lista.Count == 0)
                    EmptyView = "Nenhuma notificação encontrada!";
            }
            catch (Exception erro)
            {
                await Global.MessageService.ShowMessageAsync(erro.Message, "Erro");
            }
            finally
            {
                IsBusy = false;
            }
        }

        public async Task TresholdReached()
        {
            if (IsBusy) return;

            try
            {
                // The page number moves forward before the request. If the request throws, the
                // catch moves it back: a failed page 2 returns to 1, so the next trigger asks for
                // page 2 again.
                PaginaAtual++;

                IsBusy = true;
                var response = await Api.Notificacao.ListaNotificacaoGetAsync(PaginaAtual, QtdePorPagina);

                // An empty page means there is no more data; setting the threshold to -1 stops
                // further triggers. The return still passes through finally, which clears IsBusy.
                if (response.Count() == 0)
                {
                    RemainingItemsThreshold = -1;
                    return;
                }

                // Items are added one at a time to the existing collection, so the rows already
                // shown stay in place.
                foreach (var item in response)
                {
                    Lista.Add(item);
                }
            }
            catch (Exception erro)
            {
                PaginaAtual--;
                await Global.MessageService.ShowMessageAsync(erro.Message, "Erro");
            }
            finally { IsBusy = false; }
        }

        public async Task ExcluirNotificacao(Notificacao notificacao)
        {
            if (IsBusy) return;

            try
            {
                // IsBusy is not set until the user agrees, so answering No changes nothing but
                // still runs finally.
                if (await Global.MessageService.ShowMessageYesNoAsync("Deseja Excluir esta notificação?", "Exclusão"))
                {
                    IsBusy = true;
                    await Api.Notificacao.ExcluirNotificacaoDeleteAsync(notificacao);

                    // The item is removed locally only after the API delete succeeds; if the
                    // delete throws, it stays in the list.
                    Lista.Remove(notificacao);
                    Notify(nameof(Lista));

                }

            }
            catch (Exception erro)
            {
                await Global.MessageService.ShowMessageAsync(erro.Message, "Erro");
            }
            finally
            {
                IsBusy = false;
            }
        }

    }
}
