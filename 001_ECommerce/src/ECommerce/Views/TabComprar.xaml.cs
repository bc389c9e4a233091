/*
 * Hosts the purchase tabs, bound to a view model created with the guest flag passed to the
 * constructor. It offers a command that scrolls the tab strip toward the current tab. When the
 * carousel moves to a new item, it tells the page inside that item to load.
 */
using eCommerce.ViewModel;
using eCommerce.Views.Controls;
using System;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace eCommerce.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TabComprar : ContentView
    {
        readonly TabComprarViewModel tabComprarViewModel;
        readonly bool _IsConvidado;

        public TabComprar(bool isConvidado)
        {
            InitializeComponent();
            _IsConvidado = isConvidado;
            tabComprarViewModel = new TabComprarViewModel(_IsConvidado);
            BindingContext = tabComprarViewModel;

            // The scroll runs on the main thread because it changes the UI.
            ScrollListCommand = new Command((object param) =>
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    var vm = this.BindingContext as TabComprarViewModel;
                    int currentIndex = vm.TabItems.IndexOf(vm.CurrentTab);
                    // The offset is the tab index times this spacing: index 2 gives x = 120, or x
                    // = 2 on iOS.
                    int space = 60;

                    if (Device.RuntimePlatform == Device.iOS)
                        space = 1;

                    await scrollView.ScrollToAsync(space * currentIndex, scrollView.ContentSize.Width - scrollView.Width, true);
                });
            });
        }

        public ICommand ScrollListCommand { get; set; }

        private void CarouselView_CurrentItemChanged(object sender, CurrentItemChangedEventArgs e)
        {
            var carousel = sender as CarouselView;

            if (carousel != null)
            {
                // Only CarouselViewItens items are handled; their content is loaded only if it is
                // one of the four page types below.
                if (carousel.CurrentItem is CarouselViewItens itens)
                {
                    if (itens.Content is Produto produto)
                        produto.ExecutaLoad();

                    if (itens.Content is Ofertas ofertas)
                        ofertas.ExecutaLoad();

                    if (itens.Content is JaComprei JaComprei)
                        JaComprei.ExecutaLoad();

                    if (itens.Content is Favoritos favoritos)
                        favoritos.ExecutaLoad();
                }
            }
        }
    }
}
