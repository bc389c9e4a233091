/*
 * Builds the home tab's layout in code: a header with logo, notification badge and cart total,
 * then a scrolling body of two banner carousels and two horizontal lists, with a busy spinner
 * overlaid in a root grid.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace eCommerce.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TabHome : ContentView
    {
        #region "LAYOUT"

        /// <summary>
        /// Set to this so that bindings with paths like "BindingContext.QtdNotificacoes" follow the
        /// view's current binding context.
        /// </summary>
        private TabHome pageInicio;
        private Image imgNotificacao;
        /// <summary>
        /// Created hidden, so it stays invisible until other code sets IsVisible.
        /// </summary>
        private StackLayout carrinho;
        private IndicatorView indicatorViewBanner1;
        private IndicatorView indicatorViewBanner2;

        private void InitializeComponent()
        {
            pageInicio = this;
            INameScope nameScope = NameScope.GetNameScope(this) ?? new NameScope();
            NameScope.SetNameScope(this, nameScope);
            nameScope.RegisterName("pageInicio", this);
            Visual = VisualMarker.Material;

            Frame CriarCirculo(Label texto) => new Frame
            {
                Padding = 3,
                CornerRadius = 10,
                Margin = new Thickness(0, -5, -10, 0),
                IsClippedToBounds = true,
                HasShadow = false,
                BackgroundColor = (Color)Application.Current.Resources["CorCirculoNotificacaoCarrinho"],
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.End,
                WidthRequest = 15,
                HeightRequest = 15,
                Content = texto
            };

            Label CriarQuantidade(string caminho)
            {
                var label = new Label
                {
                    Padding = new Thickness(1, 0, 0, 0),
                    FontSize = 10,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.Center
                };
                label.SetBinding(Label.TextProperty, new Binding(caminho, BindingMode.TwoWay, source: pageInicio));
                label.SetDynamicResource(Label.TextColorProperty, "CorQtdNotificacaoCarrinho");
                return label;
            }

            // Header
            var cabecalho = new Grid
            {
                Padding = new Thickness(10),
                BackgroundColor = (Color)Application.Current.Resources["CorFundo"],
                ColumnSpacing = 0
            };
            cabecalho.RowDefinitions.Add(new RowDefinition { Height = 40 });
            cabecalho.ColumnDefinitions.Add(new ColumnDefinition { Width = 150 });
            cabecalho.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            cabecalho.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            var logo = new Image
            {
                Source = (string)Application.Current.Resources["LogoComNome"],
                HorizontalOptions = LayoutOptions.Start
            };
            Grid.SetColumn(logo, 0);
            cabecalho.Children.Add(logo);

            // Notifications
            var notificacao = new Grid { Padding = new Thickness(0, 0, 10, 0) };
            Grid.SetColumn(notificacao, 1);
            var tapNotificacao = new TapGestureRecognizer();
            tapNotificacao.Tapped += TapGestureRecognizer_Tapped;
            notificacao.GestureRecognizers.Add(tapNotificacao);

            imgNotificacao = new Image
            {
                HorizontalOptions = LayoutOptions.End,
                HeightRequest = 25,
                IsVisible = false,
                Source = new FontImageSource
                {
                    FontFamily = "Solidcon",
                    Glyph = "\uE916",
                    Color = (Color)Application.Current.Resources["CorLetra"]
                }
            };
            notificacao.Children.Add(imgNotificacao);

            var circuloNotificacao = CriarCirculo(CriarQuantidade("BindingContext.QtdNotificacoes"));
            var semNotificacao = new DataTrigger(typeof(Frame))
            {
                Binding = new Binding("BindingContext.QtdNotificacoes", BindingMode.TwoWay, source: pageInicio),
                Value = "0"
            };
            semNotificacao.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = false });
            circuloNotificacao.Triggers.Add(semNotificacao);
            notificacao.Children.Add(circuloNotificacao);
            cabecalho.Children.Add(notificacao);

            // Cart
            carrinho = new StackLayout
            {
                IsVisible = false,
                Orientation = StackOrientation.Horizontal,
                Spacing = 10,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.End
            };
            Grid.SetColumn(carrinho, 2);
            var tapCarrinho = new TapGestureRecognizer();
            tapCarrinho.SetBinding(TapGestureRecognizer.CommandProperty, "AbrirCarrinhoCommand");
            carrinho.GestureRecognizers.Add(tapCarrinho);

            var iconeCarrinho = new Grid();
            var fonteCarrinho = new FontImageSource { FontFamily = "Solidcon", Glyph = "\uE91F" };
            fonteCarrinho.SetDynamicResource(FontImageSource.ColorProperty, "CorLetra");
            iconeCarrinho.Children.Add(new Image
            {
                Aspect = Aspect.AspectFit,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                HeightRequest = 24,
                WidthRequest = 24,
                Source = fonteCarrinho
            });
            iconeCarrinho.Children.Add(CriarCirculo(CriarQuantidade("BindingContext.QtdItensNoCarrinho")));
            carrinho.Children.Add(iconeCarrinho);

            var valorCarrinho = new Label
            {
                FontSize = 14,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.End
            };
            valorCarrinho.SetBinding(Label.TextProperty, new Binding("BindingContext.ValorCarrinho", BindingMode.TwoWay, stringFormat: "{0:C2}", source: pageInicio));
            valorCarrinho.SetDynamicResource(Label.TextColorProperty, "CorLetra");
            carrinho.Children.Add(valorCarrinho);
            cabecalho.Children.Add(carrinho);

            // Content
            var conteudo = new StackLayout { Spacing = 0, Padding = new Thickness(0, 0, 0, 20) };

            // Banners 1
            var banners1 = new StackLayout { Spacing = 10 };
            banners1.SetBinding(IsVisibleProperty, "Banners1IsVisible");
            indicatorViewBanner1 = new IndicatorView
            {
                IndicatorColor = Color.LightGray,
                SelectedIndicatorColor = Color.DarkGray,
                HorizontalOptions = LayoutOptions.Center
            };
            var carrosselBanner1 = new CarouselView
            {
                IsScrollAnimated = true,
                IndicatorView = indicatorViewBanner1,
                HeightRequest = 200,
                ItemTemplate = new DataTemplate(CarregarTemplateBanner1)
            };
            carrosselBanner1.SetBinding(ItemsView.ItemsSourceProperty, new Binding("BindingContext.Banners1", BindingMode.TwoWay, source: pageInicio));
            carrosselBanner1.SetBinding(CarouselView.PositionProperty, "PosicaoBanner1");
            banners1.Children.Add(carrosselBanner1);
            indicatorViewBanner1.SetBinding(IsVisibleProperty, "Indicator1IsVisible");
            indicatorViewBanner1.SetBinding(IndicatorView.ItemsSourceProperty, new Binding("BindingContext.Banners1", BindingMode.TwoWay, source: pageInicio));
            indicatorViewBanner1.SetBinding(IndicatorView.PositionProperty, "PosicaoBanner1");
            banners1.Children.Add(indicatorViewBanner1);
            conteudo.Children.Add(banners1);

            // TV offers
            var ofertas = new StackLayout();
            ofertas.SetBinding(IsVisibleProperty, "OfertasDaTVIsVisible");
            var tituloOfertas = new Label
            {
                TextColor = Color.Black,
                FontSize = 20,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                Padding = new Thickness(20, 20, 0, 0)
            };
            tituloOfertas.SetBinding(Label.TextProperty, "TxtOfertasParaVc");
            ofertas.Children.Add(tituloOfertas);
            var listaOfertas = new StackLayout
            {
                Padding = new Thickness(20, 0, 20, 20),
                Spacing = 10,
                Orientation = StackOrientation.Horizontal
            };
            listaOfertas.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("BindingContext.OfertasDaTV", BindingMode.TwoWay, source: pageInicio));
            BindableLayout.SetItemTemplate(listaOfertas, new DataTemplate(CarregarTemplateOferta));
            ofertas.Children.Add(new ScrollView
            {
                Orientation = ScrollOrientation.Horizontal,
                HorizontalScrollBarVisibility = ScrollBarVisibility.Never,
                Content = listaOfertas
            });
            conteudo.Children.Add(ofertas);

            // Banners 2
            var banners2 = new StackLayout { Padding = new Thickness(0, 10, 0, 0) };
            banners2.SetBinding(IsVisibleProperty, "Banners2IsVisible");
            indicatorViewBanner2 = new IndicatorView
            {
                IndicatorColor = Color.LightGray,
                SelectedIndicatorColor = Color.DarkGray,
                HorizontalOptions = LayoutOptions.Center
            };
            var carrosselBanner2 = new CarouselView
            {
                IsScrollAnimated = true,
                IndicatorView = indicatorViewBanner2,
                HeightRequest = 200,
                ItemTemplate = new DataTemplate(CarregarTemplateBanner2)
            };
            carrosselBanner2.SetBinding(ItemsView.ItemsSourceProperty, new Binding("BindingContext.Banners2", BindingMode.TwoWay, source: pageInicio));
            carrosselBanner2.SetBinding(CarouselView.PositionProperty, "PosicaoBanner2");
            banners2.Children.Add(carrosselBanner2);
            indicatorViewBanner2.SetBinding(IsVisibleProperty, "Indicator2IsVisible");
            indicatorViewBanner2.SetBinding(IndicatorView.ItemsSourceProperty, new Binding("BindingContext.Banners2", BindingMode.TwoWay, source: pageInicio));
            indicatorViewBanner2.SetBinding(IndicatorView.PositionProperty, "PosicaoBanner2");
            banners2.Children.Add(indicatorViewBanner2);
            conteudo.Children.Add(banners2);

            // Store coupons
            var cupons = new StackLayout();
            cupons.SetBinding(IsVisibleProperty, "CuponsParaLojaIsVisible");
            var tituloCupons = new Label
            {
                LineBreakMode = LineBreakMode.WordWrap,
                TextColor = Color.Black,
                FontSize = 20,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                Padding = new Thickness(20, 20, 0, 0)
            };
            tituloCupons.SetBinding(Label.TextProperty, "TxtCuponsParaLoja");
            cupons.Children.Add(tituloCupons);
            var listaCupons = new StackLayout
            {
                Padding = new Thickness(20, 0, 20, 20),
                Spacing = 10,
                Orientation = StackOrientation.Horizontal
            };
            listaCupons.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("BindingContext.CuponsParaLoja", BindingMode.TwoWay, source: pageInicio));
            BindableLayout.SetItemTemplate(listaCupons, new DataTemplate(CarregarTemplateCupom));
            cupons.Children.Add(new ScrollView
            {
                Orientation = ScrollOrientation.Horizontal,
                HorizontalScrollBarVisibility = ScrollBarVisibility.Never,
                Content = listaCupons
            });
            conteudo.Children.Add(cupons);

            var pagina = new StackLayout
            {
                BackgroundColor = Color.White,
                Padding = new Thickness(0),
                Spacing = 0,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            pagina.Children.Add(cabecalho);
            pagina.Children.Add(new ScrollView { Content = conteudo });

            var carregando = new ActivityIndicator
            {
                Color = (Color)Application.Current.Resources["CorFundo"],
                VerticalOptions = LayoutOptions.Center,
                HeightRequest = 30,
                WidthRequest = 30,
                HorizontalOptions = LayoutOptions.Center
            };
            carregando.SetBinding(ActivityIndicator.IsRunningProperty, "IsBusy");
            carregando.SetBinding(IsVisibleProperty, "IsBusy");

            var raiz = new Grid();
            raiz.Children.Add(pagina);
            raiz.Children.Add(carregando);
            Content = raiz;
        }

        #endregion

        #region "EVENTS"

        private void TapGestureRecognizer_Tapped_MainPage(object sender, EventArgs e)
        {
            // Replaces the application's root page instead of pushing onto a navigation stack.
            Application.Current.MainPage = new Notificacoes();
        }

        #endregion
    }
}
