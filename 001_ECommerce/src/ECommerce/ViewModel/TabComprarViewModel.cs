/*
 * Backs the shopping tab. It builds four carousel tabs (products, offers, already bought and
 * favorites), each holding a content view created with the guest flag. It keeps the cart's item
 * count and total up to date and reacts to two messages. "AtualizarCarrinho" from any
 * ViewModelBase triggers a fresh cart query. "JaTemEnderecoCarrinho" from a page sets the address
 * name, switches to the products tab and reloads it.
 */
using eCommerce.Views;
using Model;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace eCommerce.ViewModel
{
    public class TabComprarViewModel : ViewModelBase
    {
        private ObservableCollection<CarouselViewItens> _tabItems;
        private CarouselViewItens _currentTab;
        private decimal _valorCarrinho;
        private int _qtdItensNoCarrinho;
        private readonly bool _IsConvidado;
        private bool _isBusy;
        private string _nomeEndereco;

        public ICommand AbrirCarrinhoCommand { get; set; }
        public ICommand MudarEnderecoCommand { get; set; }

        public ObservableCollection<CarouselViewItens> TabItems { get => _tabItems; set { _tabItems = value; Notify("TabItems"); } }
        public CarouselViewItens CurrentTab { get => _currentTab; set { _currentTab = value; Notify("CurrentTab"); } }
        public decimal ValorCarrinho { get => _valorCarrinho; set { _valorCarrinho = value; Notify("ValorCarrinho"); } }
        public int QtdItensNoCarrinho { get => _qtdItensNoCarrinho; set { _qtdItensNoCarrinho = value; Notify("QtdItensNoCarrinho"); } }
        public bool IsBusy { get => _isBusy; set { _isBusy = value; Notify("IsBusy"); } }
        public string NomeEndereco { get => _nomeEndereco; set { _nomeEndereco = value; Notify("NomeEndereco"); } }

        public TabComprarViewModel(bool isConvidado)
        {
            _IsConvidado = isConvidado;

            AbrirCarrinhoCommand = new Command(async () => await AbrirCarrinho());
            MudarEnderecoCommand = new Command(async () => await MudarEndereco());

            var tabItens = new List<CarouselViewItens>
            {
                  new CarouselViewItens{ Titulo = "Produtos", Content = new Produto(_IsConvidado)},
                new CarouselViewItens{ Titulo = "Ofertas", Content = new Ofertas(_IsConvidado) },
                new CarouselViewItens{ Titulo = "Já Comprei", Content = new JaComprei(_IsConvidado) },
                new CarouselViewItens{ Titulo = "Favoritos", Content = new Favoritos(_IsConvidado) },

            };
            TabItems = new ObservableCollection<CarouselViewItens>(tabItens);

            // The product payload is ignored; the message only triggers a new query, as after the
            // cart is emptied on address change.
            MessagingCenter.Subscribe<ViewModelBase, EcomProduto>(this, "AtualizarCarrinho", async (sender, produto) =>
            {
                await AtualizaCarrinho();
            });

            MessagingCenter.Subscribe<ContentPage, string>(this, "JaTemEnderecoCarrinho", (sender, args) =>
            {
                NomeEndereco = args;

                // Relies on the products tab being at index 0 as built above; changing the order
                // changes which tab is shown and reloaded.
                CurrentTab = TabItems[0];
                var tabProduto = TabItems[0].Content as Produto;
                if (tabProduto != null)
                {
                    tabProduto.ExecutaLoad();
                }
            });

            // Started without waiting, so the counters fill in after construction returns.
            AtualizaCarrinho().ConfigureAwait(false);
        }

        /// <summary>
        /// Guests are sent to the guest-access check instead of the cart. Signed-in users open the
        /// cart only when the last fetched count is positive; otherwise they are told it is empty.
        /// </summary>
        private async Task AbrirCarrinho()
        {
            if (_IsConvidado)
                VerificarAcessoUsuarioConvidado();
            else if (QtdItensNoCarrinho > 0)
                await Global.NavigationService.NavigateToCarrinho();
            else
                await Global.MessageService.ShowMessageAsync("Seu carrinho está vazio!", "Aviso");
        }

        /// <summary>
        /// Guests have no cart, so nothing is requested for them. On failure the message is shown
        /// and the previous count and total stay.
        /// </summary>
        private async Task AtualizaCarrinho()
        {
            if (!_IsConvidado)
            {
                try
                {
                    QtdItensNoCarrinho = await Api.Ecommerce.QtdItensCarrinhoGetAsync();
                    ValorCarrinho = await Api.Ecommerce.CarrinhoValorTotalGetAsync();
                }
                catch (Exception e)
                {
                    await Global.MessageService.ShowMessageAsync(e.Message, "Erro");
                }
            }
        }

        private async Task MudarEndereco()
        {
            // Passes the guest flag so the selection screen runs in the matching mode.
            await Global.NavigationService.NavigateToSelecaoEndereco(_IsConvidado);
        }

    }

    /// <summary>
    /// Pairs a tab title with the view shown for it in the carousel.
    /// </summary>
    public class CarouselViewItens
    {
        public string Titulo { get; set; }
        public ContentView Content { get; set; }
    }
}
