/*
 * Builds, in code, the card that shows one product offer: a green validity banner above a five-row
 * grid with the image, name, fractioning text, a price block and an activation switch, all inside
 * a fixed-size rounded frame. Every data value reaches the card through bindings on whatever
 * BindingContext the card receives, so the builder itself reads no data. Data triggers decide
 * which price lines show, and which unit the limit uses, from the bound values. The switch writes
 * nothing itself; its Toggled event goes to the Switch_Toggled handler.
 */
using System;
using System.Diagnostics;
using eCommerce.Fonts;
using FFImageLoading.Forms;
using Xamarin.Forms;

namespace eCommerce.Views
{
    public partial class TabHome : ContentView
    {
        public TabHome()
        {
            // Loads the XAML half of this partial class; the card builder below does not depend on
            // it and can be called at any time after construction.
            InitializeComponent();
           
        }

        /// <summary>
        /// Each call creates a new, unshared element tree, so one call per displayed offer is
        /// needed; nothing here holds on to the returned card.
        /// </summary>
        private View CreateOfertaItem()
        {
            // Validity banner
            var validadeValor = new Span();
            // The date is formatted day-first, two-digit day and month with a four-digit year, and
            // appended after the fixed "Válido até: " span.
            validadeValor.SetBinding(Span.TextProperty, new Binding("ValidadeOferta", stringFormat: "{0:dd/MM/yyyy}"));
            var validade = new Label
            {
                FontSize = 14,
                TextColor = Color.White,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.Center,
                FormattedText = new FormattedString { Spans = { new Span { Text = "Válido até: " }, validadeValor } }
            };
            var validadeFrame = new Frame
            {
                CornerRadius = 0,
                BackgroundColor = Color.FromRgb(83, 177, 117),
                Padding = new Thickness(2),
                Margin = new Thickness(0),
                Content = validade
            };

            // Product image
            var foto = new CachedImage
            {
                CacheDuration = TimeSpan.FromDays(1),
                RetryCount = 3,
                WidthRequest = 150,
                HeightRequest = 150,
                Aspect = Aspect.AspectFit
            };
            // FFImageLoading caches the downloaded image for one day and retries a failed load
            // three times before falling back to the UrlSemFoto placeholder.
            foto.SetBinding(CachedImage.SourceProperty, "UrlFoto");
            foto.SetBinding(CachedImage.ErrorPlaceholderProperty, "UrlSemFoto");
            // Row numbers are attached properties set before the view is added; an element without
            // one would land in row 0 on top of the image.
            Grid.SetRow(foto, 0);

            // Product name
            var nomeProduto = new Span { FontSize = 16, TextColor = Color.Black };
            nomeProduto.SetBinding(Span.TextProperty, "NmProduto");
            var nome = new Label
            {
                LineBreakMode = LineBreakMode.TailTruncation,
                MaxLines = 2,
                VerticalOptions = LayoutOptions.Start,
                FormattedText = new FormattedString { Spans = { nomeProduto } }
            };
            Grid.SetRow(nome, 1);

            // Fractioning text
            var fracionamentoTexto = new Span { FontSize = 12, TextColor = Color.Gray };
            fracionamentoTexto.SetBinding(Span.TextProperty, "TxtFracionamento");
            var fracionamento = new Label
            {
                VerticalOptions = LayoutOptions.Start,
                FormattedText = new FormattedString { Spans = { fracionamentoTexto } }
            };
            Grid.SetRow(fracionamento, 2);

            // Previous price
            var menorPreco = new Span { FontSize = 14, TextColor = Color.Gray, TextDecorations = TextDecorations.Strikethrough };
            // The C2 format uses the current culture's currency symbol with two decimals, so a
            // value of 12.5 renders as something like "R$ 12,50" or "$12.50" depending on device
            // culture.
            menorPreco.SetBinding(Span.TextProperty, new Binding("MenorPrecoDasFiliaisComFator", stringFormat: "{0:C2}"));
            var de = new Label
            {
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Start,
                FormattedText = new FormattedString
                {
                    Spans = { new Span { Text = "De: ", FontSize = 14, TextColor = Color.Black }, menorPreco }
                }
            };
            // The whole "De:" line is hidden or shown by ExibeMenorPrecoDasFiliais; its text
            // binding runs either way.
            de.SetBinding(VisualElement.IsVisibleProperty, "ExibeMenorPrecoDasFiliais");

            // Promotional price
            var precoPromocao = new Span { FontSize = 20, TextColor = Color.Black };
            precoPromocao.SetBinding(Span.TextProperty, new Binding("PrecoPromocaoComFator", stringFormat: "{0:C2}"));
            var por = new Label
            {
                HorizontalTextAlignment = TextAlignment.Start,
                IsVisible = false,
                VerticalTextAlignment = TextAlignment.Start,
                FormattedText = new FormattedString
                {
                    Spans = { new Span { Text = "Por: ", FontSize = 14, TextColor = Color.Black }, precoPromocao }
                }
            };
            // The "Por:" line starts hidden and is shown only while PrOferta matches "0"; together
            // with the trigger on the discount label, the line that appears depends on which of
            // the two bound values is zero.
            var porTrigger = new DataTrigger(typeof(Label)) { Binding = new Binding("PrOferta"), Value = "0" };
            porTrigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = true });
            por.Triggers.Add(porTrigger);

            // Discount
            var percentual = new Span { FontSize = 20, TextColor = Color.Black };
            // N0 rounds to a whole number with group separators, so 15.6 becomes "16%".
            percentual.SetBinding(Span.TextProperty, new Binding("PrOferta", stringFormat: "{0:N0}%"));
            var desconto = new Label
            {
                HorizontalTextAlignment = TextAlignment.Start,
                IsVisible = false,
                VerticalTextAlignment = TextAlignment.Start,
                FormattedText = new FormattedString
                {
                    Spans = { new Span { Text = "Desconto: ", FontSize = 14 }, percentual }
                }
            };
            // The discount line is shown only while PrecoPromocaoComFator matches "0".
            var descontoTrigger = new DataTrigger(typeof(Label)) { Binding = new Binding("PrecoPromocaoComFator"), Value = "0" };
            descontoTrigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = true });
            desconto.Triggers.Add(descontoTrigger);

            // Purchase limit
            var quantidade = new Span { FontSize = 14 };
            quantidade.SetBinding(Span.TextProperty, new Binding("QtOferta", stringFormat: "{0:N0}"));
            var limite = new Label
            {
                HorizontalTextAlignment = TextAlignment.Start,
                IsVisible = true,
                VerticalTextAlignment = TextAlignment.Start,
                FormattedText = new FormattedString
                {
                    Spans =
                    {
                        new Span { Text = "Limite: ", FontSize = 14 },
                        quantidade,
                        new Span { Text = " unidades", FontSize = 14 }
                    }
                }
            };
            // The limit line defaults to visible and is hidden when the offer quantity matches
            // "0".
            var limiteZeroTrigger = new DataTrigger(typeof(Label)) { Binding = new Binding("QtOferta"), Value = "0" };
            limiteZeroTrigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = false });
            limite.Triggers.Add(limiteZeroTrigger);

            // A second span with its own binding is built because the fractioned variant replaces
            // the label's whole FormattedString, and that replacement needs its own quantity span
            // to show the same QtOferta value with " kg" instead of " unidades".
            var quantidadeKg = new Span { FontSize = 14 };
            quantidadeKg.SetBinding(Span.TextProperty, new Binding("QtOferta", stringFormat: "{0:N0}"));
            // While InFracionado matches "true" the setter swaps in the kg text; when the trigger
            // stops matching, the label returns to the units text set above.
            var limiteFracionadoTrigger = new DataTrigger(typeof(Label)) { Binding = new Binding("InFracionado"), Value = "true" };
            limiteFracionadoTrigger.Setters.Add(new Setter
            {
                Property = Label.FormattedTextProperty,
                Value = new FormattedString
                {
                    Spans =
                    {
                        new Span { Text = "Limite: ", FontSize = 14 },
                        quantidadeKg,
                        new Span { Text = " kg", FontSize = 14 }
                    }
                }
            });
            limite.Triggers.Add(limiteFracionadoTrigger);

            // Zero spacing keeps up to four price lines inside the 50-unit row they share.
            var precos = new StackLayout { Spacing = 0 };
            precos.Children.Add(de);
            precos.Children.Add(por);
            precos.Children.Add(desconto);
            precos.Children.Add(limite);
            Grid.SetRow(precos, 3);

            // Activation switch
            var ofertaSwitch = new Xamarin.Forms.Switch { StyleId = "switch", VerticalOptions = LayoutOptions.End };
            ofertaSwitch.SetBinding(Xamarin.Forms.Switch.IsToggledProperty, "OfertaAtivada");
            // Toggled fires whenever IsToggled changes, including when the binding pushes
            // OfertaAtivada into the switch, so the handler also runs when a card receives data
            // that is already active.
            ofertaSwitch.Toggled += Switch_Toggled;

            var ativar = new Label
            {
                Text = "Ativar oferta",
                VerticalTextAlignment = TextAlignment.Center
            };
            // The label watches the switch directly instead of the data, so its text and colour
            // follow the switch as soon as it is flipped.
            var ativadaTrigger = new DataTrigger(typeof(Label)) { Binding = new Binding("IsToggled", source: ofertaSwitch), Value = "true" };
            ativadaTrigger.Setters.Add(new Setter { Property = Label.TextProperty, Value = "Oferta ativada" });
            ativadaTrigger.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = Color.Green });
            ativar.Triggers.Add(ativadaTrigger);

            var ativacao = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.End,
                HorizontalOptions = LayoutOptions.Center
            };
            ativacao.Children.Add(ofertaSwitch);
            ativacao.Children.Add(ativar);
            Grid.SetRow(ativacao, 4);

            // The fixed rows total 150 + 40 + 30 + 50 + 50 = 320, plus 20 of vertical padding
            // gives 340, leaving 35 of the card's 375 height for the validity banner.
            var grid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(150) },
                    new RowDefinition { Height = new GridLength(40) },
                    new RowDefinition { Height = new GridLength(30) },
                    new RowDefinition { Height = new GridLength(50) },
                    new RowDefinition { Height = new GridLength(50) }
                },
                Padding = new Thickness(20, 10, 20, 10)
            };
            grid.Children.Add(foto);
            grid.Children.Add(nome);
            grid.Children.Add(fracionamento);
            grid.Children.Add(precos);
            grid.Children.Add(ativacao);

            var conteudo = new StackLayout { Padding = new Thickness(0), Spacing = 0 };
            conteudo.Children.Add(validadeFrame);
            conteudo.Children.Add(grid);

            // Clipping to bounds makes the banner's square corners follow the frame's radius of
            // 10; width and height are fixed, so long text is truncated or clipped rather than
            // growing the card.
            var card = new Frame
            {
                IsClippedToBounds = true,
                HasShadow = false,
                BorderColor = Color.LightGray,
                Padding = new Thickness(0),
                CornerRadius = 10,
                WidthRequest = 200,
                HeightRequest = 375,
                Content = conteudo
            };

            return card;
        }
    }
}
