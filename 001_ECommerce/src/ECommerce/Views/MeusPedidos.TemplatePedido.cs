/*
 * Builds in code the visual card for one order in the page's order list. It holds a status banner,
 * detail labels bound to order properties, and tap actions that run commands on the page's view
 * model. It also holds a total line with an expand toggle and an expandable list of the order's
 * items. LoadDataTemplate is handed to a DataTemplate as its factory, so it runs once for each
 * card created. It reads the root page and parentValues fields assigned by the page constructor
 * and passes both to a nested item template, with this card's own views placed in front.
 */
using System;
using Xamarin.Forms;
using Expander = Xamarin.CommunityToolkit.UI.Views.Expander;

namespace eCommerce.Views
{
    public partial class MeusPedidos : ContentPage
    {
        private sealed partial class PedidoTemplate
        {
            /// <summary>
            /// Returns the outer grid of one card. Every binding path without an explicit source,
            /// such as "CdStatus" or "Itens", resolves against the card's inherited BindingContext,
            /// which is the order item the list assigns to the card.
            /// </summary>
            internal object LoadDataTemplate()
            {
                // The page is looked up by name so tap commands can bind to the page's
                // BindingContext, which is the view model, instead of the order item each card is
                // bound to.
                object page = root.FindByName<object>("pageMeusPedidos");

                // TryGetValue leaves the out value null when the key is absent.
                object simNaoConverter;
                // The converter is searched first in the page resources, then in the application
                // resources. If neither has it, the value stays null, and the cast on the "Aceita
                // troca?" span yields a binding with no converter.
                if (!root.Resources.TryGetValue("BooleanToStringSimNaoConverter", out simNaoConverter))
                    Application.Current.Resources.TryGetValue("BooleanToStringSimNaoConverter", out simNaoConverter);

                Span TextSpan(string text) => new Span { Text = text };

                // The optional format and converter go straight into the Binding. Passing neither
                // gives a plain path binding on the span's text.
                Span BoundSpan(string path, string format = null, IValueConverter converter = null)
                {
                    var span = new Span();
                    span.SetBinding(Span.TextProperty, new Binding(path, converter: converter, stringFormat: format));
                    return span;
                }

                // Places a label at the given grid cell and joins the spans, in argument order,
                // into one FormattedString, so static captions and bound values share one line.
                Label SpanLabel(int row, int column, double fontSize, params Span[] spans)
                {
                    var label = new Label { FontSize = fontSize };
                    Grid.SetRow(label, row);
                    Grid.SetColumn(label, column);
                    var text = new FormattedString();
                    foreach (var span in spans)
                        text.Spans.Add(span);
                    label.FormattedText = text;
                    return label;
                }

                // The command path is built from the page. For example, "AbreTelefoneCommand"
                // becomes "BindingContext.AbreTelefoneCommand" on the page.
                TapGestureRecognizer PageCommand(string command)
                {
                    var tap = new TapGestureRecognizer();
                    tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext." + command, source: page));
                    // The parameter path "." binds to the card's own BindingContext, so the
                    // command receives the tapped order itself.
                    tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
                    return tap;
                }

                // Contact icons always sit in column 2, the 20-unit column, and span two rows.
                // Rows 0, 2 and 4 therefore give three stacked icons covering rows 0–1, 2–3 and
                // 4–5, and the last one reaches into the star-height notes row.
                Image ContactImage(int row, string glyph, string color, string command)
                {
                    var image = new Image
                    {
                        HorizontalOptions = LayoutOptions.End,
                        VerticalOptions = LayoutOptions.Start,
                        Source = new FontImageSource { FontFamily = "Solidcon", Glyph = glyph, Color = Color.FromHex(color) }
                    };
                    Grid.SetRow(image, row);
                    Grid.SetRowSpan(image, 2);
                    Grid.SetColumn(image, 2);
                    image.GestureRecognizers.Add(PageCommand(command));
                    return image;
                }

                // The icon and caption go into two auto-width columns inside a bordered frame
                // drawn in the same color. The frame sits in row 0 of an action row at the given
                // column, and tapping anywhere on it runs the named page command.
                Frame ActionFrame(int column, Color color, Thickness margin, LayoutOptions horizontalOptions, string glyph, double glyphSize, string text, string command)
                {
                    var icon = new Image
                    {
                        HorizontalOptions = LayoutOptions.Start,
                        VerticalOptions = LayoutOptions.CenterAndExpand,
                        Source = new FontImageSource { FontFamily = "Solidcon", Glyph = glyph, Color = color, Size = glyphSize }
                    };
                    Grid.SetColumn(icon, 0);
                    var label = new Label
                    {
                        Text = text,
                        FontSize = 12,
                        TextColor = color,
                        LineBreakMode = LineBreakMode.WordWrap,
                        HorizontalOptions = LayoutOptions.EndAndExpand,
                        VerticalOptions = LayoutOptions.Center
                    };
                    Grid.SetColumn(label, 1);
                    var content = new Grid
                    {
                        ColumnDefinitions = { new ColumnDefinition { Width = GridLength.Auto }, new ColumnDefinition { Width = GridLength.Auto } },
                        RowDefinitions = { new RowDefinition { Height = GridLength.Star } },
                        Children = { icon, label }
                    };
                    var frame = new Frame
                    {
                        BorderColor = color,
                        Padding = new Thickness(10, 2, 10, 2),
                        Margin = margin,
                        HorizontalOptions = horizontalOptions,
                        CornerRadius = 10,
                        HasShadow = false,
                        Content = content
                    };
                    Grid.SetRow(frame, 0);
                    Grid.SetColumn(frame, column);
                    frame.GestureRecognizers.Add(PageCommand(command));
                    return frame;
                }

                // Each call returns a new grid with one 35-unit row. Column 0 sizes to its content
                // and column 1 takes the remaining width, so an action placed in column 1 with End
                // alignment sits at the right edge.
                Grid ActionRow() => new Grid
                {
                    RowDefinitions = { new RowDefinition { Height = 35 } },
                    ColumnDefinitions = { new ColumnDefinition { Width = GridLength.Auto }, new ColumnDefinition { Width = GridLength.Star } },
                    Margin = new Thickness(0, 5, 0, 0)
                };

                // The padded outer grid is the view this method returns. The rounded frame inside
                // it clips its content to its corners.
                var cardGrid = new Grid { Padding = new Thickness(20, 10, 20, 10) };
                var cardFrame = new Frame
                {
                    IsClippedToBounds = true,
                    HasShadow = false,
                    BorderColor = Color.LightGray,
                    Padding = new Thickness(0),
                    CornerRadius = 10,
                    MinimumHeightRequest = 100
                };
                // The header holds everything that is always visible. The expander's content, the
                // item list, is shown only while it is expanded.
                var expander = new Expander();
                var header = new StackLayout();

                // Status banner
                var statusFrame = new Frame
                {
                    CornerRadius = 0,
                    HasShadow = false,
                    BackgroundColor = Color.FromHex("#FEA900"),
                    Padding = new Thickness(20, 2, 20, 2),
                    Margin = new Thickness(0)
                };
                // The banner starts with the orange background set above. CdStatus equal to "8"
                // switches it to green, "99" switches it to red, and any other value keeps orange.
                statusFrame.Triggers.Add(new DataTrigger(typeof(Frame))
                {
                    Binding = new Binding("CdStatus"),
                    Value = "8",
                    Setters = { new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.FromHex("#53B175") } }
                });
                statusFrame.Triggers.Add(new DataTrigger(typeof(Frame))
                {
                    Binding = new Binding("CdStatus"),
                    Value = "99",
                    Setters = { new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.FromHex("#FF3C3C") } }
                });
                var statusLabel = new Label
                {
                    FontSize = 14,
                    TextColor = Color.White,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    VerticalOptions = LayoutOptions.Center
                };
                statusLabel.SetBinding(Label.TextProperty, "Status");
                statusFrame.Content = statusLabel;
                header.Children.Add(statusFrame);

                // Order details
                var detailsGrid = new Grid
                {
                    RowDefinitions =
                    {
                        new RowDefinition { Height = 20 },
                        new RowDefinition { Height = 20 },
                        new RowDefinition { Height = 20 },
                        new RowDefinition { Height = 20 },
                        new RowDefinition { Height = 20 },
                        new RowDefinition { Height = GridLength.Star }
                    },
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = GridLength.Star },
                        new ColumnDefinition { Width = 140 },
                        new ColumnDefinition { Width = 20 }
                    },
                    RowSpacing = 5,
                    Padding = new Thickness(20, 10, 20, 0)
                };
                // Each icon takes a glyph, a color and the name of the page command it runs when
                // tapped.
                detailsGrid.Children.Add(ContactImage(0, "\uE90F", "#1BD741", "AbreWhatsappCommand"));
                detailsGrid.Children.Add(ContactImage(2, "\uE910", "#01ADEF", "AbreTelefoneCommand"));
                detailsGrid.Children.Add(ContactImage(4, "\uE922", "#FEA900", "AbreEmailCommand"));

                // The store name, a fixed " - " and the order date in day/month/year form share
                // one label spanning both text columns.
                var storeLabel = SpanLabel(0, 0, 14, BoundSpan("Loja"), TextSpan(" - "), BoundSpan("DtPedido", "{0:dd/MM/yyyy}"));
                Grid.SetColumnSpan(storeLabel, 2);
                detailsGrid.Children.Add(storeLabel);
                detailsGrid.Children.Add(SpanLabel(1, 0, 12, TextSpan("Número: "), BoundSpan("CdPedido")));
                detailsGrid.Children.Add(SpanLabel(1, 1, 12, TextSpan("Aceita troca? "), BoundSpan("AceitaTroca", converter: (IValueConverter)simNaoConverter)));
                // The "{0:C2}" format renders the amount in the current culture's currency format
                // with two decimal places.
                detailsGrid.Children.Add(SpanLabel(2, 0, 12, TextSpan("Produto: "), BoundSpan("Valor", "{0:C2}")));
                detailsGrid.Children.Add(SpanLabel(2, 1, 12, TextSpan("Desconto: "), BoundSpan("VlTotalDescontos", "{0:C2}")));
                detailsGrid.Children.Add(SpanLabel(3, 0, 12, TextSpan("Frete: "), BoundSpan("VlFrete", "{0:C2}")));

                // The change amount stays hidden by default and appears only when FormaPagamento
                // equals "Dinheiro". For any other payment form the cell in row 3, column 1 stays
                // empty.
                var changeLabel = SpanLabel(3, 1, 12, TextSpan("Troco para: "), BoundSpan("ValorParaTroco", "{0:C2}"));
                changeLabel.IsVisible = false;
                changeLabel.Triggers.Add(new DataTrigger(typeof(Label))
                {
                    Binding = new Binding("FormaPagamento"),
                    Value = "Dinheiro",
                    Setters = { new Setter { Property = VisualElement.IsVisibleProperty, Value = true } }
                });
                detailsGrid.Children.Add(changeLabel);

                var paymentLabel = SpanLabel(4, 0, 12, TextSpan("Pagamento: "), BoundSpan("FormaPagamento"));
                Grid.SetColumnSpan(paymentLabel, 2);
                detailsGrid.Children.Add(paymentLabel);

                // The notes span two columns in the star-height last row and wrap, so long text
                // grows the card instead of being cut at 20 units.
                var notesLabel = SpanLabel(5, 0, 12, TextSpan("Observação: "), BoundSpan("Obs"));
                Grid.SetColumnSpan(notesLabel, 2);
                notesLabel.LineBreakMode = LineBreakMode.WordWrap;
                detailsGrid.Children.Add(notesLabel);
                header.Children.Add(detailsGrid);

                // Buy again
                var buyAgainRow = ActionRow();
                // The "Comprar de novo" action has no visibility binding, so it appears on every
                // card.
                buyAgainRow.Children.Add(ActionFrame(0, Color.FromHex("#4285F4"), new Thickness(18, 0, 0, 0), LayoutOptions.Start, "\uE946", 15, "Comprar de novo", "ComprarDeNovoCommand"));
                header.Children.Add(buyAgainRow);

                // Payment / cancellation
                var paymentRow = ActionRow();
                // The whole row, both actions included, shows or hides with the order's
                // ExibeGeraPagamentoCancelaPedido value.
                paymentRow.SetBinding(VisualElement.IsVisibleProperty, "ExibeGeraPagamentoCancelaPedido");
                paymentRow.Children.Add(ActionFrame(0, Color.Black, new Thickness(18, 0, 0, 0), LayoutOptions.Start, "\uE904", 15, "Gerar pagamento", "GerarPagamentoPixCommand"));
                // Cancel goes in column 1 with End alignment and a right margin, mirroring the
                // left margin on the payment action in column 0.
                paymentRow.Children.Add(ActionFrame(1, Color.FromHex("#FF2333"), new Thickness(0, 0, 18, 0), LayoutOptions.End, "\uE91C", 13, "Cancelar pedido", "CancelarPedidoPixCommand"));
                header.Children.Add(paymentRow);

                // Total and expand toggle
                var footer = new Grid
                {
                    RowDefinitions = { new RowDefinition { Height = 10 }, new RowDefinition { Height = 20 } },
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = GridLength.Star },
                        new ColumnDefinition { Width = 10 },
                        new ColumnDefinition { Width = GridLength.Auto }
                    },
                    Padding = new Thickness(20, 0, 20, 15),
                    RowSpacing = 10
                };

                // The separator is bottom-aligned in the 10-unit first footer row and spans all
                // three columns, drawing a 1-unit line above the total.
                var separator = new BoxView
                {
                    VerticalOptions = LayoutOptions.End,
                    HeightRequest = 1,
                    BackgroundColor = Color.LightGray
                };
                Grid.SetRow(separator, 0);
                Grid.SetColumn(separator, 0);
                Grid.SetColumnSpan(separator, 3);
                footer.Children.Add(separator);

                // The total takes the star-width column, leaving the 10-unit column for the toggle
                // icon and the auto column for its caption.
                footer.Children.Add(SpanLabel(1, 0, 16, TextSpan("Total: "), BoundSpan("VlTotal", "{0:C2}")));

                var expandIcon = new Image
                {
                    HorizontalOptions = LayoutOptions.End,
                    Source = new FontImageSource { FontFamily = "Solidcon", Glyph = "\uE91E", Color = Color.Black }
                };
                Grid.SetRow(expandIcon, 1);
                Grid.SetColumn(expandIcon, 1);
                // The trigger binds to the nearest Expander ancestor rather than the order, so the
                // icon follows the card's expanded state. On a match the setter replaces the whole
                // image source with another glyph.
                expandIcon.Triggers.Add(new DataTrigger(typeof(Image))
                {
                    Binding = new Binding("IsExpanded", source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(Expander))),
                    Value = "True",
                    Setters =
                    {
                        new Setter
                        {
                            Property = Image.SourceProperty,
                            Value = new FontImageSource { FontFamily = "Solidcon", Glyph = "\uE91A", Color = Color.Black }
                        }
                    }
                });
                footer.Children.Add(expandIcon);

                var expandLabel = new Label
                {
                    Text = "Exibir detalhe",
                    HorizontalTextAlignment = TextAlignment.End,
                    FontSize = 12,
                    VerticalTextAlignment = TextAlignment.Center
                };
                Grid.SetRow(expandLabel, 1);
                Grid.SetColumn(expandLabel, 2);
                // The caption follows the same ancestor binding. While expanded it reads
                // "Recolher" and otherwise keeps "Exibir detalhe".
                expandLabel.Triggers.Add(new DataTrigger(typeof(Label))
                {
                    Binding = new Binding("IsExpanded", source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(Expander))),
                    Value = "true",
                    Setters = { new Setter { Property = Label.TextProperty, Value = "Recolher" } }
                });
                footer.Children.Add(expandLabel);
                header.Children.Add(footer);

                // The full stack of banner, details, actions and footer becomes the expander's
                // header, so tapping that area toggles the item list.
                expander.Header = header;

                // Order items
                var itemsLayout = new StackLayout();
                // The layout lists the order's Itens, creating one child per element from the item
                // template set below.
                itemsLayout.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("Itens", BindingMode.TwoWay));
                // One item template instance is created for each card and shared by every item row
                // in that card.
                var itemTemplate = new PedidoItemTemplate();
                var dataTemplate = new DataTemplate(itemTemplate.LoadDataTemplate);
                // The item template gets this card's views at indexes 0–4, followed by the
                // inherited values shifted by five. With the two values set by the page
                // constructor, the list and the page, the array has 7 entries: template, item
                // layout, expander, card frame, card grid, list, page.
                var itemParents = new object[parentValues.Length + 5];
                Array.Copy(parentValues, 0, itemParents, 5, parentValues.Length);
                itemParents[0] = dataTemplate;
                itemParents[1] = itemsLayout;
                itemParents[2] = expander;
                itemParents[3] = cardFrame;
                itemParents[4] = cardGrid;
                itemTemplate.parentValues = itemParents;
                // The same root page is passed down so item rows can look up page resources and
                // named elements the same way this card does.
                itemTemplate.root = root;
                // Both fields are assigned before the template is attached, so every item row
                // built from it already sees them.
                BindableLayout.SetItemTemplate(itemsLayout, dataTemplate);

                // The views nest as grid, frame, expander, item list. That nesting is what lets
                // the toggle triggers find an Expander ancestor.
                expander.Content = itemsLayout;
                cardFrame.Content = expander;
                cardGrid.Children.Add(cardFrame);
                return cardGrid;
            }
        }
    }
}
