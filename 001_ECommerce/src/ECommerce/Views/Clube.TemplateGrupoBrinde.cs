/*
 * Builds, in code, a card template for one gift group inside a list on the Clube page. Each card
 * shows a photo with the group name and points laid over it, plus a "Trocar" button. Values come
 * from the item's own binding context, while commands bind through the page element named
 * pageClube. Tapping the card or the button runs the same page command with the same parameter.
 * FindResource supplies the button colors from the page or the application resources.
 */
#pragma warning disable XW0003 // Invalid x:Name value
#pragma warning disable XW0007 // Invalid path in a binding
#pragma warning disable XW0032 // Invalid Binding Path
#pragma warning disable XW0033 // Invalid Binding Path Case
#pragma warning disable XW0014 // Invalid use of x:String
#pragma warning disable XW0023 // Invalid Bindable property
#pragma warning disable XW0026 // Binding to a Clr event
#pragma warning disable XW0027 // Invalid type usage
#pragma warning disable XW0028 // Invalid staticresource key
#pragma warning disable XW0030 // Namespace not found
#pragma warning disable XW0009 // Invalid resource key
#pragma warning disable XW0020 // Invalid TargetType
#pragma warning disable XW0010 // Resource not found
#pragma warning disable XW0017 // Property doesn't exist
#pragma warning disable XW0011 // Method not found
#pragma warning disable XW0022 // Xml namespace is Library specific
#pragma warning disable XW0025 // Invalid binding source
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace eCommerce.Views {
    
    
    public partial class Clube : ContentPage {
        
        /// <summary>
        /// Bindings created without a source, such as UrlFoto, NmGrupo, TxPontos and CdBrindeGrupo,
        /// resolve against the list item each card is bound to.
        /// </summary>
        private object LoadTemplate() {
            // The page is used as the binding source so the command comes from the page's view
            // model rather than from the item.
            object pageClube = this.FindByName("pageClube");

            var tapGestureRecognizer = new TapGestureRecognizer();
            // The path starts at BindingContext because it is resolved on the page element, not on
            // the item.
            tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.VerBrindesCommand", source: pageClube));
            tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("CdBrindeGrupo"));

            var image = new Image {
                Aspect = Aspect.Fill,
                HeightRequest = 120d,
                WidthRequest = 200d
            };
            // The image spans both rows, so the text and the button are drawn on top of it.
            Grid.SetRowSpan(image, 2);
            image.SetBinding(Image.SourceProperty, new Binding("UrlFoto"));

            var nameLabel = new Label {
                TextColor = new Color(1, 1, 1, 1),
                FontSize = 20d
            };
            nameLabel.SetBinding(Label.TextProperty, new Binding("NmGrupo"));

            var pointsLabel = new Label {
                TextColor = new Color(1, 1, 1, 1),
                FontSize = 14d
            };
            pointsLabel.SetBinding(Label.TextProperty, new Binding("TxPontos"));

            var textLayout = new StackLayout {
                Padding = new Thickness(10)
            };
            Grid.SetRow(textLayout, 0);
            textLayout.Children.Add(nameLabel);
            textLayout.Children.Add(pointsLabel);

            // These bindings repeat the tap gesture bindings, so pressing the button and tapping
            // the card do the same thing.
            var button = new Button {
                Text = "Trocar",
                FontSize = 12d,
                BackgroundColor = (Color)FindResource("CorLetra"),
                TextColor = (Color)FindResource("CorFundo"),
                HeightRequest = 30d
            };
            button.SetBinding(Button.CommandProperty, new Binding("BindingContext.VerBrindesCommand", source: pageClube));
            button.SetBinding(Button.CommandParameterProperty, new Binding("CdBrindeGrupo"));

            var buttonLayout = new StackLayout {
                Padding = new Thickness(20, 0, 20, 0)
            };
            Grid.SetRow(buttonLayout, 1);
            buttonLayout.Children.Add(button);

            var grid = new Grid();
            // In "*,40", the second row is a fixed 40 units for the 30-unit button, and the first
            // row takes whatever height remains.
            grid.SetValue(Grid.RowDefinitionsProperty, new RowDefinitionCollectionTypeConverter().ConvertFromInvariantString("*,40"));
            grid.Children.Add(image);
            grid.Children.Add(textLayout);
            grid.Children.Add(buttonLayout);

            // IsClippedToBounds with a corner radius of 10 trims the image to the rounded border.
            var frame = new Frame {
                IsClippedToBounds = true,
                HasShadow = false,
                BorderColor = Color.LightGray,
                Padding = new Thickness(0),
                CornerRadius = 10f,
                Content = grid
            };
            // The recognizer sits on the frame, so a tap anywhere on the card fires the command.
            frame.GestureRecognizers.Add(tapGestureRecognizer);

            var root = new StackLayout {
                Padding = new Thickness(5, 0, 5, 0)
            };
            root.Children.Add(frame);
            return root;
        }

        /// <summary>
        /// Looks in the page's resource dictionary first and then in the application's, so a
        /// page-level entry overrides an application entry with the same key.
        /// </summary>
        private object FindResource(string key) {
            if (Resources.TryGetValue(key, out object value))
                return value;
            return Application.Current.Resources[key];
        }
    }
}
