/*
 * Shows the products of one banner and lets the user change their cart quantity, toggle favorites
 * and open a product's detail page. ExecuteLoadCommand fetches the list for the current company,
 * branch and banner, or sends the user to address selection when no address is set. For guest
 * users, the cart and favorite actions go to VerificarAcessoUsuarioConvidado. For other users they
 * call the API and update the product in place, then put it back into its own list slot so the
 * view refreshes; cart changes also broadcast AtualizarCarrinho. IsBusy lets only one of these
 * operations run at a time.
 */
using System;
using System.Windows.Input;
using System.Threading.Tasks;
using Xamarin.Forms;
using Model;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace eCommerce.ViewModel
{
    public class BannerProdutosViewModel : ViewModelBase
    {
        private bool _isBusy;
        private ObservableCollection<EcomProduto> _listaProdutos;
        /// <summary>
        /// Fixed at construction; decides whether the cart and favorite commands reach the API at
        /// all.
        /// </summary>
        private readonly bool _IsConvidado;
        private readonly int _CdBanner;

        public ICommand LoadCommand { get; set; }
        public ICommand AdicionarProdutosCommand { get; set; }
        public ICommand RemoverProdutosCommand { get; set; }
        public ICommand FavoritarCommand { get; set; }
        public ICommand DetalhesDoProdutoCommand { get; set; }

        //Quantidade que será incluída ou removida do produto.
        private const int QtdAddOrRemove = 1;

        public bool IsBusy
        {
            get => _isBusy;
            set
            {
                _isBusy = value;
                Notify("IsBusy");
            }
        }

        public ObservableCollection<EcomProduto> ListaProdutos
        {
            get => _listaProdutos;
            set
            {
                _listaProdutos = value;
                Notify("ListaProdutos");
            }
        }

        #region Construtor

        public BannerProdutosViewModel(bool isConvidado, int cdBanner)
        {
            _IsConvidado = isConvidado;
            _CdBanner = cdBanner;

            ListaProdutos = new ObservableCollection<EcomProduto>();

            LoadCommand = new Command( async () => await ExecuteLoadCommand());

            AdicionarProdutosCommand = new Command<EcomProduto>(async (EcomProduto produto) => await AdicionarProdutos(produto));
            RemoverProdutosCommand = new Command<EcomProduto>(async (EcomProduto produto) => await RemoverProdutos(produto));
            FavoritarCommand = new Command<EcomProduto>(async (EcomProduto produto) => await Favoritar(produto));
            DetalhesDoProdutoCommand = new Command<EcomProduto>(async (EcomProduto produto) => await DetalhesDoProduto(produto));
        }

        #endregion Construtor

        #region Métodos

        private async Task DetalhesDoProduto(EcomProduto produto)
        {
            await Global.NavigationService.NavigateToProdutoDetalhe(produto, _IsConvidado);
        }

        /// <summary>
        /// Removes one unit. At zero or below it calls the remove endpoint and zeroes both
        /// quantities. Otherwise it sends the decremented product and lowers QtCarrinho by one, or
        /// by Fracionamento when that is not zero. Example: QtdInteira 3, Fracionamento 2 and
        /// QtCarrinho 6 become 2 and 4. A product already at zero is left untouched.
        /// </summary>
        private async Task RemoverProdutos(EcomProduto produto)
        {
            if (_IsConvidado)
            {
                VerificarAcessoUsuarioConvidado();
            }
            else
            {
                if (IsBusy) return;
                if (!produto.inPermiteAdicionarRemoverProduto) return;
                IsBusy = true;

                try
                {
                    if (produto.QtdInteira > 0)
                    {
                        produto.QtdInteira -= QtdAddOrRemove;

                        if (produto.QtdInteira <= 0)
                        {
                            await Api.Ecommerce.RemoverProdutoPutAsync(produto.CdProduto);
                            produto.QtdInteira = 0;
                            produto.QtCarrinho = 0;
                        }
                        else
                        {
                            await Api.Ecommerce.AlterarProdutoPutAsync(produto);

                            if (produto.Fracionamento == 0)
                            {
                                produto.QtCarrinho = produto.QtCarrinho - QtdAddOrRemove;
                            }
                            else
                            {
                                produto.QtCarrinho = produto.QtCarrinho - (QtdAddOrRemove * produto.Fracionamento);
                            }
                        }

                        // Assigning the same instance to its own slot raises a replace
                        // notification, so the bound cell redraws.
                        ListaProdutos[ListaProdutos.IndexOf(produto)] = produto;
                        MessagingCenter.Send<ViewModelBase, EcomProduto>(this, "AtualizarCarrinho", produto);
                    }
                }
                catch (Exception e)
                {
                    // Puts back the unit taken off before the call. QtCarrinho is only changed
                    // after a successful call, so it needs no undo.
                    produto.QtdInteira += QtdAddOrRemove;
                    await Global.MessageService.ShowMessageAsync(e.Message, "Erro");
                }
                finally
                {
                    IsBusy = false;
                }
            }
        }

        private async Task AdicionarProdutos(EcomProduto produto)
        {
            if (_IsConvidado)
            {
                VerificarAcessoUsuarioConvidado();
            }
            else
            {
                if (IsBusy) return;
                if (!produto.inPermiteAdicionarRemoverProduto) return;
                // The stock check uses the whole-unit count. With QtdInteira 4 and
                // QtDisponivelInteiro 4, qtd is 5, so only the message is shown and nothing is
                // sent.
                int qtd = produto.QtdInteira + QtdAddOrRemove;
                if (qtd > produto.QtDisponivelInteiro)
                {
                    await Global.MessageService.ShowMessageAsync($"Quantidade do item pedido não pode ultrapassar {produto.QtDisponivelInteiro}.", "Erro");
                }
                else
                {
                    IsBusy = true;
                    try
                    {
                        // The product is posted with QtdInteira equal to the one-unit step,
                        // together with the branch of the selected address.
                        produto.QtdInteira = QtdAddOrRemove;
                        await Api.Ecommerce.EnviarProdutoPostAsync(produto, Global.EcomEndereco.CdFilialEcom);

                        // Fracionamento 0 means whole units. Otherwise the cart grows by one
                        // Fracionamento step, e.g. QtCarrinho 4 with Fracionamento 2 becomes 6.
                        if (produto.Fracionamento == 0)
                        {
                            produto.QtCarrinho += QtdAddOrRemove;
                        }
                        else
                        {
                            produto.QtCarrinho += (QtdAddOrRemove * produto.Fracionamento);
                        }

                        produto.QtPedido = produto.QtCarrinho;

                        ListaProdutos[ListaProdutos.IndexOf(produto)] = produto;
                        MessagingCenter.Send<ViewModelBase, EcomProduto>(this, "AtualizarCarrinho", produto); ;
                    }
                    catch (Exception e)
                    {
                        // qtd minus the step is the QtdInteira the product had on entry, so a
                        // failed post restores it.
                        produto.QtdInteira = qtd - QtdAddOrRemove;
                        await Global.MessageService.ShowMessageAsync(e.Message, "Erro");
                    }
                    finally
                    {
                        IsBusy = false;
                    }

                }

            }
        }

        private async Task Favoritar(EcomProduto produto)
        {
            if (_IsConvidado)
            {
                VerificarAcessoUsuarioConvidado();
            }
            else
            {
                if (IsBusy) return;
                IsBusy = true;

                try
                {
                    // The API result becomes the new Favorito value: a favorite is deleted, and a
                    // non-favorite is added.
                    produto.Favorito = produto.Favorito ?
                        await Api.Ecommerce.ExcluirFavoritoDeleteAsync(Global.CdEmpresa, produto.CdProduto) :
                        await Api.Ecommerce.IncluirFavoritoPostAsync(Global.CdEmpresa, produto.CdProduto);

                    ListaProdutos[ListaProdutos.IndexOf(produto)] = produto;
                }
                catch (Exception e)
                {
                    await Global.MessageService.ShowMessageAsync(e.Message, "Erro");
                }
                finally
                {
                    IsBusy = false;
                }
            }
        }

        async Task ExecuteLoadCommand()
        {
            if (IsBusy)
                return;

            IsBusy = true;
            try
            {
                // Without a delivery address the user is sent to choose one, and the current list
                // is left as it was.
                if (Global.EcomEndereco == null)
                {
                    await Global.NavigationService.NavigateToSelecaoEndereco(_IsConvidado);
                }
                else
                {
                    ListaProdutos.Clear();
                    List<EcomProduto> Lista = await Api.Banners.ListaProdutosGetAsync(Global.CdEmpresa, Global.EcomEndereco?.CdFilialEcom ?? 0, _CdBanner);
                    // Runs before the collection is built, so the view only ever sees the
                    // processed products.
                    Global.TrataProdutosEntregaExpressa(Lista, false, 0);
                    // A new collection replaces the cleared one and raises the ListaProdutos
                    // notification.
                    ListaProdutos = new ObservableCollection<EcomProduto>(Lista);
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

        #endregion Métodos
    }
}
