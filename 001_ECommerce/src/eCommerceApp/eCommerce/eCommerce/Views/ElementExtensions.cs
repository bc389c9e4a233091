using System.Collections.Generic;
using Xamarin.Forms;

namespace eCommerce.Views
{
    public static class ElementExtensions
    {
        // Os filhos do elemento na árvore da página
        public static IEnumerable<Element> GetChildren(this Element element) => element.LogicalChildren;
    }
}
