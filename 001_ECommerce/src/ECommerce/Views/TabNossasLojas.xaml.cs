using System;
using Xamarin.Forms;

using eCommerce.ViewModel;

namespace eCommerce.Views
{
    public partial class TabNossasLojas : ContentView
    {
        readonly NossasLojasViewModel nossasLojasViewModel;
        public TabNossasLojas()
        {
            InitializeComponent();

            nossasLojasViewModel = new NossasLojasViewModel();
            BindingContext = nossasLojasViewModel;
            // Started without being awaited, so the constructor returns before the store list has
            // finished loading.
            ExecutaLoad();
        }

        public async void ExecutaLoad()
        {
            await nossasLojasViewModel.BuscaListaFiliais();

            // Runs only after the fetch completes; the empty-view message is set just when no
            // stores were returned.
            if(nossasLojasViewModel.ListaFiliais.Count == 0)
            {
                collectionView.EmptyView = "Nenhuma loja encontrada!";
            }
        }

    }
}
