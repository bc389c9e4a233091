/*
 * Confirmation page shown after an order: the constructor fills in the order number and, when
 * payment is pending, a waiting message; its button returns to the main tab page.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace eCommerce.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PedidoFinalizado : ContentPage
    {
        public PedidoFinalizado(long cdPedido, bool aguardandoPagamento)
        {
            InitializeComponent();
            // For example, cdPedido 1234 displays "N° 1234".
            numeroPedido.Text = string.Format("N° {0}", cdPedido);

            if (aguardandoPagamento)
            {
                pagamento.Text = "Estamos aguardando a confirmação do pagamento.";
            }
        }

        private async void VoltarParaInicio_Clicked(object sender, EventArgs e)
        {
            await Global.NavigationService.NavigateToTabMainPage(false);
        }

        /// <summary>
        /// Returning true consumes the hardware back press, so the button is the only way off this
        /// page.
        /// </summary>
        protected override bool OnBackButtonPressed() => true;
    }
}
