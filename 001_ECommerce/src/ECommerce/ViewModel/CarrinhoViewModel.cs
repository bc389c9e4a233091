/*
 * Drives the shopping cart page. LoadCommand fetches the cart from the API, applies
 * express-delivery handling to its items and builds the freight message. The item commands
 * increase, decrease or remove one product, or empty the whole cart, through API calls. After each
 * successful change the view model broadcasts an "AtualizarCarrinho" message with the affected
 * product and reloads its own cart. All actions share IsBusy as a lock, so each returns at once
 * while another is running, and a cart that loads empty closes the page.
 */
using Model;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace eCommerce.ViewModel
{
    public class CarrinhoViewModel : ViewModelBase
    {
        #region Campos
        private EcomPedido _carrinho;
        private bool _isBusy;
        /// <summary>
        /// Freight banner text, recomputed on every load. It holds the pickup place, a free-freight
        /// notice, the amount still missing for free freight, or an empty string.
        /// </summary>
        private string _textoFrete;
        #endregion
        #region Comandos
        public ICommand LoadCommand { get; set; }
        public ICommand ContinuarCommand { get; set; }
        public ICommand LimparCarrinhoCommand { get; set; }
        public ICommand AumentarProdutosCommand { get; set; }
        public ICommand DiminuirProdutosCommand { get; set; }
        public ICommand ExcluirProdutosCommand { get; set; }
        public ICommand DetalhesDoProdutoCommand { get; set; }
        #endregion
        #region Properties
        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                _isBusy = value;
                Notify(nameof(IsBusy));
            }
        }
        public string TextoFrete
        {
            get { return _textoFrete; }
            set
            {
                _textoFrete = value;
                Notify(nameof(TextoFrete));
            }
        }

        public EcomPedido Carrinho
        {
            get { return _carrinho; }
            set
            {
                _carrinho = value;
                Notify(nameof(Carrinho));
            }
        }
        #endregion

        public CarrinhoViewModel()
        {
            // Starts with an empty order so bindings have an object before LoadCommand replaces it
            // with the server cart.
            Carrinho = new EcomPedido();
            LoadCommand = new Command(async () => await ExecuteLoadCommand());
            ContinuarCommand = new Command(async () => await Continuar());
            LimparCarrinhoCommand = new Command(async () => await LimparCarrinho());
            AumentarProdutosCommand = new Command<EcomProduto>(async (produto) => await AumentarProdutos(produto));
            DiminuirProdutosCommand = new Command<EcomProduto>(async (produto) => await DiminuirProdutos(produto));
            ExcluirProdutosCommand = new Command<EcomProduto>(async (produto) => await ExcluirProdutos(produto));
            DetalhesDoProdutoCommand = new Command<EcomProduto>(async (produto) => await DetalhesDoProduto(produto));
        }

        private async Task DetalhesDoProduto(EcomProduto produto)
        {
            produto.QtCarrinho = produto.QtPedido; //salva a qtd pedida para voltar caso o usuario cancele.
            await Global.NavigationService.NavigateToProdutoDetalhe(produto, false);
        }

        private async Task Continuar()
        {
            // Null Itens makes the comparison false, so the scheduling page opens only for a cart
            // with at least one item.
            if (Carrinho.Itens?.Count > 0)
            {
                await Global.NavigationService.NavigateToAgendamento(Carrinho);
            }
        }
        private async Task AumentarProdutos(EcomProduto produto)
        {
            if (IsBusy)
                return;

            int qtdAddOrRemove = 1;
            // qtd is the proposed new whole quantity and must stay within 99 and the available
            // stock. For example, QtdInteira 98 gives 99, which is accepted, while 99 gives 100,
            // which is rejected.
            var qtd = produto.QtdInteira + qtdAddOrRemove;
               
            if (qtd > 99)
            {
                await Global.MessageService.ShowMessageAsync($"Quantidade do item pedido não pode ultrapassar 99.", "Erro");
            }
            else if (qtd > produto.QtDisponivelInteiro)
            {
                await Global.MessageService.ShowMessageAsync($"Quantidade disponível: {produto.QtDisponivelInteiro}", "Ops!");
            }
            else
            {
                IsBusy = true;

                try
                {
                    produto.QtdInteira = qtdAddOrRemove;
                    await Api.Ecommerce.EnviarProdutoPostAsync(produto, Global.EcomEndereco.CdFilialEcom);
                    // QtCarrinho is scaled by Fracionamento unless it is zero. With QtdInteira 2,
                    // qtd is 3; Fracionamento 0 gives 3, while Fracionamento 2 gives 6.
                    if (produto.Fracionamento == 0)
                    {
                        produto.QtCarrinho = qtd;
                    }
                    else
                    {
                        produto.QtCarrinho = qtd * produto.Fracionamento;
                    }
                    produto.QtPedido = produto.QtCarrinho; //atualiza a quantidade do produto para salvar caso altere o numero de itens em itens.

                    // IsBusy is cleared before reloading because ExecuteLoadCommand returns at
                    // once while it is true. The finally block clears it again on the error path.
                    IsBusy = false;

                    // The sender is typed as ViewModelBase, so subscribers must register with that
                    // sender type to receive the message.
                    MessagingCenter.Send<ViewModelBase, EcomProduto>(this, "AtualizarCarrinho", produto);  // informa a pagina principal o item que foi incluido para que ela recarregue os carrinhos.
                    await ExecuteLoadCommand();                                // carrega este carrinho.
                }
                catch (Exception ex)
                {
                    // Restores the previous whole quantity, which is qtd minus the one unit added.
                    produto.QtdInteira = qtd - qtdAddOrRemove;
                    await Global.MessageService.ShowMessageAsync(ex.Message, "Erro");
                }
                finally
                {
                    IsBusy = false;
                }
            }
        }
        private async Task DiminuirProdutos(EcomProduto produto)
        {
            if (IsBusy)
                return;

            try
            {
                // The decrement happens before the API call, and reaching zero turns the action
                // into a removal. IsBusy is still false at that point, so ExcluirProdutos passes
                // its own guard.
                produto.QtdInteira -= 1;
                if (produto.QtdInteira <= 0)
                {
                    await ExcluirProdutos(produto);

                }
                else
                {
                    IsBusy = true;

                    await Api.Ecommerce.AlterarProdutoPutAsync(produto);

                    IsBusy = false;

                    MessagingCenter.Send<ViewModelBase, EcomProduto>(this, "AtualizarCarrinho", produto);
                    await ExecuteLoadCommand();
                }
            }
            catch (Exception ex)
            {
                // Undoes the decrement when the update fails, so the shown quantity matches the
                // cart again.
                produto.QtdInteira += 1;
                await Global.MessageService.ShowMessageAsync(ex.Message, "Erro");
            }
            finally
            {
                IsBusy = false;
            }
        }
        private async Task ExcluirProdutos(EcomProduto produto)
        {
            if (IsBusy)
                return;

            IsBusy = true;

            try
            {
                //deixa a qtd do produto no carrinho como 0 para voltar no detalhe com qtd zerada
                produto.QtdInteira = 0;
                produto.QtCarrinho = 0;

                await Api.Ecommerce.RemoverProdutoPutAsync(produto.CdProduto);

                // As in the other item actions, IsBusy is released before reloading so the load is
                // not skipped.
                IsBusy = false;

                MessagingCenter.Send<ViewModelBase, EcomProduto>(this, "AtualizarCarrinho", produto);
                await ExecuteLoadCommand();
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
        private async Task LimparCarrinho() 
        {
            if (IsBusy)
                return;

            try
            {
                // Nothing happens unless the user confirms. The broadcast carries a new, empty
                // EcomProduto because no single item changed, and the page is closed instead of
                // reloaded.
                if (await Global.MessageService.ShowMessageYesNoAsync("Deseja limpar o carrinho?", "Carrinho"))
                {
                    IsBusy = true;

                    await Api.Ecommerce.LimparCarrinhoDeleteAsync();

                    MessagingCenter.Send<ViewModelBase, EcomProduto>(this, "AtualizarCarrinho", new EcomProduto());
                    await Global.NavigationService.NavigateToFecharUltimaPage();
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
        async Task ExecuteLoadCommand()
        {
            // Returns without loading while another action holds IsBusy, which is why the item
            // actions release it before calling here.
            if (IsBusy)
                return;

            IsBusy = true;

            try
            {
                Carrinho = await Api.Ecommerce.CarrinhoGetAsync();
                if (Carrinho?.Itens != null)
                    Global.TrataProdutosEntregaExpressa(Carrinho.Itens, true, Carrinho.CdEmpresa);

                // A pickup address zeroes the freight value and names the pickup place. Otherwise
                // the free-freight flag takes priority, and the missing amount is shown unless it
                // and PrParaFreteGratis are both zero.
                if (Global.EcomEndereco.EnderecoDeRetirada)
                {
                    Carrinho.VlFrete = 0;
                    TextoFrete = "Retirar em " + Global.EcomEndereco.EnderecoNome + ".";
                }
                else if (Carrinho.FreteGratis)
                {
                    TextoFrete = "Parabéns! Você ganhou frete grátis.";
                }
                else
                {
                    if (Carrinho.VlFaltaFreteGratis == 0 && Carrinho.PrParaFreteGratis == 0)
                        TextoFrete = "";
                    else
                        TextoFrete = $"Falta {Carrinho.VlFaltaFreteGratis:C2} para frete grátis.";
                }

                // An empty cart closes the page, so removing the last item returns the user to the
                // previous page.
                if (Carrinho.Itens == null || Carrinho.Itens.Count == 0)
                {
                    await Global.NavigationService.NavigateToFecharUltimaPage();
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
