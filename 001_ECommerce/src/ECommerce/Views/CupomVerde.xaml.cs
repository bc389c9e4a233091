/*
 * Page code that only loads its XAML; no BindingContext is set here.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace eCommerce.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CupomVerde : ContentPage
    {
        public CupomVerde()
        {
            InitializeComponent();
        }
    }
}
