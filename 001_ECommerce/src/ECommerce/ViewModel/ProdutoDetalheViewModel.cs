/*
 * Backs a product detail screen: it shows restriction and express-delivery icons and lets the user
 * change the quantity locally with add and remove buttons. Nothing reaches the server until
 * AlterarProduto posts, updates or removes the item. AlterarProduto then sets the cart quantity,
 * broadcasts the product and closes the page. Favoritar toggles the favourite flag through the
 * API. Every command first sends guests to VerificarAcessoUsuarioConvidado. One IsBusy flag blocks
 * overlapping runs of any command.
 */
using Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace eCommerce.ViewModel
{
    /// <summary>
    /// View model do produto.
    /// </summary>
    public class ProdutoDetalheViewModel : ViewModelBase
    {
        /// <summary>
        /// Fixed at construction. Every command checks it before anything else, and for guests runs
        /// VerificarAcessoUsuarioConvidado instead of acting.
        /// </summary>
        private readonly bool _IsConvidado;
        private EcomProduto _produto;

        /// <summary>
        /// Quantidade que será somada ou removida ao produto do pedido ao utilizar os botões de alteração.
        /// </summary>
        public const int QtdAddOrRemove = 1;

        #region Propriedades

        /// <summary>
        /// Comando utilizado para adicionar produtos.
        /// </summary>
        public ICommand AdicionarProdutosCommand { get; set; }

        /// <summary>
        /// Comando utilizado para remover produtos.
        /// </summary>
        public ICommand RemoverProdutosCommand { get; set; }

        /// <summary>
        /// Comando utilizado para favoritar produtos.
        /// </summary>
        public ICommand FavoritarCommand { get; set; }

        /// <summary>
        /// Comando para altear o produto para o pedido.
        /// </summary>
        public ICommand AlterarProdutoCommand { get; set; }

        /// <summary>
        ///     Produto que será exibido.
        /// </summary>
        public EcomProduto Produto
        {
            get { return _produto; }
            // Fields of Produto are changed in place by the commands, which bypasses this setter,
            // so those commands raise Notify("Produto") themselves.
            set { _produto = value; Notify("Produto"); }
        }

        /// <summary>
        /// Keys are the canonical restriction labels and values are their icons. It stays null when
        /// the product has no restriction and no express delivery.
        /// </summary>
        private Dictionary<string, FontImageSource> _listaDeRestricoes;

        /// <summary>
        ///     LIsta de restrições que o produto deverá exibir.
        /// </summary>
        public Dictionary<string, FontImageSource> ListaDeRestricoes
        {
            get { return _listaDeRestricoes; }
            set
            {
                _listaDeRestricoes = value;
                Notify(nameof(ListaDeRestricoes));
            }
        }

        /// <summary>
        /// Shared by all four commands, so while one is running, any other command invoked returns
        /// at once. Each command clears it in a finally block, so an exception does not leave the
        /// screen stuck.
        /// </summary>
        private bool _isBusy;

        /// <summary>
        ///     Informa se o botão de ação deve estar no estado busy.
        /// </summary>
        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                _isBusy = value;
                Notify(nameof(IsBusy));
            }
        }

        /// <summary>
        /// Only the constructor sets this, and only to true, so it stays false for a product with
        /// no icons.
        /// </summary>
        private bool _temRestricoes;

        /// <summary>
        /// Informa se o produto tem restrições
        /// </summary>
        public bool TemRestricoes
        {
            get { return _temRestricoes; }
            set
            {
                _temRestricoes = value;
                Notify(nameof(TemRestricoes));
            }
        }

        private bool _Disponivel;

        /// <summary>
        /// Informa se o produto é disponível.
        /// </summary>
        public bool Disponivel
        {
            get => _Disponivel;
            set
            {
                _Disponivel = value;
                Notify(nameof(Disponivel));
                // Availability also drives the button label, so setting Disponivel is enough to
                // switch between "ALTERAR" and "INDISPONÍVEL".
                if (_Disponivel)
                {
                    this.TextoBotao = "ALTERAR";
                }
                else
                {
                    this.TextoBotao = "INDISPONÍVEL";
                }
            }
        }

        private string _CorBotao;

        public string CorBotao
        {
            get => _CorBotao;
            set
            {
                _CorBotao = value;
                Notify(nameof(CorBotao));
            }
        }

        private string _TextoBotao;

        public string TextoBotao
        {
            get => _TextoBotao;
            set
            {
                _TextoBotao = value;
                Notify(nameof(TextoBotao));
            }
        }


        #endregion

        #region Construtor

        public ProdutoDetalheViewModel(EcomProduto produto, bool isConvidado)
        {
            // A zero quantity is raised to 1 so the screen starts with one unit selected. This
            // changes the object the caller passed in.
            if (produto.QtdInteira == 0) produto.QtdInteira = 1;

            Produto = produto;
            this._IsConvidado = isConvidado;
            // Must run after Produto is assigned, because it reads Produto's quantities.
            VerificaDisponibilidade();
            AdicionarProdutosCommand = new Command(async () => await AdicionarProdutos());
            RemoverProdutosCommand = new Command(async () => await RemoverProdutos());
            FavoritarCommand = new Command(async () => await Favoritar());
            AlterarProdutoCommand = new Command(async () => await AlterarProduto());
            var listaDeRestricoes = new Dictionary<string, FontImageSource>();

            // With a null Restricoes the comparison is null > 0, which is false, so the loop is
            // skipped.
            if (Produto.Restricoes?.Count() > 0)
            {
                foreach (var restricao in Produto.Restricoes)
                {
                    // Labels are trimmed and then matched exactly and case-sensitively. Labels not
                    // listed are ignored.
                    switch (restricao.Trim())
                    {
                        case "Vegetariano":
                            // Dictionary.Add throws on a repeated key, so a label that appears
                            // twice, such as "Vegano" and " Vegano" after trimming, makes the
                            // constructor throw.
                            listaDeRestricoes.Add("Vegetariano", new FontImageSource()
                            {
                                FontFamily = "Solidcon",
                                Color = Color.FromHex(Global.CorLetra),
                                Glyph = "\ue93a"
                            });
                            break;
                        case "Vegano":
                            listaDeRestricoes.Add("Vegano", new FontImageSource()
                            {
                                FontFamily = "Solidcon",
                                Color = Color.FromHex(Global.CorLetra),
                                Glyph = "\ue939"
                            });
                            break;
                        case "Kosher":
                            listaDeRestricoes.Add("Kosher", new FontImageSource()
                            {
                                FontFamily = "Solidcon",
                                Color = Color.FromHex(Global.CorLetra),
                                Glyph = "\ue931"
                            });
                            break;
                        case "Sem Glúten":
                            listaDeRestricoes.Add("Sem Glúten", new FontImageSource()
                            {
                                FontFamily = "Solidcon",
                                Color = Color.FromHex(Global.CorLetra),
                                Glyph = "\ue937"
                            });
                            break;
                        case "Sem Lactose":
                            listaDeRestricoes.Add("Sem Lactose", new FontImageSource()
                            {
                                FontFamily = "Solidcon",
                                Color = Color.FromHex(Global.CorLetra),
                                Glyph = "\ue938"
                            });
                            break;
                        case "Sem Açúcar":
                            listaDeRestricoes.Add("Sem Açúcar", new FontImageSource()
                            {
                                FontFamily = "Solidcon",
                                Color = Color.FromHex(Global.CorLetra),
                                Glyph = "\ue935"
                            });
                            break;
                        case "Sem Adoçante":
                            listaDeRestricoes.Add("Sem Adoçante", new FontImageSource()
                            {
                                FontFamily = "Solidcon",
                                Color = Color.FromHex(Global.CorLetra),
                                Glyph = "\ue936"
                            });
                            break;
                        case "Orgânico":
                            listaDeRestricoes.Add("Orgânico", new FontImageSource()
                            {
                                FontFamily = "Solidcon",
                                Color = Color.FromHex(Global.CorLetra),
                                Glyph = "\ue932"
                            });
                            break;
                        case "Marca Própria":
                            listaDeRestricoes.Add("Marca Própria", new FontImageSource()
                            {
                                FontFamily = "Solidcon",
                                Color = Color.FromHex(Global.CorLetra),
                                Glyph = "\ue92f"
                            });
                            break;
                        case "Low Carb":
                            listaDeRestricoes.Add("Low Carb", new FontImageSource()
                            {
                                FontFamily = "Solidcon",
                                Color = Color.FromHex(Global.CorLetra),
                                Glyph = "\ue93b"
                            });
                            break;
                        case "Cachorro":
                            listaDeRestricoes.Add("Cachorro", new FontImageSource()
                            {
                                FontFamily = "Solidcon",
                                Color = Color.FromHex(Global.CorLetra),
                                Glyph = "\ue92e"
                            });
                            break;
                        case "Gato":
                            listaDeRestricoes.Add("Gato", new FontImageSource()
                            {
                                FontFamily = "Solidcon",
                                Color = Color.FromHex(Global.CorLetra),
                                Glyph = "\ue930"
                            });
                            break;
                        case "Roedor":
                            listaDeRestricoes.Add("Roedor", new FontImageSource()
                            {
                                FontFamily = "Solidcon",
                                Color = Color.FromHex(Global.CorLetra),
                                Glyph = "\ue934"
                            });
                            break;
                        case "Peixe":
                            listaDeRestricoes.Add("Peixe", new FontImageSource()
                            {
                                FontFamily = "Solidcon",
                                Color = Color.FromHex(Global.CorLetra),
                                Glyph = "\ue933"
                            });
                            break;
                    }
                }
            }
            // Express delivery is added as one more icon, whatever the restrictions are. This also
            // means a product with only express delivery still gets TemRestricoes set to true.
            if (Produto.inEntregaExpressa)
            {
                listaDeRestricoes.Add("Entrega Expressa", new FontImageSource()
                {
                    FontFamily = "Solidcon",
                    Color = Color.FromHex(Global.CorLetra),
                    Glyph = "\ue94d"
                });
            }
            // The list is published only when it has entries. Otherwise ListaDeRestricoes stays
            // null and TemRestricoes stays false.
            if (listaDeRestricoes.Count() > 0)
            {
                ListaDeRestricoes = listaDeRestricoes;
                TemRestricoes = true;
            }


        }

        #endregion

        #region Métodos

        /// <summary>
        /// Checa quantidade de produto disponíveis para aparecer ou não o botão de adicionar.
        /// </summary>

        public void VerificaDisponibilidade()
        {
            // Example: 5 in stock and 5 selected gives 0 >= 0, so it is available. With 6 selected
            // it gives -1, so it is unavailable. A product that does not allow adding or removing
            // is always unavailable.
            if (this.Produto.inPermiteAdicionarRemoverProduto)
            {
                this.Disponivel = (Produto.QtDisponivelInteiro - Produto.QtdInteira) >= 0;
            }else
                this.Disponivel = false;

        }


        /// <summary>
        /// Saves the chosen quantity to the server. The chosen branch depends on the current cart
        /// quantity and the selected quantity, and on success it updates QtCarrinho, broadcasts the
        /// product and closes the page.
        /// </summary>
        private async Task AlterarProduto()
        {
            if (this._IsConvidado)
            {
                VerificarAcessoUsuarioConvidado();
            }
            else
            {
                // With no delivery address, the user is sent to address selection and nothing is
                // saved. The user must press the button again afterwards.
                if (Global.EcomEndereco == null)
                {
                    await Global.NavigationService.NavigateToSelecaoEndereco(this._IsConvidado);
                }
                else
                {
                    // The busy check comes after the guest and address checks, so those paths
                    // never set or wait on IsBusy.
                    if (IsBusy)
                        return;
                    IsBusy = true;
                    try
                    {
                        // Example: QtCarrinho 0 and QtdInteira 2 posts a new item with the branch
                        // code. QtdInteira 0 removes the item by code, whatever QtCarrinho is, and
                        // zeroes both counts. Any other case, such as QtCarrinho 3 and QtdInteira
                        // 2, updates the existing item.
                        if (Produto.QtCarrinho == 0 && Produto.QtdInteira > 0)
                        {
                            await Api.Ecommerce.EnviarProdutoPostAsync(Produto, Global.EcomEndereco.CdFilialEcom);
                        }
                        else if (Produto.QtdInteira <= 0)
                        {
                            await Api.Ecommerce.RemoverProdutoPutAsync(Produto.CdProduto);
                            Produto.QtdInteira = 0;
                            Produto.QtCarrinho = 0;
                        }
                        else
                        {
                            await Api.Ecommerce.AlterarProdutoPutAsync(Produto);
                        }

                        // Verifica a existencia do fracionamento para fazer o calculo de atualização do valor do carrinho
                        if (Produto.Fracionamento == 0)
                        {
                            Produto.QtCarrinho = Produto.QtdInteira;
                        }
                        else
                        {
                            // Example: QtdInteira 3 with Fracionamento 2 gives QtCarrinho 6. After
                            // a removal QtdInteira is 0, so QtCarrinho ends at 0 in either branch.
                            Produto.QtCarrinho = (Produto.QtdInteira * Produto.Fracionamento);
                        }

                        // Subscribers must use the same ViewModelBase and EcomProduto type
                        // arguments and the "AtualizarCarrinho" key to receive this. It is sent
                        // before the page closes.
                        MessagingCenter.Send<ViewModelBase, EcomProduto>(this, "AtualizarCarrinho", Produto);
                        // The page closes only after every step succeeds. On an exception it stays
                        // open and the error message is shown.
                        await Global.NavigationService.NavigateToFecharUltimaPage();
                    }
                    catch (Exception e)
                    {
                        await Global.MessageService.ShowMessageAsync(e.Message, "Erro");
                    }
                    finally
                    {
                        IsBusy = false;
                    }
                };
            }
        }

        /// <summary>
        /// Remove um item do produto do pedido e atualiza informações do item.
        /// </summary>
        private async Task RemoverProdutos()
        {
            if (this._IsConvidado)
            {
                VerificarAcessoUsuarioConvidado();
            }
            else
            {
                if (IsBusy)
                    return;
                IsBusy = true;


                try
                {
                    // The quantity never goes below 0. Reaching 0 and then saving through
                    // AlterarProduto removes the item from the cart.
                    if (Produto.QtdInteira > 0)
                    {
                        Produto.QtdInteira = Produto.QtdInteira - QtdAddOrRemove;

                        // QtdInteira is changed in place on Produto, so the binding must be told
                        // explicitly.
                        Notify(nameof(Produto));
                        // Re-checks stock, so lowering an over-stock quantity re-enables the
                        // button.
                        VerificaDisponibilidade();
                    }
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

        /// <summary>
        /// Adiciona um item do produto ao pedido e atualiza as informações do item.
        /// </summary>
        private async Task AdicionarProdutos()
        {
            if (this._IsConvidado)
            {
                VerificarAcessoUsuarioConvidado();
            }
            else
            {
                if (IsBusy)
                    return;
                IsBusy = true;


                try
                {
                    // Example: 5 in stock and 4 selected raises the quantity to 5. At 5 selected,
                    // the user is shown the available quantity instead. Like removal, this only
                    // changes the local quantity.
                    if (Produto.QtDisponivelInteiro - Produto.QtdInteira > 0)
                    {
                        Produto.QtdInteira = Produto.QtdInteira + QtdAddOrRemove;
                        Notify(nameof(Produto));
                    }
                    else
                    {
                        await Global.MessageService.ShowMessageAsync($"Quantidade disponível: {Produto.QtDisponivelInteiro}", "Ops!");
                    }

                    // Runs in both branches, so the button state always reflects the latest
                    // quantity.
                    VerificaDisponibilidade();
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

        /// <summary>
        /// Favoritar ou remover favorito do item.
        /// </summary>
        private async Task Favoritar()
        {
            if (this._IsConvidado)
            {
                VerificarAcessoUsuarioConvidado();
            }
            else
            {
                if (IsBusy)
                    return;
                IsBusy = true;

                try
                {
                    // The new flag is whatever the API call returns, not a simple toggle, so the
                    // screen shows the server's answer.
                    if (Produto.Favorito)
                    {
                        Produto.Favorito = await Api.Ecommerce.ExcluirFavoritoDeleteAsync(Global.CdEmpresa, Produto.CdProduto);
                    }
                    else
                    {
                        Produto.Favorito = await Api.Ecommerce.IncluirFavoritoPostAsync(Global.CdEmpresa, Produto.CdProduto);
                    }
                    // Favorito is changed in place on Produto, so the binding is notified
                    // explicitly.
                    Notify(nameof(Produto));
                }
                catch (Exception e)
                {
                    // If the call fails, Favorito keeps its previous value, because the assignment
                    // never happens.
                    await Global.MessageService.ShowMessageAsync(e.Message, "Erro");
                }
                finally
                {
                    IsBusy = false;
                }
            }
        }

        #endregion
    }
}
