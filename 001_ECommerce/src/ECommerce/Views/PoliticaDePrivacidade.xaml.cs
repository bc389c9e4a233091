/*
 * Builds a Xamarin.Forms page from its compiled XAML and binds it to a new privacy-policy view
 * model.
 */
using eCommerce.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace eCommerce.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PoliticaDePrivacidade : ContentPage
    {
        private readonly PoliticaDePrivacidadeViewModel politicaDePrivacidadeViewModel;
        public PoliticaDePrivacidade()
        {
            InitializeComponent();
            politicaDePrivacidadeViewModel = new PoliticaDePrivacidadeViewModel();
            // Bindings declared in the page's XAML resolve against this page's own view model
            // instance.
            BindingContext = politicaDePrivacidadeViewModel;
        }
    }
}
