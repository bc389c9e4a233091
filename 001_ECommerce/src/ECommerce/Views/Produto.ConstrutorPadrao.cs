/*
 * Builds the Produto content view from its XAML markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace eCommerce.Views;

public partial class Produto : ContentView
{
	public Produto()
	{
		// Named XAML elements stay null until this call runs.
		InitializeComponent();
	}
}
