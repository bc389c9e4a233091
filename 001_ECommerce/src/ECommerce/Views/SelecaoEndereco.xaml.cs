/*
 * Shows the screen where the user picks how an order is received: home delivery, store pickup or
 * express delivery. Each tap recolours the three option frames and asks the shared view model to
 * filter its address list for that mode. The page reloads its data every time it appears. When it
 * disappears, it broadcasts through MessagingCenter whether Global.EcomEndereco is set, and if so
 * also sends a caption describing the chosen place. For guests, the option styling is never
 * changed from code.
 */
using eCommerce.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace eCommerce.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelecaoEndereco : ContentPage
    {
        /// <summary>
        /// Built once in the constructor and used as the BindingContext, so taps, loading and
        /// filtering all work on this same instance.
        /// </summary>
        readonly SelecaoEnderecoViewModel selecaoEnderecoViewModel;
        /// <summary>
        /// When true, TrataControles does nothing, so the option frames and btnNovoEndereco keep
        /// whatever the XAML gives them.
        /// </summary>
        readonly bool _IsConvidado;
        public SelecaoEndereco(bool isConvidado)
        {
            this.InitializeComponent();

            _IsConvidado = isConvidado;

            selecaoEnderecoViewModel = new SelecaoEnderecoViewModel(isConvidado);

            BindingContext = selecaoEnderecoViewModel;

            // Highlights home delivery at start; the list itself is not filtered until the user
            // taps an option.
            TrataControles(true, false);
        }

        /// <summary>
        /// receberEmcasa is checked first, so (true, true) is treated as home delivery, and (false,
        /// false) means store pickup. The chosen option gets CorFundo as its background with
        /// CorLetra content, and the other two get the colours the other way round.
        /// </summary>
        void TrataControles(bool receberEmcasa, bool entregaExpressa)
        {
            if (!_IsConvidado)
            {
                if (receberEmcasa)
                {
                    // The new-address button is shown only in home-delivery mode; both other
                    // branches hide it.
                    this.btnNovoEndereco.IsVisible = true;
                    this.frameReceberEmCasa.BackgroundColor = Color.FromHex(Global.CorFundo);
                    this.imgReceberEmCasa.Color = Color.FromHex(Global.CorLetra);
                    this.txtReceberEmCasa.TextColor = Color.FromHex(Global.CorLetra);

                    this.frameRetirarNaLoja.BackgroundColor = Color.FromHex(Global.CorLetra);
                    this.imgRetirarNaLoja.Color = Color.FromHex(Global.CorFundo);
                    this.txtRetirarNaLoja.TextColor = Color.FromHex(Global.CorFundo);

                    this.frameEntregaExpressa.BackgroundColor = Color.FromHex(Global.CorLetra);
                    this.imgEntregaExpressa.Color = Color.FromHex(Global.CorFundo);
                    this.txtEntregaExpressa.TextColor = Color.FromHex(Global.CorFundo);
                }
                else if (entregaExpressa)
                {
                    this.btnNovoEndereco.IsVisible = false;
                    this.frameEntregaExpressa.BackgroundColor = Color.FromHex(Global.CorFundo);
                    this.imgEntregaExpressa.Color = Color.FromHex(Global.CorLetra);
                    this.txtEntregaExpressa.TextColor = Color.FromHex(Global.CorLetra);

                    this.frameRetirarNaLoja.BackgroundColor = Color.FromHex(Global.CorLetra);
                    this.imgRetirarNaLoja.Color = Color.FromHex(Global.CorFundo);
                    this.txtRetirarNaLoja.TextColor = Color.FromHex(Global.CorFundo);

                    this.frameReceberEmCasa.BackgroundColor = Color.FromHex(Global.CorLetra);
                    this.imgReceberEmCasa.Color = Color.FromHex(Global.CorFundo);
                    this.txtReceberEmCasa.TextColor = Color.FromHex(Global.CorFundo);
                }
                else
                {
                    this.btnNovoEndereco.IsVisible = false;
                    this.frameReceberEmCasa.BackgroundColor = Color.FromHex(Global.CorLetra);
                    this.imgReceberEmCasa.Color = Color.FromHex(Global.CorFundo);
                    this.txtReceberEmCasa.TextColor = Color.FromHex(Global.CorFundo);

                    this.frameRetirarNaLoja.BackgroundColor = Color.FromHex(Global.CorFundo);
                    this.imgRetirarNaLoja.Color = Color.FromHex(Global.CorLetra);
                    this.txtRetirarNaLoja.TextColor = Color.FromHex(Global.CorLetra);

                    this.frameEntregaExpressa.BackgroundColor = Color.FromHex(Global.CorLetra);
                    this.imgEntregaExpressa.Color = Color.FromHex(Global.CorFundo);
                    this.txtEntregaExpressa.TextColor = Color.FromHex(Global.CorFundo);
                }
            }
        }

        void ReceberEmCasa_Tapped(object sender, System.EventArgs e)
        {
            this.TrataControles(true, false);
            // The view model receives the same flag pair as the styling, so the highlighted option
            // and the filtered list match.
            selecaoEnderecoViewModel.FiltraLista(true, false);
        }

        void RetirarNaLoja_Tapped(object sender, System.EventArgs e)
        {
            this.TrataControles(false, false);
            selecaoEnderecoViewModel.FiltraLista(false, false);
        }

        void EntregaExpressa_Tapped(object sender, System.EventArgs e)
        {
            this.TrataControles(false, true);
            selecaoEnderecoViewModel.FiltraLista(false, true);
        }

        protected override void OnAppearing()
        {
            // Runs on every appearance, so the list is reloaded when the user comes back to this
            // page.
            selecaoEnderecoViewModel.LoadCommand.Execute(null);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // Subscribers to "SelecaoEndereco" learn whether an address was chosen before the page
            // closed.
            if (Global.EcomEndereco == null)
            {
                MessagingCenter.Send(this, "SelecaoEndereco", false);
            } 
            else
            {
                MessagingCenter.Send(this, "SelecaoEndereco", true);

                // Home delivery is the default caption. Pickup is tested before express, so if
                // both flags are set, the pickup wording wins.
                string txtLocalEntrega = $"Receber em:\n{Global.EcomEndereco.EnderecoNome}";

                if (Global.EcomEndereco.EnderecoDeRetirada)
                {
                    txtLocalEntrega = $"Retirar em:\n{Global.EcomEndereco.EnderecoNome}";
                }
                else if (Global.EcomEndereco.EntregaExpressa)
                {
                    txtLocalEntrega = $"Entrega expressa:\n{Global.EcomEndereco.EnderecoNome}";
                }

                // Uses a separate message key and is sent only when an address exists, carrying
                // the caption text for the cart.
                MessagingCenter.Send<ContentPage, string>(this, "JaTemEnderecoCarrinho", txtLocalEntrega);
            }
        }
    }
}
