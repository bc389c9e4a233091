/*
 * Builds the SobreNos page from its compiled XAML and binds it to a new SobreNosViewModel created
 * for each page instance.
 */
using eCommerce.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace eCommerce.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SobreNos : ContentPage
    {
        private readonly SobreNosViewModel sobreNosViewModel;

        public SobreNos()
        {
            InitializeComponent();
            sobreNosViewModel = new SobreNosViewModel();
            // Bindings declared in the XAML resolve against this view model once it is the binding
            // context.
            BindingContext = sobreNosViewModel;

        }

    }
}
