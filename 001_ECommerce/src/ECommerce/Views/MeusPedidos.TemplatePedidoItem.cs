/*
 * Builds, in code, the visual tree for one order item and returns it as a plain object: an outer
 * three-row grid holding a one-pixel separator, a nested details grid and an observation label.
 * All values come from bindings with no explicit source, so they resolve against whatever binding
 * context the returned grid receives: UrlFoto, Preco, QtPedido, VlTotal, NmProduto,
 * TxtFracionamento and Obs. Each call creates a new, independent tree, so no controls are shared
 * between items. Warning 1591, the missing-XML-comment warning, is silenced for the whole file.
 */
#pragma warning disable 1591

using Xamarin.Forms;

namespace eCommerce.Views {
    
    public partial class MeusPedidos : global::Xamarin.Forms.ContentPage {
        
        private object LoadPedidoItemTemplate() {
            global::Xamarin.Forms.Grid grdPrincipal = new global::Xamarin.Forms.Grid();
            // Thickness takes left, top, right, bottom, so items get 20 units of side inset and a
            // 5-unit gap below, with nothing above because the separator row already marks the
            // top.
            grdPrincipal.SetValue(global::Xamarin.Forms.Layout.PaddingProperty, new global::Xamarin.Forms.Thickness(20, 0, 20, 5));
            // Rows are 1, 70 and star. The first row only holds the separator, the second fits the
            // details grid exactly (50 + 20 = 70), and the observation takes the rest.
            grdPrincipal.SetValue(global::Xamarin.Forms.Grid.RowDefinitionsProperty, new global::Xamarin.Forms.RowDefinitionCollectionTypeConverter().ConvertFromInvariantString("1,70,*"));

            global::Xamarin.Forms.BoxView boxSeparador = new global::Xamarin.Forms.BoxView();
            boxSeparador.SetValue(global::Xamarin.Forms.Grid.RowProperty, 0);
            // End alignment keeps the line pinned to the bottom of its one-unit row even if the
            // row were made taller.
            boxSeparador.SetValue(global::Xamarin.Forms.View.VerticalOptionsProperty, global::Xamarin.Forms.LayoutOptions.End);
            boxSeparador.SetValue(global::Xamarin.Forms.VisualElement.HeightRequestProperty, 1d);
            boxSeparador.SetValue(global::Xamarin.Forms.VisualElement.BackgroundColorProperty, global::Xamarin.Forms.Color.LightGray);
            grdPrincipal.Children.Add(boxSeparador);

            global::Xamarin.Forms.Grid grdItensPedido = new global::Xamarin.Forms.Grid();
            grdItensPedido.SetValue(global::Xamarin.Forms.Grid.RowProperty, 1);
            // The two inner rows, 50 and 20, add up to the 70 units the outer row gives this grid.
            // Changing either side without the other would clip or pad the details.
            grdItensPedido.SetValue(global::Xamarin.Forms.Grid.RowDefinitionsProperty, new global::Xamarin.Forms.RowDefinitionCollectionTypeConverter().ConvertFromInvariantString("50,20"));
            // The image column is 90 wide, the total column 100, and the middle column takes what
            // remains of the item width after the 40 units of side padding.
            grdItensPedido.SetValue(global::Xamarin.Forms.Grid.ColumnDefinitionsProperty, new global::Xamarin.Forms.ColumnDefinitionCollectionTypeConverter().ConvertFromInvariantString("90,*,100"));
            // Zero spacing keeps the 50 + 20 row total equal to the outer row's 70. Any spacing
            // would push the price line past the available height.
            grdItensPedido.SetValue(global::Xamarin.Forms.Grid.RowSpacingProperty, 0d);

            global::Xamarin.Forms.Image imgProduto = new global::Xamarin.Forms.Image();
            imgProduto.SetValue(global::Xamarin.Forms.Grid.RowProperty, 0);
            imgProduto.SetValue(global::Xamarin.Forms.Grid.ColumnProperty, 0);
            imgProduto.SetValue(global::Xamarin.Forms.VisualElement.HeightRequestProperty, 50d);
            imgProduto.SetValue(global::Xamarin.Forms.VisualElement.WidthRequestProperty, 50d);
            imgProduto.SetBinding(global::Xamarin.Forms.Image.SourceProperty, new global::Xamarin.Forms.Binding("UrlFoto"));
            imgProduto.SetValue(global::Xamarin.Forms.View.HorizontalOptionsProperty, global::Xamarin.Forms.LayoutOptions.Center);
            imgProduto.SetValue(global::Xamarin.Forms.View.VerticalOptionsProperty, global::Xamarin.Forms.LayoutOptions.Center);
            // With a 50-wide image and a 20 right margin, the image needs 70 of the column's 90
            // units, so it stays centred without touching the name text.
            imgProduto.SetValue(global::Xamarin.Forms.View.MarginProperty, new global::Xamarin.Forms.Thickness(0, 0, 20, 0));
            grdItensPedido.Children.Add(imgProduto);

            // The price, quantity and total labels share the bottom 20-unit row, one per column,
            // aligned start, centre and end so they spread across the full width.
            global::Xamarin.Forms.Label labelPrecoUnitario = new global::Xamarin.Forms.Label();
            labelPrecoUnitario.SetValue(global::Xamarin.Forms.Grid.RowProperty, 1);
            labelPrecoUnitario.SetValue(global::Xamarin.Forms.Grid.ColumnProperty, 0);
            labelPrecoUnitario.SetValue(global::Xamarin.Forms.Label.HorizontalTextAlignmentProperty, global::Xamarin.Forms.TextAlignment.Start);
            global::Xamarin.Forms.FormattedString fsPreco = new global::Xamarin.Forms.FormattedString();
            global::Xamarin.Forms.Span spanPrecoTexto = new global::Xamarin.Forms.Span();
            spanPrecoTexto.SetValue(global::Xamarin.Forms.Span.TextProperty, "Preço: ");
            spanPrecoTexto.SetValue(global::Xamarin.Forms.Span.FontSizeProperty, 12d);
            fsPreco.Spans.Add(spanPrecoTexto);
            global::Xamarin.Forms.Span spanPrecoValor = new global::Xamarin.Forms.Span();
            // C2 formats with the current culture's currency symbol and two decimals, so the
            // output changes with device locale, e.g. 12.5 shows as $12.50 under en-US.
            spanPrecoValor.SetBinding(global::Xamarin.Forms.Span.TextProperty, new global::Xamarin.Forms.Binding("Preco", stringFormat: "{0:C2}"));
            spanPrecoValor.SetValue(global::Xamarin.Forms.Span.FontSizeProperty, 12d);
            fsPreco.Spans.Add(spanPrecoValor);
            labelPrecoUnitario.SetValue(global::Xamarin.Forms.Label.FormattedTextProperty, fsPreco);
            grdItensPedido.Children.Add(labelPrecoUnitario);

            global::Xamarin.Forms.Label labelQtde = new global::Xamarin.Forms.Label();
            labelQtde.SetValue(global::Xamarin.Forms.Grid.RowProperty, 1);
            labelQtde.SetValue(global::Xamarin.Forms.Grid.ColumnProperty, 1);
            labelQtde.SetValue(global::Xamarin.Forms.Label.HorizontalTextAlignmentProperty, global::Xamarin.Forms.TextAlignment.Center);
            global::Xamarin.Forms.FormattedString fsQtde = new global::Xamarin.Forms.FormattedString();
            global::Xamarin.Forms.Span spanQtdeTexto = new global::Xamarin.Forms.Span();
            spanQtdeTexto.SetValue(global::Xamarin.Forms.Span.TextProperty, "Qtde: ");
            spanQtdeTexto.SetValue(global::Xamarin.Forms.Span.FontSizeProperty, 12d);
            fsQtde.Spans.Add(spanQtdeTexto);
            global::Xamarin.Forms.Span spanQtdeValor = new global::Xamarin.Forms.Span();
            // The custom format groups thousands and shows up to three decimals with no trailing
            // zeros. For example, 2 shows as 2, 1234.5 as 1,234.5 and 0.1234 as 0.123, with
            // separators taken from the current culture.
            spanQtdeValor.SetBinding(global::Xamarin.Forms.Span.TextProperty, new global::Xamarin.Forms.Binding("QtPedido", stringFormat: "{0:###,##0.###}"));
            spanQtdeValor.SetValue(global::Xamarin.Forms.Span.FontSizeProperty, 12d);
            fsQtde.Spans.Add(spanQtdeValor);
            labelQtde.SetValue(global::Xamarin.Forms.Label.FormattedTextProperty, fsQtde);
            grdItensPedido.Children.Add(labelQtde);

            global::Xamarin.Forms.Label labelTotal = new global::Xamarin.Forms.Label();
            labelTotal.SetValue(global::Xamarin.Forms.Grid.RowProperty, 1);
            labelTotal.SetValue(global::Xamarin.Forms.Grid.ColumnProperty, 2);
            labelTotal.SetValue(global::Xamarin.Forms.Label.HorizontalTextAlignmentProperty, global::Xamarin.Forms.TextAlignment.End);
            global::Xamarin.Forms.FormattedString fsTotal = new global::Xamarin.Forms.FormattedString();
            global::Xamarin.Forms.Span spanTotalTexto = new global::Xamarin.Forms.Span();
            spanTotalTexto.SetValue(global::Xamarin.Forms.Span.TextProperty, "Total: ");
            spanTotalTexto.SetValue(global::Xamarin.Forms.Span.FontSizeProperty, 12d);
            fsTotal.Spans.Add(spanTotalTexto);
            global::Xamarin.Forms.Span spanTotalValor = new global::Xamarin.Forms.Span();
            // Uses the same currency format as the unit price so both amounts in the row read
            // alike.
            spanTotalValor.SetBinding(global::Xamarin.Forms.Span.TextProperty, new global::Xamarin.Forms.Binding("VlTotal", stringFormat: "{0:C2}"));
            spanTotalValor.SetValue(global::Xamarin.Forms.Span.FontSizeProperty, 12d);
            fsTotal.Spans.Add(spanTotalValor);
            labelTotal.SetValue(global::Xamarin.Forms.Label.FormattedTextProperty, fsTotal);
            grdItensPedido.Children.Add(labelTotal);

            // This label sits in the top row next to the image and spans the quantity and total
            // columns, giving the product text the full width beside the picture.
            global::Xamarin.Forms.Label labelFracionamento = new global::Xamarin.Forms.Label();
            labelFracionamento.SetValue(global::Xamarin.Forms.Grid.RowProperty, 0);
            labelFracionamento.SetValue(global::Xamarin.Forms.Grid.ColumnProperty, 1);
            labelFracionamento.SetValue(global::Xamarin.Forms.Grid.ColumnSpanProperty, 2);
            labelFracionamento.SetValue(global::Xamarin.Forms.Label.HorizontalTextAlignmentProperty, global::Xamarin.Forms.TextAlignment.Start);
            // Top alignment starts the text level with the top of the image instead of centring it
            // in the 50-unit row.
            labelFracionamento.SetValue(global::Xamarin.Forms.Label.VerticalTextAlignmentProperty, global::Xamarin.Forms.TextAlignment.Start);
            global::Xamarin.Forms.FormattedString fsFracionamento = new global::Xamarin.Forms.FormattedString();
            global::Xamarin.Forms.Span spanNomeProduto = new global::Xamarin.Forms.Span();
            spanNomeProduto.SetBinding(global::Xamarin.Forms.Span.TextProperty, new global::Xamarin.Forms.Binding("NmProduto"));
            spanNomeProduto.SetValue(global::Xamarin.Forms.Span.FontSizeProperty, 12d);
            fsFracionamento.Spans.Add(spanNomeProduto);
            // The two spans are joined with no text between them, so any space or line break
            // before the second value has to come from the bound TxtFracionamento itself. It is
            // drawn at 10 instead of 12 so it reads as secondary.
            global::Xamarin.Forms.Span spanFracionamento = new global::Xamarin.Forms.Span();
            spanFracionamento.SetBinding(global::Xamarin.Forms.Span.TextProperty, new global::Xamarin.Forms.Binding("TxtFracionamento"));
            spanFracionamento.SetValue(global::Xamarin.Forms.Span.FontSizeProperty, 10d);
            fsFracionamento.Spans.Add(spanFracionamento);
            labelFracionamento.SetValue(global::Xamarin.Forms.Label.FormattedTextProperty, fsFracionamento);
            grdItensPedido.Children.Add(labelFracionamento);

            // The nested grid is added only after all its children are attached. Its Grid.Row of 1
            // was set when it was created.
            grdPrincipal.Children.Add(grdItensPedido);

            global::Xamarin.Forms.Label labelObs = new global::Xamarin.Forms.Label();
            labelObs.SetValue(global::Xamarin.Forms.Grid.RowProperty, 2);
            // The size is set once on the label rather than on each span, unlike the other labels,
            // which size every span separately.
            labelObs.SetValue(global::Xamarin.Forms.Label.FontSizeProperty, 12d);
            // Word wrap lets long observations break across lines inside the star-height row
            // instead of being cut off on one line.
            labelObs.SetValue(global::Xamarin.Forms.Label.LineBreakModeProperty, global::Xamarin.Forms.LineBreakMode.WordWrap);
            global::Xamarin.Forms.FormattedString fsObs = new global::Xamarin.Forms.FormattedString();
            global::Xamarin.Forms.Span spanObsTexto = new global::Xamarin.Forms.Span();
            spanObsTexto.SetValue(global::Xamarin.Forms.Span.TextProperty, "Observação: ");
            fsObs.Spans.Add(spanObsTexto);
            global::Xamarin.Forms.Span spanObsValor = new global::Xamarin.Forms.Span();
            spanObsValor.SetBinding(global::Xamarin.Forms.Span.TextProperty, new global::Xamarin.Forms.Binding("Obs"));
            fsObs.Spans.Add(spanObsValor);
            labelObs.SetValue(global::Xamarin.Forms.Label.FormattedTextProperty, fsObs);
            grdPrincipal.Children.Add(labelObs);

            // The caller receives only the outer grid; every other element is reachable only
            // through its Children.
            return grdPrincipal;
        }
    }
}
#pragma warning restore 1591
