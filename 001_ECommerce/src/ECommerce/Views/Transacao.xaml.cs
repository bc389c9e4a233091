/*
 * Page that binds to its own view model, reloads transactions each time it appears, and shows a
 * text placeholder when none are returned.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using eCommerce.ViewModel;

namespace eCommerce.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Transacao : ContentPage
    {
        TransacaoViewModel transacaoViewModel;
        public Transacao()
        {
            InitializeComponent();

            transacaoViewModel = new TransacaoViewModel();
            BindingContext = transacaoViewModel;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // Awaited so that the count check below reads the list after loading has finished.
            await transacaoViewModel.BuscaTransacao();

            if (transacaoViewModel.Lista.Count == 0)
            {
                collectionView.EmptyView = "Nenhuma transação!";
            }
        }
    }
}
