/*
 * Loads the page's XAML and binds it to a new TrocarSenhaViewModel.
 */
using eCommerce.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace eCommerce.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TrocarSenha : ContentPage
    {
        public TrocarSenha()
        {
            InitializeComponent();
            BindingContext = new TrocarSenhaViewModel();
        }
    }
}
