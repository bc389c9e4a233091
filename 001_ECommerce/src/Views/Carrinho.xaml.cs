using eCommerce.Controller;
using eCommerce.Convert;
using eCommerce.Objetos;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace eCommerce.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Carrinho : ContentPage
    {
        public Carrinho()
        {
            InitializeComponent();
        }
    }
}
