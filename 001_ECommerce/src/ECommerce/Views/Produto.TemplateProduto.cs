/*
 * Builds the row template for a product list. The lambda returned by CriarTemplateProduto runs
 * once per cell and builds a fresh control tree: a rounded card holding a four-column grid. The
 * grid shows the photo with a cart-quantity badge, the name, list and promotional prices,
 * add/remove buttons or an unavailable notice, and favourite and express-delivery icons. Data
 * values bind to the item in the cell's BindingContext. Commands bind to the BindingContext of the
 * element named pageProduto, so the page's view model handles actions and receives the item as the
 * parameter. DataTriggers show, hide or restyle parts as the item's flags change.
 */
using FFImageLoading.Forms;
using Xamarin.Forms;

namespace eCommerce.Views
{
    public partial class Produto : ContentView
    {
        /// <summary>
        /// Returns a template rather than a cell, so each row gets its own controls and nothing is
        /// shared between items.
        /// </summary>
        DataTemplate CriarTemplateProduto()
        {
            // The factory runs each time the list needs a new cell, so every object below is
            // created per row.
            return new DataTemplate(() =>
            {
                // Looks up the named element in this view's name scope. Its BindingContext is used
                // as the source of every command binding below, while plain bindings resolve
                // against the row's item.
                var pageProduto = FindByName("pageProduto");

                // Outer grid with no top padding but 10 at the bottom, so consecutive cards are
                // separated by 10 units.
                var gridCelula = new Grid
                {
                    Padding = new Thickness(10, 0, 10, 10),
                    RowSpacing = 0
                };

                // Rounded, bordered card; IsClippedToBounds keeps the content inside the 10-unit
                // corners.
                var frameGrid = new Frame
                {
                    HasShadow = false,
                    BorderColor = Color.LightGray,
                    Padding = 0,
                    CornerRadius = 10,
                    IsClippedToBounds = true
                };

                // A tap anywhere on the card that the child buttons do not take runs the details
                // command.
                var tapGesture = new TapGestureRecognizer();
                // The path starts at BindingContext because the source is the page element, not
                // its view model, so the command is read from the page's view model.
                tapGesture.SetBinding(TapGestureRecognizer.CommandProperty,
                new Binding("BindingContext.DetalhesDoProdutoCommand",
                source: pageProduto));
                // Binding to "." passes the row's whole item, not one property, as the command
                // parameter.
                tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");

                frameGrid.GestureRecognizers.Add(tapGesture);

                // Three auto-height rows (name, list price, promo price plus buttons) and four
                // columns: 100 for the photo, star for text, and 80 plus 25 that the button frame
                // spans together. The last 25-wide column also holds the icon stack.
                var grid = new Grid
                {
                    RowDefinitions =
                    {
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = GridLength.Auto }
                    },
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = new GridLength(100) },
                        new ColumnDefinition { Width = GridLength.Star },
                        new ColumnDefinition { Width = new GridLength(80) },
                        new ColumnDefinition { Width = new GridLength(25) }
                    },
                    ColumnSpacing = 0,
                    RowSpacing = 0,
                    Padding = 10,
                };

                // FFImageLoading image spanning all three rows of the first column.
                var imgProduto = new CachedImage();
                Grid.SetRowSpan(imgProduto, 3);
                Grid.SetColumn(imgProduto, 0);

                // The photo URL comes from the item. If loading fails after the retries, the image
                // bound to UrlSemFoto is shown instead.
                imgProduto.SetBinding(CachedImage.SourceProperty, new Binding("UrlFoto"));
                // Cached images are kept for one day (1 day, 0 h, 0 min, 0 s) before being fetched
                // again.
                imgProduto.CacheDuration = new System.TimeSpan(1, 0, 0, 0);
                imgProduto.RetryCount = 3;
                imgProduto.WidthRequest = 50;
                imgProduto.HeightRequest = 50;
                imgProduto.Aspect = Aspect.AspectFit;
                imgProduto.SetBinding(CachedImage.ErrorPlaceholderProperty, new Binding("UrlSemFoto"));

                grid.Children.Add(imgProduto);

                // Small round badge with the cart quantity. It occupies the photo's cell and, with
                // Start/End options, sits over its bottom-left corner.
                var qtdItensCarrinho = new Frame
                {
                    IsClippedToBounds = true,
                    HasShadow = false,
                    BackgroundColor = Color.Green,
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.End,
                    Padding = 3,
                    WidthRequest = 20,
                    HeightRequest = 20,
                    CornerRadius = 13
                };
                Grid.SetColumn(qtdItensCarrinho, 0);
                Grid.SetRowSpan(qtdItensCarrinho, 3);

                // Hides the badge while the item's cart quantity equals "0". When the quantity
                // changes away from it, the trigger is undone and the badge reappears.
                var tgSemItens = new DataTrigger(typeof(Frame))
                {
                    Binding = new Binding("QtCarrinhoInteira", BindingMode.TwoWay),
                    Value = "0",
                    Setters = { new Setter { Property = VisualElement.IsVisibleProperty, Value = false } }
                };

                qtdItensCarrinho.Triggers.Add(tgSemItens);

                // The text colour is read once from the application resources when the cell is
                // built. Later changes to that resource do not reach existing cells.
                var qtdItensLbl = new Label
                {

                    VerticalTextAlignment = TextAlignment.Center,
                    FontSize = 12,
                    HorizontalTextAlignment = TextAlignment.Center,
                    TextColor = (Color)Xamarin.Forms.Application.Current.Resources["CorLetra"]

                };

                // The badge text shows the same quantity that drives the trigger above.
                qtdItensLbl.SetBinding(Label.TextProperty, new Binding("QtCarrinhoInteira", BindingMode.TwoWay));
                qtdItensCarrinho.Content = qtdItensLbl;

                grid.Children.Add(qtdItensCarrinho);

                // Name and fractioning text share one label as two spans, so they wrap together as
                // a single paragraph.
                var spanNomeProduto = new Span { TextColor = Color.Black, FontSize = 16 };
                spanNomeProduto.SetBinding(Span.TextProperty, new Binding("NmProduto"));

                var spanFracionamento = new Span { TextColor = Color.Gray, FontSize = 12 };
                spanFracionamento.SetBinding(Span.TextProperty, new Binding("TxtFracionamento"));

                var lblNomeProduto = new Label
                {
                    LineBreakMode = LineBreakMode.WordWrap,
                    FormattedText = new FormattedString
                    {
                        Spans = { spanNomeProduto,
                                  spanFracionamento }
                    }
                };
                // The name occupies the first row, across the text column and the 80-wide column.
                Grid.SetRow(lblNomeProduto, 0);
                Grid.SetColumn(lblNomeProduto, 1);
                Grid.SetColumnSpan(lblNomeProduto, 2);
                grid.Children.Add(lblNomeProduto);

                // Second-row price label, gray and small by default, meant to show the price
                // before discount.
                var lblPrecoDe = new Label
                {
                    FontSize = 12,
                    TextColor = Color.Gray
                };
                Grid.SetRow(lblPrecoDe, 1);
                Grid.SetColumn(lblPrecoDe, 1);

                var spanPrecoDe = new Span
                {
                    FontSize = 14
                };
                // "{0:C2}" formats as currency with two decimals in the current culture, e.g. 12.5
                // becomes "R$ 12,50" under pt-BR.
                spanPrecoDe.SetBinding(Span.TextProperty, new Binding("PrecoComFator", stringFormat: "{0:C2}"));

                // The literal "De: " prefix and the bound price are separate spans, so only the
                // price depends on the item.
                lblPrecoDe.FormattedText = new FormattedString
                {
                    Spans =
                                {
                                    new Span
                                    {
                                        // Fixed prefix text, not bound to the item.
                                        Text = "De: "
                                    },
                                    spanPrecoDe,
                                },
                };

                // When the item is not on promotion, this label becomes the only price. The
                // setter's value is a Binding, so Text is bound to the price directly, without the
                // "De: " prefix, at size 18 and black.
                var tgSemPromocao = new DataTrigger(typeof(Label))
                {
                    Binding = new Binding("InPromocao"),
                    Value = "false",
                    Setters = { new Setter { Property = Label.TextProperty, Value = new Binding("PrecoComFator", stringFormat: "{0:C2}") },
                                new Setter { Property = Label.FontSizeProperty, Value = 18d },
                                new Setter { Property = Label.TextColorProperty, Value = Color.Black }
                    }
                };

                // While InPromocao is true this trigger is inactive, and the gray "De: " line
                // stays as set above.
                lblPrecoDe.Triggers.Add(tgSemPromocao);

                grid.Children.Add(lblPrecoDe);

                // Promotional price line in the third row, hidden unless the trigger below makes
                // it visible.
                var precoPorLbl = new Label
                {
                    FontSize = 12,
                    IsVisible = false
                };
                Grid.SetRow(precoPorLbl, 2);
                Grid.SetColumn(precoPorLbl, 1);

                var spanPrecoPor = new Span
                {
                    FontSize = 18,
                    TextColor = Color.Black
                };
                // Same currency format as the list price, applied to the promotional value.
                spanPrecoPor.SetBinding(Span.TextProperty, new Binding("PrecoPromocaoComFator", stringFormat: "{0:C2}"));

                // "Por: " prefix followed by the bound promotional price.
                precoPorLbl.FormattedText = new FormattedString
                {
                    Spans =
                                {
                                    new Span
                                    {
                                        Text = "Por: "
                                    },
                                    spanPrecoPor,
                                },
                };

                // Shows the promotional line only while InPromocao equals "true". For any other
                // value the label stays hidden.
                var tgEmPromocao = new DataTrigger(typeof(Label))
                {
                    Binding = new Binding("InPromocao"),
                    Value = "true",
                    Setters = { new Setter { Property = VisualElement.IsVisibleProperty, Value = true } }
                };

                // Together with the trigger on the list price, exactly one style applies for true
                // or false: struck-down price plus promo price, or a single large price.
                precoPorLbl.Triggers.Add(tgEmPromocao);

                grid.Children.Add(precoPorLbl);

                // Frame for the add/remove buttons in the third row, spanning the last two
                // columns.
                var frameBotoes = new Frame
                {
                    IsClippedToBounds = true,
                    HasShadow = false,
                    HeightRequest = 50,
                    WidthRequest = 80,
                    BackgroundColor = new Color(1, 1, 1, 1),
                    BorderColor = Color.LightGray,
                    Padding = new Thickness(10, 0, 10, 0),
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    HorizontalOptions = LayoutOptions.Center,
                    CornerRadius = 5
                };
                // It shares its cell with frameIndisponivel below; the flags keep only one of them
                // visible.
                Grid.SetRow(frameBotoes, 2);
                Grid.SetColumn(frameBotoes, 2);
                Grid.SetColumnSpan(frameBotoes, 2);

                // Hides the buttons while the item's unavailable flag equals "true". Otherwise the
                // frame keeps its default visibility.
                var tgIndisponivel = new DataTrigger(typeof(Frame))
                {
                    Binding = new Binding("inExibeFrameIndisponivel", BindingMode.TwoWay),
                    Value = "true",
                    Setters = { new Setter { Property = VisualElement.IsVisibleProperty, Value = false } }
                };

                frameBotoes.Triggers.Add(tgIndisponivel);

                // Two 25-wide columns 30 apart, one button in each.
                var buttonsGrid = new Grid
                {
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = new GridLength(25) },
                        new ColumnDefinition { Width = new GridLength(25) }
                    },
                    Padding = new Thickness(0, 5, 0, 5),
                    ColumnSpacing = 30
                };
                // Button that sends the item to the page's RemoverProdutosCommand. Its icon colour
                // is fixed red.
                var btnMenos = new ImageButton
                {
                    Aspect = Aspect.AspectFit,
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.Center,
                    HeightRequest = 30,
                    WidthRequest = 30,
                    BackgroundColor = Color.Transparent
                };
                Grid.SetColumn(btnMenos, 0);
                btnMenos.SetBinding(ImageButton.CommandProperty,
                new Binding("BindingContext.RemoverProdutosCommand",
                    source: pageProduto));
                // As with the tap gesture, the parameter is the whole item.
                btnMenos.SetBinding(ImageButton.CommandParameterProperty, ".");
                // Icon drawn from a glyph of the "Solidcon" font, which must be registered in the
                // app for the icon to render.
                btnMenos.Source = new FontImageSource
                {
                    FontFamily = "Solidcon",
                    Glyph = "\uE924",
                    Color = Color.Red
                };


                buttonsGrid.Children.Add(btnMenos);

                // Button that sends the item to the page's AdicionarProdutosCommand.
                var btnMais = new ImageButton
                {
                    Aspect = Aspect.AspectFit,
                    HorizontalOptions = LayoutOptions.End,
                    VerticalOptions = LayoutOptions.Center,
                    HeightRequest = 30,
                    WidthRequest = 30,
                    BackgroundColor = Color.Transparent
                };
                Grid.SetColumn(btnMais, 1);
                btnMais.SetBinding(ImageButton.CommandProperty,
                new Binding("BindingContext.AdicionarProdutosCommand",
                    source: pageProduto));
                btnMais.SetBinding(ImageButton.CommandParameterProperty, ".");
                var iconeMais = new FontImageSource
                {
                    FontFamily = "Solidcon",
                    Glyph = "\uE91D"
                };
                // Unlike the remove icon, this icon's colour comes from the item's CorBotaoMais,
                // so each row can recolour it.
                iconeMais.SetBinding(FontImageSource.ColorProperty, "CorBotaoMais");
                btnMais.Source = iconeMais;
                buttonsGrid.Children.Add(btnMais);

                frameBotoes.Content = buttonsGrid;

                grid.Children.Add(frameBotoes);

                // Notice shown in the same cell as the buttons when the product is unavailable.
                var frameIndisponivel = new Frame
                {
                    IsClippedToBounds = true,
                    HasShadow = false,
                    HeightRequest = 50,
                    WidthRequest = 85,
                    BackgroundColor = new Color(1, 1, 1, 1),
                    BorderColor = Color.LightGray,
                    Padding = new Thickness(10, 0, 10, 0),
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    HorizontalOptions = LayoutOptions.Center,
                    CornerRadius = 5
                };
                Grid.SetRow(frameIndisponivel, 2);
                Grid.SetColumn(frameIndisponivel, 2);
                Grid.SetColumnSpan(frameIndisponivel, 2);

                // Visibility is bound straight to the same flag the buttons' trigger tests. When
                // it is true this frame shows and the buttons hide; when it is false the reverse.
                frameIndisponivel.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("inExibeFrameIndisponivel"));

                // Fixed text with no binding; only its frame's visibility changes.
                var lblFrameIndisponivelMsg = new Label
                {

                    Text = "INDISPONÍVEL",
                    FontAttributes = FontAttributes.None,
                    TextColor = Color.Gray,
                    FontSize = 12,
                    WidthRequest = 0,
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalTextAlignment = TextAlignment.Center
                };

                frameIndisponivel.Content = lblFrameIndisponivelMsg;

                grid.Children.Add(frameIndisponivel);

                // Vertical stack in the narrow last column for the favourite and express-delivery
                // icons. With no row set, it sits in the first row.
                var stackIcones = new StackLayout();
                Grid.SetColumn(stackIcones, 3);

                // Favourite toggle that sends the item to the page's FavoritarCommand. It has no
                // Source of its own; the triggers below supply one.
                var btnFavorito = new ImageButton
                {
                    Aspect = Aspect.AspectFit,
                    HorizontalOptions = LayoutOptions.End,
                    VerticalOptions = LayoutOptions.Start,
                    HeightRequest = 25,
                    WidthRequest = 25,
                    BackgroundColor = Color.Transparent
                };
                Grid.SetRow(btnFavorito, 0);

                btnFavorito.SetBinding(ImageButton.CommandProperty,
                new Binding("BindingContext.FavoritarCommand",
                    source: pageProduto));

                btnFavorito.SetBinding(ImageButton.CommandParameterProperty, ".");

                // When Favorito equals "true", the button shows the first glyph in the resource
                // colour CorFavorito.
                var tgFavorito = new DataTrigger(typeof(ImageButton))
                {
                    Binding = new Binding("Favorito"),
                    Value = "true",
                    Setters = { new Setter { Property = ImageButton.SourceProperty,
                    Value = new FontImageSource {
                        FontFamily = "Solidcon", Glyph = "\uE929",
                        Color = (Color)Xamarin.Forms.Application.Current.Resources["CorFavorito"] }
                } }
                };
                btnFavorito.Triggers.Add(tgFavorito);

                // When Favorito equals "false", the button shows a different glyph. For any other
                // value neither trigger applies and the button has no icon.
                var tgNaoFavorito = new DataTrigger(typeof(ImageButton))
                {
                    Binding = new Binding("Favorito"),
                    Value = "false",
                    Setters = { new Setter { Property = ImageButton.SourceProperty,
                    Value = new FontImageSource {
                        FontFamily = "Solidcon",
                        Glyph = "\uE928",
                        Color = (Color)Xamarin.Forms.Application.Current.Resources["CorFavorito"] } } }
                };

                btnFavorito.Triggers.Add(tgNaoFavorito);

                stackIcones.Children.Add(btnFavorito);

                // Express-delivery marker, hidden by default.
                var img = new Image
                {
                    Aspect = Aspect.AspectFit,
                    HorizontalOptions = LayoutOptions.End,
                    VerticalOptions = LayoutOptions.StartAndExpand,
                    HeightRequest = 25,
                    WidthRequest = 25,
                    BackgroundColor = Color.Transparent,
                    IsVisible = false
                };
                Grid.SetRow(img, 1);

                // The colour is read from resources once per cell, like the other resource lookups
                // in this template.
                var icon = new FontImageSource { FontFamily = "Solidcon", Glyph = "\uE94D", Color = (Color)Xamarin.Forms.Application.Current.Resources["CorFavorito"] };

                img.Source = icon;

                // Shows the marker only while inEntregaExpressa equals "true".
                var tgExp = new DataTrigger(typeof(Image))
                {
                    Binding = new Binding("inEntregaExpressa"),
                    Value = "true",
                    Setters = { new Setter { Property = VisualElement.IsVisibleProperty, Value = true } }
                };

                img.Triggers.Add(tgExp);

                stackIcones.Children.Add(img);

                grid.Children.Add(stackIcones);

                // The inner grid becomes the card's content, so the card's border and clipping
                // surround every element above.
                frameGrid.Content = grid;

                gridCelula.Children.Add(frameGrid);

                // Wraps the outer grid in a ViewCell, the cell type list templates expect. A new
                // cell and tree are returned on each call of the factory.
                return new ViewCell { View = gridCelula };
            });
        }
    }
}
