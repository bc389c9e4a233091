/*
 * Opens the tutorial page on the app's main navigation stack, overriding the inherited navigation
 * service.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ValvaLia.Views.Implementacao
{
    public class NavigationService : eCommerce.Views.Implementacao.NavigationService
    {
        public override async Task NavigateToTutorial(bool primeiraVez)
        {
            INavigation nav = Application.Current.MainPage.Navigation;

            Page atual = nav.NavigationStack[nav.NavigationStack.Count - 1];

            // Returning when the top page is already a tutorial avoids stacking a second copy.
            if (atual == null || atual is Tutorial)
                return;

            await nav.PushAsync(new Tutorial(primeiraVez));
        }
    }
}
