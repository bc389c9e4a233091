/*
 * Builds the item template for the page's payment-method list: each item is a padded grid holding
 * a rounded, light-gray-bordered frame with a 50×50 image beside two stacked labels. Bindings on
 * UrlImagem, NomeCliente and NomeExibicao fill the controls. When CdFormaPagamento equals "-999",
 * triggers restyle the text.
 */
using Model;
using Util;
using Plugin.LatestVersion;
using Plugin.LatestVersion.Abstractions;
using Xamarin.CommunityToolkit.Extensions;
using eCommerce.Views.Componentes;
using eCommerce.Views;
using System.Net.Http.Headers;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.CommunityToolkit.Behaviors;

namespace eCommerce.Views
{
	public partial class Agendamento : ContentPage
	{
		private DataTemplate CriarTemplateFormaPagamento()
		{
			// The factory runs once for every item the template renders, so each item gets its own
			// controls, bound to that item's BindingContext.
			return new DataTemplate(() =>
			{
				var grid = new Grid { Padding = new Thickness(5) };

				var frame = new Frame
				{
					IsClippedToBounds = true,
					HasShadow = false,
					BorderColor = Color.LightGray,
					Padding = new Thickness(20, 10, 20, 10),
					CornerRadius = 10
				};

				var stackPrincipal = new StackLayout { Orientation = StackOrientation.Horizontal };

				var imagem = new Image
				{
					VerticalOptions = LayoutOptions.Center,
					HorizontalOptions = LayoutOptions.Center,
					HeightRequest = 50,
					WidthRequest = 50
				};
				imagem.SetBinding(Image.SourceProperty, "UrlImagem");
				stackPrincipal.Children.Add(imagem);

				var stackTextos = new StackLayout
				{
					VerticalOptions = LayoutOptions.Center,
					Padding = new Thickness(10, 0, 10, 0),
					Spacing = 0
				};
				Grid.SetColumn(stackTextos, 1);

				var lblNomeCliente = new Label();
				lblNomeCliente.SetBinding(Label.TextProperty, "NomeCliente");
				lblNomeCliente.FontSize = 16;
				lblNomeCliente.TextColor = Color.Black;
				// While the item's CdFormaPagamento equals "-999", this hides the client-name
				// label; the setter is undone if the value stops matching.
				var triggerNomeCliente = new DataTrigger(typeof(Label))
				{
					Binding = new Binding("CdFormaPagamento"),
					Value = "-999"
				};
				triggerNomeCliente.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = false });
				lblNomeCliente.Triggers.Add(triggerNomeCliente);
				stackTextos.Children.Add(lblNomeCliente);

				var lblNomeExibicao = new Label();
				lblNomeExibicao.FontSize = 12;
				lblNomeExibicao.SetBinding(Label.TextProperty, "NomeExibicao");
				lblNomeExibicao.TextColor = Color.Black;
				var triggerNomeExibicao = new DataTrigger(typeof(Label))
				{
					Binding = new Binding("CdFormaPagamento"),
					Value = "-999"
				};
				// For the same "-999" case the display name grows from 12 to 20, taking the space
				// left by the hidden client name.
				triggerNomeExibicao.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = 20d });
				lblNomeExibicao.Triggers.Add(triggerNomeExibicao);
				stackTextos.Children.Add(lblNomeExibicao);

				stackPrincipal.Children.Add(stackTextos);
				frame.Content = stackPrincipal;
				grid.Children.Add(frame);

				return grid;
			});
		}
	}
}
