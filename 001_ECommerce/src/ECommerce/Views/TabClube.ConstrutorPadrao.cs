/*
 * Builds the TabClube view by loading its layout from XAML.
 */
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace eCommerce.Views
{
    public partial class TabClube : ContentView
    {
        public TabClube()
        {
            // Named XAML elements stay null until this runs.
            InitializeComponent();
           
        }
    }
}
