/*
 * Builds an AvaliarPedidoViewModel from the given list, binds it as the page's context, and sends
 * hardware back presses to the view model's SairDoAppPergunta.
 */
using eCommerce.ViewModel;
using Model;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace eCommerce.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AvaliarPedido : ContentPage
    {
        private readonly AvaliarPedidoViewModel avaliarPedidoViewModel;
        public AvaliarPedido(List<EcomPedidoPesquisa> Lista)
        {
            InitializeComponent();
            avaliarPedidoViewModel = new AvaliarPedidoViewModel(Lista);
            BindingContext = avaliarPedidoViewModel;
        }

        #region Metodos
        protected override bool OnBackButtonPressed()
        {      
            avaliarPedidoViewModel.SairDoAppPergunta();
            // Returning true marks the back press as handled, so Xamarin.Forms does not pop the
            // page itself.
            return true;
        }
        #endregion
    }
}
