/*
 * Drives a screen where the user rates orders one at a time on three five-point scales (app or
 * site, delivery, products), with a free text for each, and then submits all the orders together.
 * The constructor picks the first order without dtResposta. The three Selecionar methods mark
 * scale items. FinalizarAvaliacao copies the marks and texts into the current order and stamps it,
 * then either resets the scales for the next unanswered order or, when none remain, sends
 * ListaPedidos through the API and returns to the main tab page. NaoAvaliarPedido sends the list
 * without recording anything, and IsBusy keeps both submit paths from running twice at once.
 */
#region

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows.Input;
using Model;
using Xamarin.Forms;

#endregion

namespace eCommerce.ViewModel
{
    public class AvaliarPedidoViewModel : ViewModelBase
    {
        /// <summary>
        /// Orders handed in by the caller. FinalizarAvaliacao stamps them in place, and both submit
        /// paths send this whole list rather than only the current order.
        /// </summary>
        public List<EcomPedidoPesquisa> ListaPedidos;

        private EcomPedidoPesquisa _pedidoAtual;

        /// <summary>
        /// Backing lists that the selection methods change. AvApp, AvProdutos and AvEntrega are
        /// rebuilt from them and hold the same item instances, so the marks set here are what
        /// FinalizarAvaliacao reads.
        /// </summary>
        public List<AvaliacaoItem> listaAvApp;

        public List<AvaliacaoItem> listaAvProdutos;

        public List<AvaliacaoItem> listaAvEntrega;

        private ObservableCollection<AvaliacaoItem> _avApp;

        private ObservableCollection<AvaliacaoItem> _avProdutos;

        private ObservableCollection<AvaliacaoItem> _avEntrega;

        private string _txApp;

        private string _txEntrega;

        private string _txProdutos;

        private bool _isBusy;

        private bool _obrigaAvaliacaoPedido;

        public EcomPedidoPesquisa PedidoAtual
        {
            get => _pedidoAtual;
            set
            {
                _pedidoAtual = value;
                Notify("PedidoAtual");
                // DescricaoPedido is computed from PedidoAtual, so it must be announced again
                // whenever the order changes.
                Notify("DescricaoPedido");
            }
        }

        public ObservableCollection<AvaliacaoItem> AvApp
        {
            get => _avApp;
            set
            {
                _avApp = value;
                Notify("AvApp");
            }
        }

        public ObservableCollection<AvaliacaoItem> AvProdutos
        {
            get => _avProdutos;
            set
            {
                _avProdutos = value;
                Notify("AvProdutos");
            }
        }

        public ObservableCollection<AvaliacaoItem> AvEntrega
        {
            get => _avEntrega;
            set
            {
                _avEntrega = value;
                Notify("AvEntrega");
            }
        }

        public string TxApp
        {
            get => _txApp;
            set
            {
                _txApp = value;
                Notify("TxApp");
            }
        }

        public string TxEntrega
        {
            get => _txEntrega;
            set
            {
                _txEntrega = value;
                Notify("TxEntrega");
            }
        }

        public string TxProdutos
        {
            get => _txProdutos;
            set
            {
                _txProdutos = value;
                Notify("TxProdutos");
            }
        }

        /// <summary>
        /// The null-conditional access keeps the title rendering when no unanswered order was
        /// found.
        /// </summary>
        public string DescricaoPedido => $"Avaliação do Pedido {PedidoAtual?.cdPedido}";

        public bool IsBusy
        {
            get => _isBusy;
            set
            {
                _isBusy = value;
                Notify("IsBusy");
            }
        }

        public bool ObrigaAvaliacaoPedido
        {
            get => _obrigaAvaliacaoPedido;
            set
            {
                _obrigaAvaliacaoPedido = value;
                Notify("ObrigaAvaliacaoPedido");
            }
        }

        public ICommand CommandApp { get; set; }

        public ICommand CommandProdutos { get; set; }

        public ICommand CommandEntrega { get; set; }

        public ICommand CommandOk { get; set; }

        public ICommand CommandNaoAvaliarPedido { get; set; }

        public AvaliarPedidoViewModel(List<EcomPedidoPesquisa> Lista)
        {
            // True when the user's global ObrigaAvaliacaoPedido flag is false, because the value
            // is negated.
            ObrigaAvaliacaoPedido = !Global.UsuarioGlobal.ObrigaAvaliacaoPedido;
            CommandApp = new Command<AvaliacaoItem>(item =>
            {
                SelecionarAvaliacaoApp(item);
            });
            CommandProdutos = new Command<AvaliacaoItem>(item =>
            {
                SelecionarAvaliacaoProdutos(item);
            });
            CommandEntrega = new Command<AvaliacaoItem>(item =>
            {
                SelecionarAvaliacaoEntrega(item);
            });
            CommandOk = new Command(FinalizarAvaliacao);
            CommandNaoAvaliarPedido = new Command(NaoAvaliarPedido);

            ListaPedidos = Lista;

            // The first order with no dtResposta becomes current. If every order is already
            // answered, this is null.
            PedidoAtual = ListaPedidos.FirstOrDefault(p => p.dtResposta == null);

            CriaListasAvaliacao();
        }

        /// <summary>
        /// Builds fresh, unmarked items 1–5 for each scale and clears the three texts. It runs at
        /// construction and again after each answered order, so the next order starts blank.
        /// </summary>
        private void CriaListasAvaliacao()
        {
            listaAvApp = new List<AvaliacaoItem>
            {
                new AvaliacaoItem { CdAvaliacao = 1 },
                new AvaliacaoItem { CdAvaliacao = 2 },
                new AvaliacaoItem { CdAvaliacao = 3 },
                new AvaliacaoItem { CdAvaliacao = 4 },
                new AvaliacaoItem { CdAvaliacao = 5 }
            };

            listaAvProdutos = new List<AvaliacaoItem>
            {
                new AvaliacaoItem { CdAvaliacao = 1 },
                new AvaliacaoItem { CdAvaliacao = 2 },
                new AvaliacaoItem { CdAvaliacao = 3 },
                new AvaliacaoItem { CdAvaliacao = 4 },
                new AvaliacaoItem { CdAvaliacao = 5 }
            };

            listaAvEntrega = new List<AvaliacaoItem>
            {
                new AvaliacaoItem { CdAvaliacao = 1 },
                new AvaliacaoItem { CdAvaliacao = 2 },
                new AvaliacaoItem { CdAvaliacao = 3 },
                new AvaliacaoItem { CdAvaliacao = 4 },
                new AvaliacaoItem { CdAvaliacao = 5 }
            };

            AvApp = new ObservableCollection<AvaliacaoItem>(listaAvApp);
            AvProdutos = new ObservableCollection<AvaliacaoItem>(listaAvProdutos);
            AvEntrega = new ObservableCollection<AvaliacaoItem>(listaAvEntrega);

            TxApp = string.Empty;
            TxEntrega = string.Empty;
            TxProdutos = string.Empty;
        }

        private async void FinalizarAvaliacao()
        {
            // Marks always run from 1 up to the tapped item, so Max gives the tapped value:
            // tapping 4 marks 1–4 and stores 4. When nothing is marked, the order's existing note
            // is left as it was.
            var listapp = listaAvApp.Where(p => p.Marcada);
            if (listapp != null && listapp.Count() > 0)
            {
                PedidoAtual.NotaAppSite = listapp.Max(m => m.CdAvaliacao);
            }

            var listaen = listaAvEntrega.Where(p => p.Marcada);
            if (listaen != null && listaen.Count() > 0)
            {
                PedidoAtual.NotaEntrega = listaen.Max(m => m.CdAvaliacao);
            }

            var listapr = listaAvProdutos.Where(p => p.Marcada);
            if (listapr != null && listapr.Count() > 0)
            {
                PedidoAtual.NotaProdutos = listapr.Max(m => m.CdAvaliacao);
            }

            PedidoAtual.ObsAppSite = TxApp;
            PedidoAtual.ObsEntrega = TxEntrega;
            PedidoAtual.ObsProdutos = TxProdutos;

            // This reads the notes stored on the order, so a note the order already carried passes
            // even if that scale was never tapped. The texts may stay empty.
            if (!PedidoAtual.NotaAppSite.HasValue || !PedidoAtual.NotaEntrega.HasValue || !PedidoAtual.NotaProdutos.HasValue)
            {
                await Global.MessageService.ShowMessageAsync("É necessário realizar a avaliação do Pedido para prosseguir.", "Aviso");
                return;
            }

            PedidoAtual.dtResposta = DateTime.UtcNow;

            // Moves to the next unanswered order. When none is left, the ?? keeps the order just
            // stamped, whose dtResposta is set, so the else branch submits. Example with two
            // pending orders: the first call stamps order 1 and switches to order 2; the second
            // call stamps order 2, finds none, and sends both.
            PedidoAtual = ListaPedidos.FirstOrDefault(p => p.dtResposta == null) ?? PedidoAtual;

            if (PedidoAtual.dtResposta == null)
            {
                CriaListasAvaliacao();
            }
            else
            {

                // Ignores a second tap while the submit is still running.
                if (IsBusy)
                    return;

                IsBusy = true;

                try
                {
                    // Navigation happens only after the PUT succeeds. On failure the message is
                    // shown, and the user stays on the page with the orders already stamped.
                    await Api.Ecommerce.AvaliacaoPedidoPutAsync(ListaPedidos);

                    await Global.NavigationService.NavigateToTabMainPage(false);

                }
                catch (Exception ex)
                {
                    await Global.MessageService.ShowMessageAsync(ex.Message, "Aviso");
                }
                finally
                {
                    IsBusy = false;
                }
            }
        }

        /// <summary>
        /// Submits the list without setting any notes or stamping the current order, then leaves
        /// the page. Orders already rated in this session keep their values.
        /// </summary>
        private async void NaoAvaliarPedido()
        {
            if (IsBusy)
                return;

            IsBusy = true;

            try
            {
                await Api.Ecommerce.AvaliacaoPedidoPutAsync(ListaPedidos);

                await Global.NavigationService.NavigateToTabMainPage(false);

            }
            catch (Exception ex)
            {
                await Global.MessageService.ShowMessageAsync(ex.Message, "Aviso");
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Star-style selection: the loop overwrites every item's mark, so tapping 3 marks 1, 2 and
        /// 3 and clears 4 and 5.
        /// </summary>
        private void SelecionarAvaliacaoApp(AvaliacaoItem item)
        {
            item.Marcada = true;

            foreach (var avaliacao in listaAvApp)
            {
                avaliacao.Marcada = avaliacao.CdAvaliacao <= item.CdAvaliacao;
            }

            // Replacing the collection raises the AvApp notification, so bound views read the
            // Marcada flags again.
            AvApp = new ObservableCollection<AvaliacaoItem>(listaAvApp);
        }

        private void SelecionarAvaliacaoProdutos(AvaliacaoItem item)
        {
            item.Marcada = true;

            foreach (var avaliacao in listaAvProdutos)
            {
                avaliacao.Marcada = avaliacao.CdAvaliacao <= item.CdAvaliacao;
            }

            AvProdutos = new ObservableCollection<AvaliacaoItem>(listaAvProdutos);
        }

        private void SelecionarAvaliacaoEntrega(AvaliacaoItem item)
        {
            item.Marcada = true;

            foreach (var avaliacao in listaAvEntrega)
            {
                avaliacao.Marcada = avaliacao.CdAvaliacao <= item.CdAvaliacao;
            }

            AvEntrega = new ObservableCollection<AvaliacaoItem>(listaAvEntrega);
        }
    }
}
