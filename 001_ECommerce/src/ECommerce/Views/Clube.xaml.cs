/*
 * Page that builds its own view model, binds to it, and runs that model's load command every time
 * the page appears.
 */
using eCommerce.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace eCommerce.Views
{
    public partial class Clube : ContentPage
    {
        private readonly ClubeViewModel clubeViewModel;

        public Clube()
        {
            InitializeComponent();
            clubeViewModel = new ClubeViewModel();
            BindingContext = clubeViewModel; 
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Runs on each appearance, not only the first, so returning to the page loads again.
            clubeViewModel.LoadCommand.Execute(null);
        }
    }
}
