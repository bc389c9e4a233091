/*
 * Builds, in code, a group item view: a padded grid holding a rounded, bordered frame around an
 * expander. The expander's header shows the bound NomeExibicao text and an arrow icon, and its
 * content lists the bound TefCartoes collection with a nested CartaoTemplate that shares the same
 * root page. The arrow glyph switches through a trigger on the ancestor expander's IsExpanded, and
 * both glyphs take their color from CorFundo.
 */
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;

namespace eCommerce.Views
{
    public partial class Agendamento
    {
        private sealed partial class GrupoTemplate
        {
            /// <summary>
            /// Creates a new view tree on every call, so each bound group gets its own controls,
            /// and the same instance can serve as a DataTemplate factory.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var grid = new Grid { Padding = new Thickness(5d) };

                var frame = new Frame
                {
                    IsClippedToBounds = true,
                    HasShadow = false,
                    BorderColor = Color.LightGray,
                    Padding = new Thickness(20d, 10d, 20d, 10d),
                    CornerRadius = 10f
                };

                var expander = new Expander();

                var cabecalho = new Grid
                {
                    RowDefinitions = { new RowDefinition { Height = GridLength.Auto } },
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = GridLength.Star },
                        new ColumnDefinition { Width = new GridLength(15d) }
                    },
                    Padding = new Thickness(0d),
                    RowSpacing = 0d
                };

                var nome = new Label { FontSize = 16d };
                Grid.SetRow(nome, 1);
                Grid.SetColumn(nome, 0);
                nome.SetBinding(Label.TextProperty, "NomeExibicao");
                cabecalho.Children.Add(nome);

                var seta = new Image
                {
                    HorizontalOptions = LayoutOptions.End,
                    Source = new FontImageSource
                    {
                        FontFamily = "Solidcon",
                        Glyph = "\ue91e",
                        Color = CorFundo()
                    }
                };
                Grid.SetRow(seta, 1);
                Grid.SetColumn(seta, 1);

                // While the nearest ancestor Expander reports IsExpanded as true, the setter below
                // swaps in the second glyph; when collapsed, the source assigned to seta above
                // applies again.
                var expandido = new DataTrigger(typeof(Image))
                {
                    Binding = new Binding("IsExpanded", source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(Expander))),
                    Value = "True"
                };
                expandido.Setters.Add(new Setter
                {
                    Property = Image.SourceProperty,
                    Value = new FontImageSource
                    {
                        FontFamily = "Solidcon",
                        Glyph = "\ue91a",
                        Color = CorFundo()
                    }
                });
                seta.Triggers.Add(expandido);
                cabecalho.Children.Add(seta);

                expander.Header = cabecalho;

                var cartoes = new StackLayout();
                cartoes.SetBinding(BindableLayout.ItemsSourceProperty, "TefCartoes");

                // Passing root lets the card template look up the same page resources as this
                // group.
                var cartao = new CartaoTemplate { root = root };
                // The delegate is handed to DataTemplate, so CartaoTemplate.LoadDataTemplate
                // builds one card view per item in TefCartoes.
                BindableLayout.SetItemTemplate(cartoes, new DataTemplate(cartao.LoadDataTemplate));

                expander.Content = cartoes;
                frame.Content = expander;
                grid.Children.Add(frame);
                return grid;
            }

            private Color CorFundo()
            {
                // The root page's resources win when root is set and holds CorFundo; otherwise the
                // application-level entry is used, and the cast throws if that entry is not a
                // Color.
                if (root != null && root.Resources.TryGetValue("CorFundo", out object cor))
                    return (Color)cor;
                return (Color)Application.Current.Resources["CorFundo"];
            }

            internal sealed partial class CartaoTemplate
            {
                internal object[] parentValues;
                /// <summary>
                /// Set by GrupoTemplate when the card template is created.
                /// </summary>
                internal Agendamento root;
                public CartaoTemplate()
                {
                }
            }
        }
    }
}
