/*
 * Shows the user's address list. The constructor binds a MeusEnderecosViewModel, each appearance
 * reloads the addresses and sets an empty-list message, and a tap opens a swipe row's right-side
 * actions.
 */
using System;
using eCommerce.ViewModel;
using Xamarin.Forms;

namespace eCommerce.Views
{
    public partial class MeusEnderecos : ContentPage
    {
        MeusEnderecosViewModel meusEnderecosViewModel;

        public MeusEnderecos()
        {
            InitializeComponent();

            meusEnderecosViewModel = new MeusEnderecosViewModel();
            this.BindingContext = meusEnderecosViewModel;
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();
            await meusEnderecosViewModel.BuscaEnderecos();

            // This runs only after the awaited load finishes, so the count reflects the fresh
            // results.
            if (meusEnderecosViewModel.ListaEnderecos.Count == 0)
                collectionView.EmptyView = "Nenhum endereço encontrado!";
        }

        void TapGestureRecognizer_Tapped(System.Object sender, System.EventArgs e)
        {
            // If the sender is not a SwipeView, this is null and nothing opens.
            var swipeView = sender as SwipeView;

            swipeView?.Open(OpenSwipeItem.RightItems);
        }
    }
}
