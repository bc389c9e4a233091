/*
 * A Xamarin.Forms page whose view model is built from a guest flag and banner code; each time the
 * page appears it reloads the data or, on later visits without Global.EcomEndereco, closes itself.
 */
using eCommerce.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace eCommerce.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BannerProdutos : ContentPage
    {
        private readonly bool _IsConvidado;
        private readonly BannerProdutosViewModel bannerProdutosViewModel;
        /// <summary>
        /// True until the first OnAppearing finishes, so the first display always loads.
        /// </summary>
        private bool primeiraVez;

        public BannerProdutos(bool isConvidado, int cdBanner)
        {
            _IsConvidado = isConvidado;
            InitializeComponent();
            bannerProdutosViewModel = new BannerProdutosViewModel(_IsConvidado, cdBanner);
            BindingContext = bannerProdutosViewModel;
            primeiraVez = true;
        }

        protected override void OnAppearing()
        {
            if (primeiraVez || Global.EcomEndereco != null)
                bannerProdutosViewModel.LoadCommand.Execute(null);

            // On a return visit with no EcomEndereco, the last page is closed instead.
            if (!primeiraVez && Global.EcomEndereco == null)
            {
                Global.NavigationService.NavigateToFecharUltimaPage();
            }

            // Cleared only after both checks, so they still see the first-visit state.
            primeiraVez = false;
        }
    }
}
