/*
 * Login page bound to a LoginViewModel for Global.CdEmpresa, with the back button routed to it.
 */
using eCommerce.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace eCommerce.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Login : ContentPage
    {
        public Login()
        {
            InitializeComponent();
            BindingContext = new LoginViewModel(Global.CdEmpresa);
        }

        protected override bool OnBackButtonPressed()
        {
            ((LoginViewModel)BindingContext).SairDoAppPergunta();
            // Returning true marks back as handled, so Forms neither pops nor closes the page
            // itself.
            return true;
        }
    }
}
