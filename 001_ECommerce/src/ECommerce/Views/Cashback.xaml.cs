/*
 * Page code-behind that binds a new cashback view model and runs its load command every time the
 * page appears.
 */
namespace eCommerce.Views
{
	using eCommerce.ViewModel;
	using Xamarin.Forms;
	using Xamarin.Forms.Xaml;

	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Cashback : ContentPage
	{
		/// <summary>
		/// Kept in a field so OnAppearing can reach the command without casting BindingContext.
		/// </summary>
		readonly CashbackViewModel cashbackViewModel;

		public Cashback()
		{
			InitializeComponent();
			cashbackViewModel = new CashbackViewModel();
			BindingContext = cashbackViewModel;
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();	

			cashbackViewModel.LoadCommand.Execute(null);
		}
	}
}
