/*
 * Parameterless constructor for the Agendamento page, which loads its XAML layout.
 */
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace eCommerce.Views
{
    public partial class Agendamento : ContentPage
    {
        public Agendamento()
        {
            // Builds the page's controls from XAML, so they exist before anything uses them.
            InitializeComponent();
        }
    }
}
