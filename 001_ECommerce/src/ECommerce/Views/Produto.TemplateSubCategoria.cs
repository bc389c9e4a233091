/*
 * Builds the data template for one subcategory tile: a 70-wide grid with a cached image bound to
 * urlFoto, a rounded transparent frame that receives taps, and a two-line name label underneath. A
 * tap runs two things: the local highlight handler and the page view model's
 * ClicouSubSecaoCommand, which gets the item's cdEcomSubCategoria.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FFImageLoading.Forms;

namespace eCommerce.Views {
    public partial class Produto : ContentView {

        private DataTemplate CriarTemplateSubCategoria() {
            return new DataTemplate(() => {
                var grid = new Grid {
                    RowSpacing = 0,
                    Padding = new Thickness(5, 0, 0, 0)
                };
                // Row 0 (70) holds both the image and the frame; row 1 (30) holds the label. With
                // one 70-wide column, each tile is 70 by 100.
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(70) });
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(30) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(70) });

                var imagem = new CachedImage {
                    DownsampleHeight = 200,
                    DownsampleWidth = 200,
                    CacheDuration = TimeSpan.FromDays(1),
                    RetryCount = 3,
                    Aspect = Aspect.AspectFit
                };
                imagem.SetBinding(CachedImage.SourceProperty, "urlFoto");

                var pilha = new StackLayout { Padding = new Thickness(5) };
                pilha.Children.Add(imagem);
                // The image is added before the frame, so the frame sits on top in the same cell
                // and takes the taps.
                grid.Children.Add(pilha);

                var moldura = new Frame {
                    IsClippedToBounds = true,
                    HasShadow = false,
                    BorderColor = Color.LightGray,
                    BackgroundColor = Color.Transparent,
                    Padding = new Thickness(0),
                    CornerRadius = 10
                };
                Grid.SetRow(moldura, 0);

                var toque = new TapGestureRecognizer();
                toque.Tapped += TapGestureRecognizer_Tapped;
                // Inside the template the BindingContext is the subcategory item, so the command
                // is reached through pageProduto's BindingContext instead.
                toque.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.ClicouSubSecaoCommand", source: pageProduto));
                // Expander_Tapped reads this parameter back and compares it, as an int, with the
                // first subcategory's code.
                toque.SetBinding(TapGestureRecognizer.CommandParameterProperty, "cdEcomSubCategoria");
                // Expander_Tapped reads GestureRecognizers[0], so this recognizer must stay the
                // frame's first.
                moldura.GestureRecognizers.Add(toque);
                grid.Children.Add(moldura);

                var nome = new Label {
                    FontSize = 12,
                    LineBreakMode = LineBreakMode.TailTruncation,
                    MaxLines = 2,
                    TextColor = Color.Black,
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalOptions = LayoutOptions.Start,
                    Padding = new Thickness(0)
                };
                Grid.SetRow(nome, 1);
                nome.SetBinding(Label.TextProperty, "nmSubCategoria");
                grid.Children.Add(nome);

                return grid;
            });
        }

        private void TapGestureRecognizer_Tapped_Rasterizar(object sender, EventArgs e) {
            // Takes child 1 of pageProduto's root Grid; the as-cast passes null when that child is
            // not a Frame.
            App.RasterizarTela(((Grid)pageProduto.Content).Children[1] as Frame);
        }
    }
}
