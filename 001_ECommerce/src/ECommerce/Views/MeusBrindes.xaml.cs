/*
 * Page code that builds its own view model, binds the page to it, and runs the view model's load
 * command whenever the page appears.
 */
using eCommerce.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace eCommerce.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MeusBrindes : ContentPage
    {
        private readonly MeusBrindesViewModel meusBrindesViewModel;

        public MeusBrindes()
        {
            InitializeComponent();
            meusBrindesViewModel = new MeusBrindesViewModel();
            BindingContext = meusBrindesViewModel;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // This runs on every appearance, not only the first, so the load runs again each time
            // the user returns to the page.
            meusBrindesViewModel.LoadCommand.Execute(null);
        }
    }
}
