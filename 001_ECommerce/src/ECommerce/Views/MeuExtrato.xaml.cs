/*
 * Xamarin.Forms page that binds to its own MeuExtratoViewModel and runs that view model's
 * LoadCommand whenever the page appears.
 */
using eCommerce.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace eCommerce.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MeuExtrato : ContentPage
    {
        private readonly MeuExtratoViewModel meuExtratoViewModel;
        public MeuExtrato()
        {
            InitializeComponent();
            meuExtratoViewModel = new MeuExtratoViewModel();
            BindingContext = meuExtratoViewModel;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // This runs on every appearance, not just the first, so navigating back to the page
            // reloads the data.
            meuExtratoViewModel.LoadCommand.Execute(null);
        }
    }
}
