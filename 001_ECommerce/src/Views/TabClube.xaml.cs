using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace eCommerce.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TabClube : ContentView
    {
        public TabClube()
        {
            InitializeComponent();
           
        }
    }
}
