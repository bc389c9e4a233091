/*
 * Xamarin.Forms page that keeps the user passed to its constructor and, when the delete button is
 * clicked, hands that user to its view model's account deletion.
 */
using eCommerce.ViewModel;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace eCommerce.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ExcluirConta : ContentPage
    {
        private readonly ExcluirContaViewModel excluirContaViewModel;
        private Model.Usuario Usuario;

        public ExcluirConta(Model.Usuario usuario)
        {
            InitializeComponent();
            excluirContaViewModel = new ExcluirContaViewModel();
            // XAML bindings on this page resolve against the view model.
            BindingContext = excluirContaViewModel;
            Usuario = usuario;
        }

        private async void btnExcluir_Clicked(object sender, System.EventArgs e)
        {
            // The handler is async void, so exceptions from the deletion are not returned to the
            // caller.
            await excluirContaViewModel.ExcluirConta(Usuario);
        }
    }
}
