/*
 * Builds in code the item template for the club banners. Each item shows the image from its
 * urlFoto property, and tapping that image runs the banner command on the page's view model,
 * passing the tapped item.
 */
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace eCommerce.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TabClube : ContentView
    {
        private DataTemplate CreateBannerTemplate()
        {
            return new DataTemplate(() =>
            {
                var image = new Image
                {
                    Aspect = Aspect.Fill,
                    HeightRequest = 200,
                    WidthRequest = 400
                };
                // The path is resolved against each item rather than the view model, so every
                // banner item needs a urlFoto property.
                image.SetBinding(Image.SourceProperty, "urlFoto");

                var tap = new TapGestureRecognizer();
                // An item template's own context is the item, so the binding goes through
                // pageTabClub's BindingContext to reach ClicouBannerCommand.
                tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.ClicouBannerCommand", source: pageTabClub));
                // The path "." passes the whole bound item as the command argument.
                tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
                image.GestureRecognizers.Add(tap);

                var grid = new Grid();
                grid.Children.Add(image);

                var stack = new StackLayout();
                stack.Children.Add(grid);
                return stack;
            });
        }
    }
}
