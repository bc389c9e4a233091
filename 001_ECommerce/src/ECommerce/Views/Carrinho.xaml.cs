/*
 * Cart page code-behind: the constructor binds a new view model and sets which layouts show, then
 * each appearance runs its load command.
 */
using eCommerce.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace eCommerce.Views
{
    public partial class Carrinho : ContentPage
    {
        private readonly CarrinhoViewModel carrinhoViewModel;

        public Carrinho()
        {
            InitializeComponent();
            BindingContext = carrinhoViewModel = new CarrinhoViewModel();
            layoutFrete.IsVisible = true;
            // With no global user, the points layout stays hidden.
            layoutPontos.IsVisible = Global.UsuarioGlobal?.UsaCRM ?? false;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Runs on every appearance, so the cart reloads after returning from other pages.
            carrinhoViewModel.LoadCommand.Execute(null);
        }
    }
}
