/*
 * Builds the item template for a banner list on the home tab: each item shows a stretched 400 by
 * 200 image loaded from the item's urlFoto, and tapping it runs a command from the page's binding
 * context with the tapped item as its argument.
 */
using eCommerce.Views;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.CommunityToolkit.Helpers;
using Model;
using Xamarin.Essentials;
using Xamarin.Forms;
using System.Runtime.CompilerServices;

namespace eCommerce.Views
{
    public partial class TabHome : global::Xamarin.Forms.ContentView
    {
        private DataTemplate CreateBannerTemplate()
        {
            return new DataTemplate(() =>
            {
                var layout = new StackLayout();

                var image = new Image
                {
                    Aspect = Aspect.Fill,
                    HeightRequest = 200d,
                    WidthRequest = 400d
                };
                image.SetBinding(Image.SourceProperty, new Binding("urlFoto"));

                var tapGesture = new TapGestureRecognizer();
                // The command has to come from pageInicio's BindingContext, because each item's
                // own context is the banner item; the lookup runs once for each item created.
                tapGesture.SetBinding(TapGestureRecognizer.CommandProperty,
                    new Binding("BindingContext.ClicouBannerCommand", source: this.FindByName<BindableObject>("pageInicio")));
                // "." passes the whole banner item as the parameter.
                tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));

                image.GestureRecognizers.Add(tapGesture);
                layout.Children.Add(image);
                return layout;
            });
        }
    }
}
