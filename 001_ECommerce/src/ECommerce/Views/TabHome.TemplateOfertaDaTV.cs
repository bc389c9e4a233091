/*
 * Builds in code the card for one TV-offer product: a rounded frame around a five-row grid with
 * the photo, a cart-quantity badge and express-delivery icon, name and fraction text, the old and
 * promotional prices, and an add button. Data bindings resolve against the card's own
 * BindingContext, the product. The two commands are the exception: they are read from the
 * BindingContext of the element named "pageInicio", and each receives the product itself as its
 * parameter. Colours come from FindStaticResource, which checks this view's resources before the
 * application's.
 */
namespace eCommerce.Views
{
    using System;

    using Xamarin.Forms;
    using FFImageLoading.Forms;

    public partial class TabHome : ContentView
    {
		private object CreateOfertaDaTVItem()
		{
			var rootLayout = new StackLayout();
			// The page element found here is the source for both command bindings, so those
			// commands come from the page's context rather than the product.
			var pageInicio = FindByName("pageInicio");

			var cardFrame = new Frame
			{
				IsClippedToBounds = true,
				HasShadow = false,
				BorderColor = Color.LightGray,
				Padding = new Thickness(0d),
				CornerRadius = 10f,
				WidthRequest = 200d,
				HeightRequest = 350d
			};
			var tapGesture = new TapGestureRecognizer();
			tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.DetalhesDoProdutoCommand", source: pageInicio));
			// The path "." passes the card's whole BindingContext, the product, to the details
			// command.
			tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
			cardFrame.GestureRecognizers.Add(tapGesture);

			// Fixed rows total 140+75+15+35+40 = 305, and with 10 above and 10 below that is 325,
			// within the frame's 350 height request.
			var grid = new Grid
			{
				RowDefinitions =
				{
					new RowDefinition { Height = new GridLength(140d) },
					new RowDefinition { Height = new GridLength(75d) },
					new RowDefinition { Height = new GridLength(15d) },
					new RowDefinition { Height = new GridLength(35d) },
					new RowDefinition { Height = new GridLength(40d) }
				},
				Padding = new Thickness(20d, 10d, 20d, 10d)
			};

			var productImage = new CachedImage
			{
				CacheDuration = TimeSpan.FromDays(1),
				RetryCount = 3,
				WidthRequest = 150d,
				HeightRequest = 150d,
				Aspect = Aspect.AspectFit
			};
			Grid.SetRow(productImage, 0);
			productImage.SetBinding(CachedImage.SourceProperty, new Binding("UrlFoto"));
			// If the photo URL fails after the three retries, the image bound from UrlSemFoto is
			// shown instead.
			productImage.SetBinding(CachedImage.ErrorPlaceholderProperty, new Binding("UrlSemFoto"));
			grid.Children.Add(productImage);

			// No row is set on this layout, so it stays in row 0 and is drawn over the photo;
			// End/Start options pin the badge to the top right.
			var badgeLayout = new StackLayout();

			var badgeFrame = new Frame
			{
				IsClippedToBounds = true,
				HasShadow = false,
				BackgroundColor = Color.Green,
				HorizontalOptions = LayoutOptions.End,
				VerticalOptions = LayoutOptions.Start,
				Padding = new Thickness(3d),
				WidthRequest = 30d,
				HeightRequest = 30d,
				CornerRadius = 17f
			};
			// The badge is visible by default and hidden while the bound quantity matches "0", so
			// only items already in the cart show a count.
			var badgeTrigger = new DataTrigger(typeof(Frame))
			{
				Binding = new Binding("QtCarrinhoInteira", BindingMode.TwoWay),
				Value = "0"
			};
			badgeTrigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = false });
			badgeFrame.Triggers.Add(badgeTrigger);

			var quantityLabel = new Label
			{
				VerticalTextAlignment = TextAlignment.Center,
				FontSize = 14d,
				HorizontalTextAlignment = TextAlignment.Center
			};
			quantityLabel.SetBinding(Label.TextProperty, new Binding("QtCarrinhoInteira", BindingMode.TwoWay));
			quantityLabel.TextColor = (Color)FindStaticResource("CorLetra");
			badgeFrame.Content = quantityLabel;
			badgeLayout.Children.Add(badgeFrame);

			var expressImage = new Image
			{
				Aspect = Aspect.AspectFit,
				HorizontalOptions = LayoutOptions.End,
				VerticalOptions = LayoutOptions.StartAndExpand,
				HeightRequest = 30d,
				WidthRequest = 30d,
				BackgroundColor = Color.Transparent,
				IsVisible = false
			};
			// The icon is a glyph from the "Solidcon" icon font, tinted with the "CorFavorito"
			// resource colour.
			var expressIcon = new FontImageSource
			{
				FontFamily = "Solidcon",
				Glyph = "\ue94d",
				Color = (Color)FindStaticResource("CorFavorito")
			};
			expressImage.Source = expressIcon;
			// The icon starts hidden and appears only while inEntregaExpressa matches "true".
			var expressTrigger = new DataTrigger(typeof(Image))
			{
				Binding = new Binding("inEntregaExpressa"),
				Value = "true"
			};
			expressTrigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = true });
			expressImage.Triggers.Add(expressTrigger);
			badgeLayout.Children.Add(expressImage);
			grid.Children.Add(badgeLayout);

			var nameLayout = new StackLayout { Padding = new Thickness(0d), Spacing = 0d };
			Grid.SetRow(nameLayout, 1);
			var nameLabel = new Label
			{
				Padding = new Thickness(0d),
				FontSize = 16d,
				TextColor = Color.Black,
				VerticalTextAlignment = TextAlignment.Start,
				LineBreakMode = LineBreakMode.TailTruncation,
				MaxLines = 2
			};
			nameLabel.SetBinding(Label.TextProperty, new Binding("NmProduto"));
			nameLayout.Children.Add(nameLabel);

			// The negative top padding pulls the fraction text up toward the product name above
			// it.
			var fractionLabel = new Label
			{
				Padding = new Thickness(0d, -10d, 0d, 0d),
				FontSize = 12d,
				TextColor = Color.Gray,
				VerticalTextAlignment = TextAlignment.Start,
				LineBreakMode = LineBreakMode.WordWrap
			};
			fractionLabel.SetBinding(Label.TextProperty, new Binding("TxtFracionamento"));
			nameLayout.Children.Add(fractionLabel);
			grid.Children.Add(nameLayout);

			var originalPriceLabel = new Label
			{
				HorizontalTextAlignment = TextAlignment.Start,
				VerticalTextAlignment = TextAlignment.Start
			};
			Grid.SetRow(originalPriceLabel, 2);
			// The struck-through "De:" price is shown only while ExibeMenorPrecoDasFiliais is
			// true; the "Por:" price below has no visibility binding.
			originalPriceLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("ExibeMenorPrecoDasFiliais"));
			var originalPriceText = new FormattedString();
			var originalPrefixSpan = new Span { Text = "De: ", FontSize = 14d, TextColor = Color.Black };
			originalPriceText.Spans.Add(originalPrefixSpan);
			var originalPriceSpan = new Span { FontSize = 14d, TextColor = Color.Gray, TextDecorations = TextDecorations.Strikethrough };
			// "{0:C2}" formats the value as currency with two decimals in the current culture's
			// format.
			originalPriceSpan.SetBinding(Span.TextProperty, new Binding("PrecoComFator", stringFormat: "{0:C2}"));
			originalPriceText.Spans.Add(originalPriceSpan);
			originalPriceLabel.FormattedText = originalPriceText;
			grid.Children.Add(originalPriceLabel);

			var promoPriceLabel = new Label
			{
				HorizontalTextAlignment = TextAlignment.Start,
				VerticalTextAlignment = TextAlignment.Start
			};
			Grid.SetRow(promoPriceLabel, 3);
			var promoPriceText = new FormattedString();
			var promoPrefixSpan = new Span { Text = "Por: ", FontSize = 14d, TextColor = Color.Black };
			promoPriceText.Spans.Add(promoPrefixSpan);
			var promoPriceSpan = new Span { FontSize = 20d, TextColor = Color.Black };
			promoPriceSpan.SetBinding(Span.TextProperty, new Binding("PrecoPromocaoComFator", stringFormat: "{0:C2}"));
			promoPriceText.Spans.Add(promoPriceSpan);
			promoPriceLabel.FormattedText = promoPriceText;
			grid.Children.Add(promoPriceLabel);

			var addButton = new Button { Text = "ADICIONAR" };
			Grid.SetRow(addButton, 4);
			// As with the tap gesture, the command comes from the page's context and the parameter
			// is the product.
			addButton.SetBinding(Button.CommandProperty, new Binding("BindingContext.AdicionarProdutoCommand", source: pageInicio));
			addButton.SetBinding(Button.CommandParameterProperty, new Binding("."));
			addButton.IsEnabled = true;
			// The button starts enabled; this trigger disables it while
			// inPermiteAdicionarRemoverProduto matches "false".
			var addTrigger = new DataTrigger(typeof(Button))
			{
				Binding = new Binding("inPermiteAdicionarRemoverProduto", BindingMode.TwoWay),
				Value = "false"
			};
			addTrigger.Setters.Add(new Setter { Property = VisualElement.IsEnabledProperty, Value = false });
			addButton.Triggers.Add(addTrigger);
			grid.Children.Add(addButton);

			cardFrame.Content = grid;
			rootLayout.Children.Add(cardFrame);
			return rootLayout;
		}

		/// <summary>
		/// Returns the value stored under the key in this view's own Resources if present,
		/// otherwise the application-level value; callers cast the result to Color.
		/// </summary>
		private object FindStaticResource(string key)
		{
			if (Resources != null && Resources.TryGetValue(key, out var value))
				return value;
			// A key that is absent from both dictionaries is not handled here, so the application
			// dictionary's indexer decides the outcome, throwing rather than returning null.
			return Application.Current.Resources[key];
		}
    }
}
