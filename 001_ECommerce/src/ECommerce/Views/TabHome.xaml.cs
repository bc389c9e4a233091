/*
 * Home tab view whose controls depend on whether the user is a guest. Turning on a product's
 * promotion switch sends a guest to an access check; for anyone else it asks the view model to
 * activate that product's offer, then marks the switch by the outcome.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using eCommerce.ViewModel;
using Model;

namespace eCommerce.Views
{
	public partial class TabHome : ContentView
	{
		private readonly TabHomePageViewModel homePageViewModel;
		private readonly bool _IsConvidado;

		public TabHome (bool isConvidado)
		{
			InitializeComponent ();
            _IsConvidado = isConvidado;
            if (!_IsConvidado)
            {
                imgNotificacao.IsVisible = true;
                // The cart stays hidden when no global user is set, because the null falls back to
                // false.
                carrinho.IsVisible = Global.UsuarioGlobal?.UsaECOM ?? false;
            }
            homePageViewModel = new TabHomePageViewModel(_IsConvidado);
			BindingContext = homePageViewModel;
		}

        private void Switch_Toggled(object sender, ToggledEventArgs e)
        {
            // Only switching on is handled, so setting IsToggled back to false below raises this
            // event again without effect.
            if (e.Value)
            {
                var _switch = sender as Switch;
                if (_IsConvidado)
                {
                    _switch.IsToggled = false;
                    _ = homePageViewModel.VerificarAcessoUsuarioConvidado();
                }
                else
                {
                    _ = AtivarPromocao(_switch);
                }
            }
        }

        private async Task AtivarPromocao(Switch _switch)
        {
            try
            {
                // The cast throws if the switch is bound to anything other than a product, and the
                // catch then resets the switch.
                var produto = (EcomProduto)_switch.BindingContext;
                _ = produto.OfertaAtivada;
                await homePageViewModel.AtivarPromocao(produto);
                _switch.OnColor = Color.FromHex("#53B175");
                _switch.ThumbColor = Color.Green;
                // Disabling the switch keeps an activated offer from being switched off again.
                _switch.IsEnabled = false;
            }
            catch (Exception ex)
            {
                _switch.IsToggled = false;
                await Global.MessageService.ShowMessageAsync(ex.Message, "Erro");
            }
        }

        private async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            await Global.NavigationService.NavigateToNotificacoes();
        }
    }
}
