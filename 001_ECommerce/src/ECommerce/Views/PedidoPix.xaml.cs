/*
 * Shows a Pix payment screen for an order and checks every three seconds whether it has been paid.
 * The constructor builds the view model from the transaction, order code and branch, binds it, and
 * starts a timer. Each tick asks the view model to confirm payment and compares the paid amount
 * with the transaction value; on a match it pops this page and pushes the order-finished page. The
 * home button sets a flag that ends polling on the next tick, and the hardware back button is
 * ignored.
 */
using System;
using eCommerce.ViewModel;
using Model;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.CommunityToolkit.UI.Views.Options;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace eCommerce.Views {
    [XamlCompilation (XamlCompilationOptions.Compile)]
    public partial class PedidoPix : ContentPage {
        private readonly PedidoPixViewModel pedidoPixViewModel;
        EcomTransacao TransacaoPix;
        int CdPedido;
        int CdFilialEcom;
        private System.Threading.CancellationTokenSource cancellation;
        /// <summary>
        /// Set only by the home button; the timer keeps running after the page is popped until a
        /// tick reads this flag.
        /// </summary>
        bool _saiuTela;

        bool OnTimerTick(decimal vlReserva) {
            var continueRunning = true;
            if (_saiuTela) {
                continueRunning = false;
                return continueRunning;
            }

            pedidoPixViewModel.ConfirmaPagPix();

            var vlPago = pedidoPixViewModel.VlPagoPix;

            // Exact decimal equality: with a reserved 50.00 and 49.99 paid, polling continues.
            if (vlReserva == vlPago) {
                continueRunning = false;
                App.Current.MainPage.Navigation.PopAsync();
                App.Current.MainPage.Navigation.PushAsync(new PedidoFinalizado(CdPedido, false));
            }

            return continueRunning;
        }

        public PedidoPix(int _cdPedido, EcomTransacao _transacaoPix, int cdFilial) {
            InitializeComponent();

            TransacaoPix = _transacaoPix;
            CdPedido = _cdPedido;
            CdFilialEcom = cdFilial;

            pedidoPixViewModel = new PedidoPixViewModel(TransacaoPix, CdPedido, CdFilialEcom);
            this.BindingContext = pedidoPixViewModel;

            lblcdPedido.Text = CdPedido.ToString();

            // Returning false from the callback stops the timer; returning true schedules another
            // tick three seconds later. A null transaction value is compared as 0.
            Device.StartTimer(TimeSpan.FromSeconds(3), () => {
                return OnTimerTick(TransacaoPix.Valor.GetValueOrDefault());
            });
        }

        private async void BtnCodigoPix_Clicked(object sender, EventArgs e) {
            Clipboard.SetTextAsync(TransacaoPix.TextContent);
            var messageOptions = new MessageOptions {
                Message = "Código Pix copiado",
                Foreground = Color.White,
                Padding = new Thickness(0)
            };
            var options = new SnackBarOptions();

            // The two option sets differ only in corner radius, 40 on Android and 20 elsewhere.
            if (Device.RuntimePlatform == "Android") {
                options = new SnackBarOptions {
                    MessageOptions = messageOptions,
                    CornerRadius = new Thickness(40),
                    BackgroundColor = new Color(0, 0, 0, 0.5),
                    Duration = TimeSpan.FromSeconds(1)
                };
            }
            else {
                options = new SnackBarOptions {
                    MessageOptions = messageOptions,
                    CornerRadius = new Thickness(20),
                    BackgroundColor = new Color(0, 0, 0, 0.5),
                    Duration = TimeSpan.FromSeconds(1)
                };
            }
            this.DisplaySnackBarAsync(options);
        }

        private async void btnVoltarInicio_Clicked(object sender, EventArgs e) {
            _saiuTela = true;
            App.Current.MainPage.Navigation.PopAsync();

            Global.NavigationService.NavigateToTabMainPage(false);
        }
        protected override bool OnBackButtonPressed() {
            // Returning true consumes the back press, so this page is left through the home button
            // or after payment.
            return true;
        }
    }
}
