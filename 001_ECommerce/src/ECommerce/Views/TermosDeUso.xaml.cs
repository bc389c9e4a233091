/*
 * Shows a Xamarin.Forms page whose XAML bindings read from a view model the page creates for
 * itself.
 */
using eCommerce.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace eCommerce.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TermosDeUso : ContentPage
    {
        private readonly TermosDeUsoViewModel termosDeUsoViewModel;
        public TermosDeUso()
        {
            InitializeComponent();

            termosDeUsoViewModel = new TermosDeUsoViewModel();

            // Elements built by InitializeComponent inherit this context, so their XAML bindings
            // resolve against this view model.
            BindingContext = termosDeUsoViewModel;
        }

    }
}
