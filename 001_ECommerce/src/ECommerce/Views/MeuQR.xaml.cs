/*
 * Binds the page to its own view model and has it load the customer's CPF whenever the page
 * appears.
 */
namespace eCommerce.Views {
    
    
    [global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class MeuQR : global::Xamarin.Forms.ContentPage {
        
        private eCommerce.ViewModel.MeuQRViewModel meuQRViewModel;
        public MeuQR() {
            this.InitializeComponent();
            meuQRViewModel = new eCommerce.ViewModel.MeuQRViewModel();
            // Same instance as the field, so the load in OnAppearing reaches the bindings.
            this.BindingContext = meuQRViewModel;
        }
        protected async override void OnAppearing()
        {
            base.OnAppearing();
            base.OnAppearing();
            // Runs inside async void, so no caller awaits this load.
            await meuQRViewModel.RetornaCpfCliente();
        }
    }
}
