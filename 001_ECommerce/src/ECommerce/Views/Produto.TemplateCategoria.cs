/*
 * Builds the item template for a category list, in which each category shows a rounded, cached
 * picture with its name beneath it and expands sideways to show its subcategories. The header grid
 * becomes the expander's tappable header, and the horizontal stack of subcategories becomes the
 * content that it reveals. Bindings tie the views to each item's urlFoto, nmCategoria,
 * SubCategorias and cdEcomCategoria.
 */
using FFImageLoading.Forms;
using Model;
using System;
using Util;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace eCommerce.Views
{
    public partial class Produto : ContentView
    {
        DataTemplate CriarTemplateCategoria()
        {
            // The factory lambda runs once for each item, so every category gets its own views and
            // handler subscription instead of sharing one set.
            return new DataTemplate(() =>
            {
                var gridCategoria = new Grid
                {
                    Padding = new Thickness(5, 0, 5, 0),
                    RowSpacing = 0
                };
                gridCategoria.RowDefinitions.Add(new RowDefinition { Height = 100 });
                gridCategoria.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                var gridCabecalho = new Grid
                {
                    RowSpacing = 0,
                    Padding = new Thickness(0)
                };
                // The header has an 80-unit row for the picture and a 50-unit row for the name, in
                // a single 80-wide column.
                gridCabecalho.RowDefinitions.Add(new RowDefinition { Height = 80 });
                gridCabecalho.RowDefinitions.Add(new RowDefinition { Height = 50 });
                gridCabecalho.ColumnDefinitions.Add(new ColumnDefinition { Width = 80 });

                // Images are downsampled to 200 by 200, kept in the cache for a day and retried up
                // to 3 times before the load is given up.
                var imagem = new CachedImage
                {
                    DownsampleHeight = 200,
                    DownsampleWidth = 200,
                    CacheDuration = TimeSpan.FromDays(1),
                    RetryCount = 3,
                    Aspect = Aspect.AspectFit
                };
                imagem.SetBinding(CachedImage.SourceProperty, "urlFoto");
                gridCabecalho.Children.Add(imagem);

                var moldura = new Frame
                {
                    IsClippedToBounds = true,
                    HasShadow = false,
                    BorderColor = Color.Black,
                    BackgroundColor = Color.Transparent,
                    Padding = new Thickness(0),
                    CornerRadius = 10
                };
                // The frame shares row 0 with the image and is added after it, so it draws on top
                // and its rounded black border surrounds the picture.
                Grid.SetRow(moldura, 0);
                gridCabecalho.Children.Add(moldura);

                // Names longer than two lines are cut off at the end.
                var lblNome = new Label
                {
                    FontSize = 12,
                    LineBreakMode = LineBreakMode.TailTruncation,
                    MaxLines = 2,
                    TextColor = Color.Black,
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalOptions = LayoutOptions.Start,
                    Padding = new Thickness(0)
                };
                Grid.SetRow(lblNome, 1);
                lblNome.SetBinding(Label.TextProperty, "nmCategoria");
                gridCabecalho.Children.Add(lblNome);

                var stackSubCategorias = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal
                };
                stackSubCategorias.SetBinding(BindableLayout.ItemsSourceProperty, "SubCategorias", BindingMode.TwoWay);
                // Each subcategory gets its view from the template that CriarTemplateSubCategoria
                // returns.
                BindableLayout.SetItemTemplate(stackSubCategorias, CriarTemplateSubCategoria());

                var expander = new Xamarin.CommunityToolkit.UI.Views.Expander
                {
                    Header = gridCabecalho,
                    Direction = Xamarin.CommunityToolkit.UI.Views.ExpandDirection.Right,
                    Content = stackSubCategorias
                };
                expander.Tapped += Expander_Tapped;
                // The item's cdEcomCategoria becomes the expander's command parameter, so each tap
                // carries the code of the category that was tapped.
                expander.SetBinding(Xamarin.CommunityToolkit.UI.Views.Expander.CommandParameterProperty, "cdEcomCategoria");

                gridCategoria.Children.Add(expander);

                return gridCategoria;
            });
        }
    }
}
