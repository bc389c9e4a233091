/*
 * Builds the club tab's whole layout in code: a coloured title header above a scrolling column of
 * bordered cards for points, discounts, cashback, coupons and transactions, followed by a banner
 * carousel with a page indicator. Colours, text and images come from the application resource
 * dictionary. The coupon list, carousel and indicator bind through this view's BindingContext.
 */
using System;
using Xamarin.Forms;
using Expander = Xamarin.CommunityToolkit.UI.Views.Expander;

namespace eCommerce.Views {

    public partial class TabClube : ContentView {

        /// <summary>
        /// pageTabClub is set first because the coupon, carousel and indicator bindings below use
        /// it as their source.
        /// </summary>
        private void InitializeComponent() {
            pageTabClub = this;
            Visual = VisualMarker.Material;

            var title = new Label {
                Text = Resource<string>("TxtTituloClube"),
                TextColor = Resource<Color>("CorLetra"),
                FontSize = 25,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(-40, 0, -40, 0)
            };
            AbsoluteLayout.SetLayoutBounds(title, new Rectangle(0.5, 0.5, 200, 30));
            AbsoluteLayout.SetLayoutFlags(title, AbsoluteLayoutFlags.PositionProportional);

            var header = new AbsoluteLayout {
                Padding = new Thickness(0, 20, 0, 20),
                BackgroundColor = Resource<Color>("CorFundo")
            };
            header.Children.Add(title);

            var cards = new StackLayout {
                Padding = new Thickness(15),
                Spacing = 15
            };

            var pontosImage = new Image { Source = Resource<string>("ImagePontos") };
            Grid.SetColumn(pontosImage, 0);
            var pontosArrow = CreateIconImage("\uE91E", 2);
            pontosArrow.HorizontalOptions = LayoutOptions.Center;
            var clubeCard = CreateCard(CreateCardGrid(
                pontosImage,
                CreateCardLabel(Resource<string>("TxtPontos")),
                pontosArrow));
            AddTap(clubeCard, Clube_Tapped);
            cards.Children.Add(clubeCard);

            var descontosCard = CreateCard(CreateCardGrid(
                CreateIconImage("\uE900", 0),
                CreateCardLabel("Descontos"),
                CreateIconImage("\uE91E", 2)));
            AddTap(descontosCard, Descontos_Tapped);
            cards.Children.Add(descontosCard);

            var cashbackCard = CreateCard(CreateCardGrid(
                CreateIconImage("\uE927", 0),
                CreateCardLabel("Cashback"),
                CreateIconImage("\uE91E", 2)));
            AddTap(cashbackCard, Cashback_Tapped);
            cards.Children.Add(cashbackCard);

            var cupomArrow = CreateIconImage("\uE91E", 2);
            cupomArrow.HorizontalOptions = LayoutOptions.Center;
            var expandedTrigger = new DataTrigger(typeof(Image)) {
                Binding = new Binding("IsExpanded", source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(Expander))),
                Value = "True"
            };
            expandedTrigger.Setters.Add(new Setter {
                Property = Image.SourceProperty,
                Value = CreateIcon("\uE91A")
            });
            cupomArrow.Triggers.Add(expandedTrigger);

            var cupons = new StackLayout {
                Padding = new Thickness(0, 20, 0, 10),
                Spacing = 10,
                Orientation = StackOrientation.Horizontal
            };
            cupons.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("BindingContext.CuponsParaLoja", BindingMode.TwoWay, source: pageTabClub));
            BindableLayout.SetItemTemplate(cupons, new DataTemplate(new CuponsTemplateLoader { Root = this }.LoadDataTemplate));

            var expander = new Expander {
                Header = CreateCardGrid(
                    CreateIconImage("\uE93D", 0),
                    CreateCardLabel("Cupom"),
                    cupomArrow),
                Content = new ScrollView {
                    Orientation = ScrollOrientation.Horizontal,
                    HorizontalScrollBarVisibility = ScrollBarVisibility.Never,
                    Content = cupons
                }
            };
            expander.Tapped += Expander_Tapped;
            cards.Children.Add(CreateCard(expander));

            var transacaoCard = CreateCard(CreateCardGrid(
                CreateIconImage("\uE949", 0),
                CreateCardLabel("Transações"),
                CreateIconImage("\uE91E", 2)));
            AddTap(transacaoCard, Transacao_Tapped);
            cards.Children.Add(transacaoCard);

            var banners = new StackLayout { HeightRequest = 200 };
            banners.SetBinding(IsVisibleProperty, new Binding("BannersIsVisible"));

            indicatorView = new IndicatorView();

            var carousel = new CarouselView {
                IsScrollAnimated = true,
                Loop = false
            };
            carousel.SetBinding(ItemsView.ItemsSourceProperty, new Binding("BindingContext.Banners", BindingMode.TwoWay, source: pageTabClub));
            carousel.IndicatorView = indicatorView;
            carousel.SetBinding(CarouselView.PositionProperty, new Binding("PosicaoBanner"));
            carousel.ItemTemplate = new DataTemplate(new BannersTemplateLoader { Root = this }.LoadDataTemplate);
            banners.Children.Add(carousel);

            indicatorView.SetBinding(IndicatorView.ItemsSourceProperty, new Binding("BindingContext.Banners", BindingMode.TwoWay, source: pageTabClub));
            indicatorView.IndicatorColor = Color.LightGray;
            indicatorView.SelectedIndicatorColor = Color.DarkGray;
            indicatorView.HorizontalOptions = LayoutOptions.Center;
            indicatorView.SetBinding(IndicatorView.PositionProperty, new Binding("PosicaoBanner"));
            banners.Children.Add(indicatorView);
            cards.Children.Add(banners);

            var root = new StackLayout { BackgroundColor = Color.White };
            root.Children.Add(header);
            root.Children.Add(new ScrollView { Content = cards });
            Content = root;
        }

        private static T Resource<T>(string key) {
            // A missing key leaves value null, so the cast returns null for string but throws for
            // Color.
            Application.Current.Resources.TryGetValue(key, out var value);
            return (T)value;
        }

        private static FontImageSource CreateIcon(string glyph) {
            return new FontImageSource {
                FontFamily = "Solidcon",
                Glyph = glyph,
                Color = Resource<Color>("CorFundo")
            };
        }

        private static Image CreateIconImage(string glyph, int column) {
            var image = new Image { Source = CreateIcon(glyph) };
            Grid.SetColumn(image, column);
            return image;
        }

        private static Label CreateCardLabel(string text) {
            var label = new Label {
                Text = text,
                Padding = new Thickness(10, 0, 10, 0),
                TextColor = Color.Black,
                FontSize = 14
            };
            Grid.SetColumn(label, 1);
            return label;
        }

        /// <summary>
        /// Children pick their columns beforehand: icons 0, labels 1, arrows 2.
        /// </summary>
        private static Grid CreateCardGrid(params View[] children) {
            var grid = new Grid {
                ColumnDefinitions = {
                    new ColumnDefinition { Width = 20 },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = 15 }
                }
            };
            foreach (var child in children) {
                grid.Children.Add(child);
            }
            return grid;
        }

        private static Frame CreateCard(View content) {
            return new Frame {
                IsClippedToBounds = true,
                HasShadow = false,
                BorderColor = Color.LightGray,
                Padding = new Thickness(20),
                Content = content
            };
        }

        private static void AddTap(View view, EventHandler handler) {
            var tap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            tap.Tapped += handler;
            view.GestureRecognizers.Add(tap);
        }
    }
}
