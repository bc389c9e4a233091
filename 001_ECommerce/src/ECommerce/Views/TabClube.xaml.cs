/*
 * Code-behind for the club tab. It creates a TabClubeViewModel as its binding context and handles
 * taps on the club, discounts, cashback and transaction entries and on the coupons expander. A
 * view built for a guest calls VerificarAcessoUsuarioConvidado in every handler and stops there.
 * Otherwise the handler navigates through Global.NavigationService, or for the expander runs
 * ClicouCuponsCommand.
 */
using System;
using eCommerce.ViewModel;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;

namespace eCommerce.Views
{
    public partial class TabClube : ContentView
    {
        readonly TabClubeViewModel tabClubeViewModel;
        /// <summary>
        /// This is set once in the constructor, and every tap handler checks it before doing its
        /// normal action.
        /// </summary>
        private readonly bool _IsConvidado;


        public TabClube(bool isConvidado)
        {
            InitializeComponent();
            _IsConvidado = isConvidado;

            tabClubeViewModel = new TabClubeViewModel();
            BindingContext = tabClubeViewModel;
        }


        async void Clube_Tapped(object sender, EventArgs e)
        {
            if (_IsConvidado)
            {
                tabClubeViewModel.VerificarAcessoUsuarioConvidado();
                return;
            }

            await Global.NavigationService.NavigateToClube();
        }

        async void Descontos_Tapped(object sender, EventArgs e)
        {
            if (_IsConvidado)
            {
                tabClubeViewModel.VerificarAcessoUsuarioConvidado();
                return;
            }

            await Global.NavigationService.NavigateToDescontos();
        }

        async void Cashback_Tapped(object sender, EventArgs e)
        {
            if (_IsConvidado)
            {
                tabClubeViewModel.VerificarAcessoUsuarioConvidado();
                return;
            }

            await Global.NavigationService.NavigateToCashback();
        }

        void Expander_Tapped(object sender, EventArgs e)
        {
            Expander expander = sender as Expander;
            if (expander != null)
            {
                if (_IsConvidado)
                {
                    // The expander is collapsed again so that a guest's tap does not leave the
                    // coupon section open.
                    expander.IsExpanded = false;

                    tabClubeViewModel.VerificarAcessoUsuarioConvidado();
                    return;
                }

                // The coupons command runs only when the expander reports IsExpanded as true at
                // tap time, so collapsing it does nothing.
                if (expander.IsExpanded)
                {
                    tabClubeViewModel.ClicouCuponsCommand.Execute(null);
                }
            }
        }

        async void Transacao_Tapped(object sender, EventArgs e)
        {
            if (_IsConvidado)
            {
                tabClubeViewModel.VerificarAcessoUsuarioConvidado();
                return;
            }

            await Global.NavigationService.NavigateToTransacao();
        }
    }
}
