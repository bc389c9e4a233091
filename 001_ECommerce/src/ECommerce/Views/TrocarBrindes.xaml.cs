/*
 * Page that creates a view model for the given group code, binds to it, and runs its load command
 * on every appearance.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using eCommerce.ViewModel;

namespace eCommerce.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TrocarBrindes : ContentPage
    {
        TrocarBrindesViewModel trocarBrindesViewModel;
        public TrocarBrindes(int cdGrupo)
        {
            InitializeComponent();
            trocarBrindesViewModel = new TrocarBrindesViewModel(cdGrupo);
            this.BindingContext = trocarBrindesViewModel;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Loading here rather than in the constructor repeats the load each time the page
            // reappears, so returning to it reloads the data.
            trocarBrindesViewModel.LoadCommand.Execute(null);
        }
    }
}
