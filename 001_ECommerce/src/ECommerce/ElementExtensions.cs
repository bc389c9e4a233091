using System.Collections.Generic;
using Xamarin.Forms;

namespace eCommerce
{
    public static class ElementExtensions
    {
        // Os filhos de um elemento na árvore (os de um layout, o conteúdo de uma view...).
        public static IEnumerable<Element> GetChildren(this Element element)
        {
            return element.LogicalChildren;
        }
    }
}
