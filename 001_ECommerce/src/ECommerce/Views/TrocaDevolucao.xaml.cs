/*
 * Code-behind for a page that loads its compiled XAML layout, then creates its own view model and
 * makes it the layout's binding source.
 */
using eCommerce.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace eCommerce.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TrocaDevolucao : ContentPage
    {
        private readonly TrocaDevolucaoViewModel trocaDevolucaoViewModel;
        public TrocaDevolucao()
        {
            InitializeComponent();
            // Each new page gets its own view model, so no state carries over between page
            // instances.
            trocaDevolucaoViewModel = new TrocaDevolucaoViewModel();
            BindingContext = trocaDevolucaoViewModel;
        }
    }
}
