/*
 * Shows an informational page ahead of account deletion: it binds a new view model and keeps the
 * user it was given.
 */
using eCommerce;
using eCommerce.ViewModel;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace eCommerce.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ExcluirContaInformativo : ContentPage
    {
        private readonly ExcluirContaInformativoViewModel excluirContaInformativoViewModel;
        Model.Usuario Usuario;
        public ExcluirContaInformativo(Model.Usuario usuario)
        {
            InitializeComponent();
            this.excluirContaInformativoViewModel = new ExcluirContaInformativoViewModel();
            this.BindingContext = excluirContaInformativoViewModel;
            Usuario = usuario;
        }
        private async void btnContinuar_Clicked(object sender, EventArgs e)
        {
            // The continue button passes that stored user, unchanged, to the global navigation
            // service to open the deletion page.
            await Global.NavigationService.NavigateToExcluirConta(Usuario);
        }
    }
}
