/*
 * Supplies the cart list's item view. On first use the loader reads Carrinho's XAML into a
 * separate page and keeps that page's ListView ItemTemplate. Every later call creates fresh
 * content from the cached template.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace eCommerce.Views
{
    public partial class Carrinho
    {
        private Carrinho pageCarrinho;
        private ProgressBar progressFrete;
        private ProgressBar progressPontos;
        private StackLayout layoutFrete;
        private StackLayout layoutPontos;

        // O item do carrinho: o modelo da lista de Carrinho.xaml
        private sealed class ItemTemplateLoader
        {
            internal Carrinho root;
            private DataTemplate itemTemplate;

            internal object LoadDataTemplate()
            {
                if (itemTemplate == null)
                {
                    var pagina = new ContentPage().LoadFromXaml(typeof(Carrinho));
                    // A binding, not a copy, so the separate page's BindingContext follows the
                    // real page's if it changes later.
                    pagina.SetBinding(BindingContextProperty, new Binding("BindingContext", source: root));
                    itemTemplate = ((ListView)pagina.Content).ItemTemplate;
                }
                return itemTemplate.CreateContent();
            }
        }
    }
}
