/*
 * Backs the order history screen. It pages the customer's orders with their items, opens WhatsApp,
 * phone or e-mail to contact the order's store, and runs three order actions: PIX payment, PIX
 * cancellation and buy again. A reload fetches page 1 and each threshold hit appends five more
 * orders, until an empty page sets RemainingItemsThreshold to -1. IsBusy guards paging and cart
 * creation, while the contact and PIX actions run without it. Buy again works in two steps:
 * ComprarDeNovo decides whether to keep the cart and stores the order in Pedido, then
 * CriarNovoCarrinho builds the request from that field.
 */
using Api;

using Model;
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;
using Trace = System.Diagnostics.Trace;

namespace eCommerce.ViewModel
{
    public class MeusPedidosViewModel : ViewModelBase
    {
        ObservableCollection<EcomPedido> listaPedidos = null;
        bool _isBusy = false;
        string _emptyView;
        int _remainingItemsThreshold;
        /// <summary>
        /// Order chosen for buy again; only ComprarDeNovo sets it, once the address check passes,
        /// and CriarNovoCarrinho reads it.
        /// </summary>
        EcomPedido Pedido;

        public ICommand RemainingItemsThresholdReachedCommand { get; set; }
        public ICommand LoadPedidoCommand { get; set; }
        public ICommand AbreWhatsappCommand { get; set; }
        public ICommand AbreTelefoneCommand { get; set; }
        public ICommand AbreEmailCommand { get; set; }
        public ICommand GerarPagamentoPixCommand { get; set; }
        public ICommand CancelarPedidoPixCommand { get; set; }
        public ICommand ComprarDeNovoCommand { get; set; }

        public ObservableCollection<EcomPedido> ListaPedidos
        {
            get => listaPedidos;
            set
            {
                listaPedidos = value;

                Notify("ListaPedidos");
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
        public string EmptyView
        {
            get
            {
                return _emptyView;
            }

            set
            {
                _emptyView = value;
                Notify("EmptyView");
            }
        }
        public int RemainingItemsThreshold
        {
            get
            {
                return _remainingItemsThreshold;
            }

            set
            {
                _remainingItemsThreshold = value;
                Notify("RemainingItemsThreshold");
            }
        }


        /// <summary>
        /// One-based page counter shared by the reload and threshold methods; five orders per page.
        /// </summary>
        private int PaginaAtual { get; set; } = 1;
        private int QtdePorPagina { get; set; } = 5;

        public MeusPedidosViewModel()
        {
            ListaPedidos = new ObservableCollection<EcomPedido>();
            // A threshold of 1 raises the event when one unseen order remains, which triggers the
            // next page.
            RemainingItemsThreshold = 1;

            LoadPedidoCommand = new Xamarin.Forms.Command(async () => await ExecuteLoadPedidoCommand());
            RemainingItemsThresholdReachedCommand = new Xamarin.Forms.Command(async () => await PedidoTresholdReached());

            AbreWhatsappCommand = new Xamarin.Forms.Command<EcomPedido>(async (EcomPedido pedido) =>
            {
                try
                {
                    // The contact text opens with the short name, or the full name when the short
                    // one is blank, plus the order code; with Nome empty and CdPedido 42 it shows
                    // NomeCompleto and "Pedido: 42".
                    string texto = string.Format("Nome: {0}\nPedido: {1}\n", string.IsNullOrWhiteSpace(pedido.Nome) ? pedido.NomeCompleto : pedido.Nome, pedido.CdPedido);

                    // Pickup orders say where to collect and delivery orders where they will
                    // arrive; both end with an empty subject line for the user to fill in.
                    if (pedido.RetiraNaLoja)
                        texto += "Retirar em " + pedido.Logradouro + ", " + pedido.Numero + " - " + pedido.Complemento + " - " + pedido.Bairro + " - " + pedido.CEP + "\n\nAssunto: ";
                    else
                        texto += "Receber em: " + pedido.Logradouro + ", " + pedido.Numero + " - " + pedido.Complemento + " - " + pedido.Bairro + " - " + pedido.CEP + "\n\nAssunto: ";

                    // The store's WhatsApp number and the text go into a whatsapp scheme URI; any
                    // error while building or opening it shows one generic message.
                    await Launcher.OpenAsync(new Uri("whatsapp://send?phone=" + pedido.LojaWhatsApp + "&text=" + texto));
                }
                catch (Exception)
                {
                    await Global.MessageService.ShowMessageAsync("Não foi possível abrir o WhatsApp.", "Erro");
                }
            });

            AbreTelefoneCommand = new Xamarin.Forms.Command<EcomPedido>(async (EcomPedido pedido) =>
            {
                try
                {
                    // Dials the store's phone through the tel scheme.
                    await Launcher.OpenAsync(new Uri("tel:" + pedido.LojaTelefone));
                }
                catch (Exception)
                {
                    await Global.MessageService.ShowMessageAsync("Não foi possível abrir o Telefone.", "Erro");
                }
            });

            AbreEmailCommand = new Xamarin.Forms.Command<EcomPedido>(async (EcomPedido pedido) =>
            {
                try
                {
                    // Same body as the WhatsApp text, sent with a subject naming the order code.
                    string texto = string.Format("Nome: {0}\nPedido: {1}\n", string.IsNullOrWhiteSpace(pedido.Nome) ? pedido.NomeCompleto : pedido.Nome, pedido.CdPedido);

                    if (pedido.RetiraNaLoja)
                        texto += "Retirar em " + pedido.Logradouro + ", " + pedido.Numero + " - " + pedido.Complemento + " - " + pedido.Bairro + " - " + pedido.CEP + "\n\nAssunto: ";
                    else
                        texto += "Receber em: " + pedido.Logradouro + ", " + pedido.Numero + " - " + pedido.Complemento + " - " + pedido.Bairro + " - " + pedido.CEP + "\n\nAssunto: ";

                    await Launcher.OpenAsync(new Uri("mailto:" + pedido.LojaEmail + "?subject=Pedido: " + pedido.CdPedido + "&body=" + texto));
                }
                catch (Exception)
                {
                    await Global.MessageService.ShowMessageAsync("Não foi possível abrir E-mail.", "Erro");
                }
            });

            GerarPagamentoPixCommand = new Xamarin.Forms.Command<EcomPedido>(async (EcomPedido pedido) => await GerarPagamentoPix(pedido));
            CancelarPedidoPixCommand = new Xamarin.Forms.Command<EcomPedido>(async (EcomPedido pedido) => await CancelarPedidoPix(pedido));
            ComprarDeNovoCommand = new Xamarin.Forms.Command<EcomPedido>(async (EcomPedido pedido) => await ComprarDeNovo(pedido));

        }
        async System.Threading.Tasks.Task ExecuteLoadPedidoCommand()
        {
            if (IsBusy)
                return;

            IsBusy = true;

            try
            {
                // A reload re-enables paging, restarts at page 1 and empties the rows before the
                // request.
                RemainingItemsThreshold = 1;
                PaginaAtual = 1;
                ListaPedidos.Clear();

                var pedidos = await Api.Ecommerce.ListaPedidosComItensGetAsync(PaginaAtual, QtdePorPagina);

                // Replacing the collection raises the ListaPedidos notification; EmptyView gets
                // its text only when the first page is empty.
                ListaPedidos = new ObservableCollection<EcomPedido>(pedidos);

                if (ListaPedidos.Count == 0)
                    EmptyView = "Nenhum pedido encontrado!";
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

        public async System.Threading.Tasks.Task PedidoTresholdReached()
        {
            if (IsBusy)
                return;

            try
            {
                // Advanced before the request, so the first trigger after a reload fetches page 2.
                PaginaAtual++;

                IsBusy = true;

                var newItems = await Api.Ecommerce.ListaPedidosComItensGetAsync(PaginaAtual, QtdePorPagina);

                if (newItems.Count == 0)
                {
                    // An empty page means there are no more orders; -1 stops threshold events
                    // until the next reload.
                    RemainingItemsThreshold = -1;
                    return;
                }

                foreach (EcomPedido pedido in newItems)
                {
                    ListaPedidos.Add(pedido);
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

        public async Task GerarPagamentoPix(EcomPedido pedido)
        {
            try
            {
                EcomTransacao transacao = null;
                // The PIX part carries the order total and a description with the order code; for
                // order 42 it reads "Pagamento via PIX: Pedido 42".
                PagamentoPIX PIX = new PagamentoPIX()
                {
                    Valor = pedido.VlTotal,
                    Descricao = $"Pagamento via PIX: Pedido {pedido.CdPedido}"
                };

                // The transaction amount is VlReserva, and the order code is sent as text in both
                // the code and the number fields.
                EcomTransacao ecomTransacao = new EcomTransacao
                {
                    Valor = pedido.VlReserva,
                    CodigoPedido = pedido.CdPedido.ToString(),
                    NumeroPedido = pedido.CdPedido.ToString(),
                    cdOrigem = 2,
                    Fingerprint = "",
                    PIX = PIX
                };

                // Sent to the order's e-commerce branch; the returned transaction is handed to the
                // PIX page.
                transacao = await Ecommerce.EnviaTransacaoPixPostAsync(pedido.CdFilialEcom, ecomTransacao);

                // The pop is started but not awaited, so the PIX page is pushed while the current
                // page is leaving.
                _ = Application.Current.MainPage.Navigation.PopAsync(true);

                await Global.NavigationService.NavigateToPedidoPix(pedido.CdPedido, transacao, pedido.CdFilialEcom);
            }
            catch (Exception ex)
            {
                await Global.MessageService.ShowMessageAsync(ex.Message, "Erro");

            }
        }

        public async System.Threading.Tasks.Task CancelarPedidoPix(EcomPedido pedido)
        {
            try
            {
                if (await Global.MessageService.ShowMessageYesNoAsync("Deseja realmente cancelar esse pedido?", "Cancelar pedido"))
                {
                    // Once the cancellation succeeds, the selected address is cleared and the user
                    // goes back to the main tabs; a declined dialog changes nothing.
                    await Ecommerce.CancelaPedidoPixPutAsync(pedido.CdPedido);

                    Global.EcomEndereco = null;
                    _ = Application.Current.MainPage.Navigation.PopAsync(true);
                    await Global.NavigationService.NavigateToTabMainPage(false);
                }
            }
            catch (Exception ex)
            {
                await Global.MessageService.ShowMessageAsync(ex.Message, "Erro");
            }
        }

        async System.Threading.Tasks.Task ComprarDeNovo(EcomPedido pedido)
        {
            try
            {
                // Without a selected address the user is sent to pick one and this call ends; the
                // order is not stored, so the action must be repeated.
                if (Global.EcomEndereco == null)
                {
                    await Global.NavigationService.NavigateToSelecaoEndereco(false);
                    return;
                }

                Pedido = pedido;

                // Decides whether to keep the current cart: no branch on the address or an empty
                // cart starts fresh, and only a cart with items plus a yes keeps it. For example,
                // 3 items and a no gives CriarNovoCarrinho(false).
                if ((Global.EcomEndereco?.CdFilialEcom ?? 0) <= 0)
                {
                    CriarNovoCarrinho(false);
                    return;
                }
                else if (await Api.Ecommerce.QtdItensCarrinhoGetAsync() <= 0)
                {
                    //pode levar para o carrinho, o nao tem itens
                    CriarNovoCarrinho(false);
                    return;
                }
                else if (await Global.MessageService.ShowMessageYesNoAsync("Já existem itens no seu carrinho, deseja mantê-los?", "Itens"))
                {
                    //pode levar para o carrinho com a anterior
                    CriarNovoCarrinho(true);
                    return;
                }
                else
                {
                    CriarNovoCarrinho(false);
                }
            }
            catch (Exception ex)
            {
                await Global.MessageService.ShowMessageAsync(ex.Message, "Ops");
            }
        }

        async Task CriarNovoCarrinho(bool mantemItens)
        {
            // Guarded by IsBusy, so a repeated tap does not post the same order twice while a
            // request runs.
            if (IsBusy) return;
            IsBusy = true;

            try
            {
                // Request body built from the stored order: its company as the operation code, its
                // items as products, and the branch of the selected address. An order from branch
                // 5 with address branch 7 gives 7, and with no address gives 0.
                var ctxCarrinho = new
                {
                    cdOperacao = Pedido.CdEmpresa,
                    cdFilialEcom = Pedido.CdFilialEcom == Global.EcomEndereco?.CdFilialEcom ? Pedido.CdFilialEcom : Global.EcomEndereco?.CdFilialEcom ?? 0,
                    produtos = Pedido.Itens
                };

                // The selected address code goes with the request, or -1 when none is selected.
                await Api.Ecommerce.ComprarDeNovoPostAsync(mantemItens, Global.EcomEndereco?.CdEndereco ?? -1, ctxCarrinho);
                // The current page is popped without waiting before the cart page opens.
                _ = Application.Current.MainPage.Navigation.PopAsync(true);
                await Global.NavigationService.NavigateToCarrinho();
            }
            catch (Exception ex)
            {
                await Global.MessageService.ShowMessageAsync(ex.Message, "Ops");
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
