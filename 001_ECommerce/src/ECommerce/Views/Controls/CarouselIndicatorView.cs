/*
 * Rebuilds a horizontal row of tappable titles whenever Items or CurrentItem changes. Montar keeps
 * only the CarouselViewItens entries and bolds the one that is the same object as CurrentItem. A
 * tap sets CurrentItem, which triggers the property-changed callback, so the row is rebuilt with
 * the new title in bold.
 */
using System.Collections;
using System.Linq;
using eCommerce.ViewModel;
using Xamarin.Forms;

namespace eCommerce.Views.Controls
{
    // Os títulos das abas (Items) lado a lado; tocar num deles o torna o CurrentItem.
    public class CarouselIndicatorView : ContentView
    {
        public static readonly BindableProperty ItemsProperty = BindableProperty.Create(
            nameof(Items), typeof(IEnumerable), typeof(CarouselIndicatorView), null,
            propertyChanged: (b, o, n) => ((CarouselIndicatorView)b).Montar());

        /// <summary>
        /// TwoWay, so a CurrentItem set by a tap flows back to the bound source as well.
        /// </summary>
        public static readonly BindableProperty CurrentItemProperty = BindableProperty.Create(
            nameof(CurrentItem), typeof(object), typeof(CarouselIndicatorView), null, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((CarouselIndicatorView)b).Montar());

        public IEnumerable Items
        {
            get => (IEnumerable)GetValue(ItemsProperty);
            set => SetValue(ItemsProperty, value);
        }

        public object CurrentItem
        {
            get => GetValue(CurrentItemProperty);
            set => SetValue(CurrentItemProperty, value);
        }

        void Montar()
        {
            var linha = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 20, Padding = new Thickness(10, 5) };

            // A null Items gives an empty row, and entries of any other type are skipped.
            foreach (var item in Items?.OfType<CarouselViewItens>() ?? Enumerable.Empty<CarouselViewItens>())
            {
                var titulo = new Label
                {
                    Text = item.Titulo,
                    FontSize = 16,
                    FontAttributes = item == CurrentItem ? FontAttributes.Bold : FontAttributes.None
                };
                titulo.SetDynamicResource(Label.TextColorProperty, "CorLetra");

                var toque = new TapGestureRecognizer();
                // Each handler captures its own iteration's item, so every title selects itself.
                toque.Tapped += (s, e) => CurrentItem = item;
                titulo.GestureRecognizers.Add(toque);
                linha.Children.Add(titulo);
            }

            Content = linha;
        }
    }
}
