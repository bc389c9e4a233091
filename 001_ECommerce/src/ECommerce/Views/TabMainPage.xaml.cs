/*
 * Hosts the app's main tab bar and builds each tab's content anew whenever that tab is tapped,
 * passing along the guest flag given at construction. The constructor restyles the Clube and
 * Comprar tabs only when the global user has the CRM or ECOM flag set. Tapping Comprar with ECOM
 * enabled resolves a delivery address in three ways: the cached global address, the saved cart
 * address from the API for non-guests, or navigation to address selection. Address selection
 * reports back through the "SelecaoEndereco" message, and a false result sends the user back to
 * the first tab. Any resolved address is broadcast as a label through the "JaTemEnderecoCarrinho"
 * message.
 */
using eCommerce.ViewModel;
using System;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Model;
using Xamarin.Essentials;

namespace eCommerce.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TabMainPage : ContentPage
    {
        private readonly TabMainPageViewModel tabMainPageViewModel;
        /// <summary>
        /// Guest flag that is forwarded to every tab content created here and to address selection.
        /// </summary>
        private readonly bool _IsConvidado;

        public TabMainPage(bool isConvidado)
        {
            InitializeComponent();

            tabMainPageViewModel = new TabMainPageViewModel();
            BindingContext = tabMainPageViewModel;

            _IsConvidado = isConvidado;
           
            tabPageHome.Content = new TabHome(_IsConvidado);

            // A null user or a false flag leaves the Clube tab as it is declared in XAML.
            if (Global.UsuarioGlobal?.UsaCRM ?? false)
            {
                tabPageClube.Icon = new FontImageSource()
                {
                    FontFamily = "Solidcon",
                    Color = Color.FromHex(Global.CorLetra),
                    Glyph = "\uE906"
                };
                tabPageClube.IconSelected = new FontImageSource()
                {
                    FontFamily = "Solidcon",
                    Color = Color.FromHex(Global.CorLetra),
                    Glyph = "\uE940"
                };

                tabPageClube.Text = "Clube";
            }

            if (Global.UsuarioGlobal?.UsaECOM ?? false)
            {
                tabPageComprar.Icon = new FontImageSource()
                {
                    FontFamily = "Solidcon",
                    Color = Color.FromHex(Global.CorLetra),
                    Glyph = "\uE91F"
                };
                tabPageComprar.IconSelected = new FontImageSource()
                {
                    FontFamily = "Solidcon",
                    Color = Color.FromHex(Global.CorLetra),
                    Glyph = "\uE946"
                };

                tabPageComprar.Text = "Comprar";
            }


            MessagingCenter.Subscribe<SelecaoEndereco, bool>(this, "SelecaoEndereco", (sender, args) =>
            {
                VerificaSeEscolheuEndereco(args);
            });
        }


        private void VerificaSeEscolheuEndereco(bool selecionouEndereco)
        {
            // Only a false result acts; true leaves the Comprar tab selected.
            if (!selecionouEndereco)
            {
                tabPageComprar.IsSelected = false;
                tabView.SelectedIndex = 0;
            }
        }

        protected override bool OnBackButtonPressed()
        {
            tabMainPageViewModel.SairDoAppPergunta();
            // Returning true consumes the back press so the page is not popped; the view model's
            // prompt decides whether to leave.
            return true;
        }

        private async void TabPageComprar_TabTapped(object sender, TabTappedEventArgs e)
        {
            TabViewItem TabViewItem = sender as TabViewItem;
            if (TabViewItem != null)
            {
                if (Global.UsuarioGlobal?.UsaECOM ?? false)
                {
                    // The content is rebuilt on every tap, so the tab does not keep state between
                    // visits.
                    TabViewItem.Content = new TabComprar(_IsConvidado);
                    TabViewItem.IsSelected = true;
                    // The tab is selected before this is awaited, so a failure inside
                    // SelecionarEndereco can deselect it and return to index 0.
                    await SelecionarEndereco(TabViewItem);
                }
                else
                {
                    // Without ECOM this tab shows the store list instead of the shop.
                    TabViewItem.Content = new TabNossasLojas();
                    TabViewItem.IsSelected = true;
                }

            }
        }

        private async Task SelecionarEndereco(TabViewItem tab)
        {
            try
            {
                // A cached address from an earlier selection skips both the API call and
                // navigation.
                if (Global.EcomEndereco != null)
                {
                    AtualizaNomeEndereco();
                }
                else
                {
                    // Guests are not queried for a saved cart address and go straight to
                    // selection.
                    if (_IsConvidado)
                    {
                        await Global.NavigationService.NavigateToSelecaoEndereco(_IsConvidado);
                    }
                    else
                    {
                        var enderecoEcom = await Api.Endereco.EnderecoCestaGetAsync();

                        // A null result or a CdFilialEcom of 0 or less counts as no usable address
                        // and leads to selection.
                        if (enderecoEcom != null && enderecoEcom.CdFilialEcom > 0)
                        {
                            Global.EcomEndereco = enderecoEcom;
                            AtualizaNomeEndereco();
                            // The warning is shown after the label is broadcast, so the label is
                            // already updated while the message is open.
                            if(!string.IsNullOrEmpty(Global.EcomEndereco.EnderecoAviso))
                            {
                                await Global.MessageService.ShowMessageAsync(enderecoEcom.EnderecoAviso, "AVISO");
                            }
                        }
                        else
                        {
                            await Global.NavigationService.NavigateToSelecaoEndereco(_IsConvidado);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception from the API, navigation or messaging shows its message and resets
                // the view to the first tab.
                await Global.MessageService.ShowMessageAsync(ex.Message, "Erro");
                tab.IsSelected = false;
                tabView.SelectedIndex = 0;
            }
        }

        private void AtualizaNomeEndereco()
        {
            // Pickup is checked before express. For example, if both flags are true, the label is
            // "Retirar em:\n" plus EnderecoNome.
            string prefixo = "Receber em:\n";
            if (Global.EcomEndereco.EnderecoDeRetirada)
            {
                prefixo = "Retirar em:\n";
            }
            else if (Global.EcomEndereco.EntregaExpressa)
            {
                prefixo = "Entrega expressa:\n";
            }

            // The sender type is ContentPage, so subscribers must subscribe with ContentPage as
            // the sender type to receive this message.
            MessagingCenter.Send<ContentPage, string>(this, "JaTemEnderecoCarrinho", prefixo + Global.EcomEndereco.EnderecoNome);
        }

        private void TabPageHome_TabTapped(object sender, TabTappedEventArgs e)
        {
            TabViewItem TabViewItem = sender as TabViewItem;
            if (TabViewItem != null)
            {
                // This replaces the TabHome set in the constructor with a fresh instance on each
                // tap.
                TabViewItem.Content = new TabHome(_IsConvidado);
                TabViewItem.IsSelected = true;
            }
        }

        private void TabPageClube_TabTapped(object sender, TabTappedEventArgs e)
        {
            TabViewItem TabViewItem = sender as TabViewItem;
            if (TabViewItem != null)
            {
                // This mirrors Comprar: without CRM, the Clube tab shows the store list.
                if (Global.UsuarioGlobal?.UsaCRM ?? false)
                {
                    TabViewItem.Content = new TabClube(_IsConvidado);
                    TabViewItem.IsSelected = true;
                }
                else
                {
                    TabViewItem.Content = new TabNossasLojas();
                    TabViewItem.IsSelected = true;
                }

            }
        }

        private void TabPageMais_TabTapped(object sender, TabTappedEventArgs e)
        {
            TabViewItem TabViewItem = sender as TabViewItem;
            if (TabViewItem != null)
            {
                // TabMais is recreated on each tap and receives the same guest flag as the other
                // tabs.
                TabViewItem.Content = new TabMais(_IsConvidado);
                TabViewItem.IsSelected = true;
            }
        }
    }
}
