/*
 * Notifications page whose view model reloads its list every time the page appears, not only when
 * it is first created.
 */
using eCommerce.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace eCommerce.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Notificacoes : ContentPage
    {
        private readonly NotificacoesViewModel notificacoesViewModel;

        public Notificacoes()
        {
            InitializeComponent();
            notificacoesViewModel = new NotificacoesViewModel();
            BindingContext = notificacoesViewModel;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // ICommand.Execute does not check CanExecute, so the command must cope with a null
            // parameter.
            notificacoesViewModel.LoadNotificacaoCommand.Execute(null);
        }
    }
}
