/*
 * Binds the page to its own view model, and each time the page appears it awaits the store-list
 * load, then sets an empty-list message if no stores came back.
 */
using eCommerce.ViewModel;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace eCommerce.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class NossasLojas : ContentPage
	{
		private readonly NossasLojasViewModel nossasLojasViewModel;
		
		public NossasLojas ()
		{
			InitializeComponent ();

			nossasLojasViewModel = new NossasLojasViewModel();
			BindingContext = nossasLojasViewModel;
		}

		protected override async void OnAppearing()
		{
			base.OnAppearing();

			await nossasLojasViewModel.BuscaListaFiliais();

			// The count is read only after the await, so it reflects the finished load.
			if (nossasLojasViewModel.ListaFiliais.Count == 0)
			{
				collectionView.EmptyView = "Nenhuma loja encontrada!";
			}
		}
	}
}
