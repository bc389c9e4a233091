/*
 * Builds the cart page in code, binding its item list, freight and points bars, totals grid and
 * continue button to view-model properties.
 */
using eCommerce.Converters;
using FFImageLoading.Forms;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace eCommerce.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Carrinho : ContentPage
    {
        private void InitializeComponent()
        {
            Resources = new ResourceDictionary
            {
                { "IsNullOrWhiteSpace", new StringIsNullOrWhiteSpaceToBoolConverter() }
            };
            Visual = VisualMarker.Material;
            Title = "Carrinho";
            pageCarrinho = this;

            var limparCarrinhoItem = new ToolbarItem
            {
                Order = ToolbarItemOrder.Primary,
                Priority = 0
            };
            limparCarrinhoItem.SetBinding(MenuItem.CommandProperty, "LimparCarrinhoCommand");
            limparCarrinhoItem.IconImageSource = new FontImageSource
            {
                FontFamily = "Solidcon",
                Glyph = "\uE90E",
                Color = (Color)Application.Current.Resources["CorLetra"],
                Size = 25
            };
            ToolbarItems.Add(limparCarrinhoItem);

            var listaItens = new ListView
            {
                HasUnevenRows = true,
                SeparatorVisibility = SeparatorVisibility.None,
                SelectionMode = ListViewSelectionMode.None,
                ItemTemplate = new DataTemplate(new ItemTemplateLoader { root = this }.LoadDataTemplate)
            };
            listaItens.SetBinding(ListView.ItemsSourceProperty, "Carrinho.Itens", BindingMode.TwoWay);

            // Frete
            progressFrete = new ProgressBar
            {
                ProgressColor = Color.Red,
                BackgroundColor = Color.FromHex("#ABABAB"),
                HeightRequest = 5,
                WidthRequest = 140,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            };
            progressFrete.SetBinding(ProgressBar.ProgressProperty, "Carrinho.PrParaFreteGratis");
            var freteCompletoTrigger = new Trigger(typeof(ProgressBar))
            {
                Property = ProgressBar.ProgressProperty,
                Value = "1"
            };
            freteCompletoTrigger.Setters.Add(new Setter { Property = ProgressBar.ProgressColorProperty, Value = Color.FromHex("#27AA1B") });
            progressFrete.Triggers.Add(freteCompletoTrigger);

            var labelValorFrete = new Label
            {
                FontSize = 10,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Start
            };
            labelValorFrete.SetBinding(Label.TextProperty, "Carrinho.VlFrete", stringFormat: "Valor frete: {0:C2}");
            var freteZeroTrigger = new DataTrigger(typeof(Label))
            {
                Binding = new Binding("Carrinho.VlFrete"),
                Value = "0"
            };
            freteZeroTrigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = false });
            labelValorFrete.Triggers.Add(freteZeroTrigger);
            var freteAtingidoTrigger = new DataTrigger(typeof(Label))
            {
                Binding = new Binding("Progress", source: progressFrete),
                Value = "1"
            };
            freteAtingidoTrigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = false });
            labelValorFrete.Triggers.Add(freteAtingidoTrigger);

            var imagemFrete = new Image
            {
                Aspect = Aspect.AspectFit,
                BackgroundColor = Color.Transparent,
                HeightRequest = 15,
                WidthRequest = 20,
                Source = new FontImageSource
                {
                    FontFamily = "Solidcon",
                    Glyph = "\uE91B",
                    Color = Color.Red
                }
            };
            var imagemFreteTrigger = new DataTrigger(typeof(Image))
            {
                Binding = new Binding("Progress", source: progressFrete),
                Value = "1"
            };
            imagemFreteTrigger.Setters.Add(new Setter
            {
                Property = Image.SourceProperty,
                Value = new FontImageSource
                {
                    FontFamily = "Solidcon",
                    Glyph = "\uE91B",
                    Color = Color.FromHex("#27AA1B")
                }
            });
            imagemFrete.Triggers.Add(imagemFreteTrigger);

            var labelTextoFrete = new Label
            {
                FontSize = 10,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Start
            };
            labelTextoFrete.SetBinding(Label.TextProperty, "TextoFrete");

            layoutFrete = new StackLayout
            {
                IsVisible = false,
                Padding = 0,
                Spacing = 0,
                Children =
                {
                    labelValorFrete,
                    new StackLayout
                    {
                        Orientation = StackOrientation.Horizontal,
                        Children =
                        {
                            new StackLayout
                            {
                                HeightRequest = 5,
                                VerticalOptions = LayoutOptions.Center,
                                Children = { progressFrete }
                            },
                            imagemFrete
                        }
                    },
                    labelTextoFrete
                }
            };

            // Pontos
            progressPontos = new ProgressBar
            {
                ProgressColor = Color.Red,
                BackgroundColor = Color.FromHex("#ABABAB"),
                HeightRequest = 5,
                WidthRequest = 140,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            };
            progressPontos.SetBinding(ProgressBar.ProgressProperty, "Carrinho.PrParaProximoPonto");

            var imagemPontos = new ImageButton
            {
                Aspect = Aspect.AspectFit,
                Source = (string)Application.Current.Resources["ImagePontos"],
                BackgroundColor = Color.Transparent,
                HeightRequest = 15,
                WidthRequest = 20
            };

            var labelQtPontos = new Label
            {
                FontSize = 12,
                HorizontalTextAlignment = TextAlignment.Start,
                TextColor = Color.Black,
                VerticalTextAlignment = TextAlignment.Start
            };
            labelQtPontos.SetBinding(Label.TextProperty, "Carrinho.QtPontos");

            var spanValorFalta = new Span { TextColor = Color.Black };
            spanValorFalta.SetBinding(Span.TextProperty, "Carrinho.VlFaltaProximoPonto", stringFormat: "{0:C2}");
            var labelFalta = new Label
            {
                FontSize = 10,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Start,
                FormattedText = new FormattedString
                {
                    Spans =
                    {
                        new Span { Text = "Falta " },
                        spanValorFalta,
                        new Span { Text = " para " }
                    }
                }
            };

            var labelQtPontosProximo = new Label
            {
                FontSize = 12,
                HorizontalTextAlignment = TextAlignment.End,
                TextColor = Color.Black,
                VerticalTextAlignment = TextAlignment.Start
            };
            labelQtPontosProximo.SetBinding(Label.TextProperty, "Carrinho.QtPontosProximo");

            layoutPontos = new StackLayout
            {
                IsVisible = false,
                Padding = 0,
                Spacing = 0,
                Children =
                {
                    new StackLayout
                    {
                        Orientation = StackOrientation.Horizontal,
                        Padding = 0,
                        Children =
                        {
                            new StackLayout
                            {
                                HeightRequest = 5,
                                VerticalOptions = LayoutOptions.Center,
                                Children = { progressPontos }
                            },
                            imagemPontos
                        }
                    },
                    new StackLayout
                    {
                        Orientation = StackOrientation.Horizontal,
                        Padding = 0,
                        Spacing = 20,
                        Children = { labelQtPontos, labelFalta, labelQtPontosProximo }
                    }
                }
            };

            var layoutFretePontos = new StackLayout
            {
                Padding = 0,
                Spacing = 0,
                VerticalOptions = LayoutOptions.Center,
                Children = { layoutFrete, layoutPontos }
            };

            var divisor = new BoxView
            {
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.Center,
                WidthRequest = 1,
                Color = Color.LightGray
            };

            // Totais
            var labelValor = new Label
            {
                TextColor = Color.Black,
                FontSize = 14,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.End
            };
            labelValor.SetBinding(Label.TextProperty, "Carrinho.Valor", stringFormat: "{0:C2}");

            var labelDescontos = new Label
            {
                TextColor = Color.Black,
                FontSize = 14,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.End
            };
            labelDescontos.SetBinding(Label.TextProperty, "Carrinho.VlTotalDescontos", stringFormat: "{0:C2}");

            var labelFrete = new Label
            {
                TextColor = Color.Black,
                FontSize = 14,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.End
            };
            labelFrete.SetBinding(Label.TextProperty, "Carrinho.VlFrete", stringFormat: "{0:C2}");
            var freteGratisTrigger = new DataTrigger(typeof(Label))
            {
                Binding = new Binding("Carrinho.VlFrete"),
                Value = "0"
            };
            freteGratisTrigger.Setters.Add(new Setter { Property = Label.TextProperty, Value = "Grátis" });
            labelFrete.Triggers.Add(freteGratisTrigger);
            var fretePagoTrigger = new DataTrigger(typeof(Label))
            {
                Binding = new Binding("Carrinho.FreteGratis"),
                Value = "false"
            };
            fretePagoTrigger.Setters.Add(new Setter { Property = Label.TextProperty, Value = new Binding("Carrinho.VlFrete", stringFormat: "{0:C2}") });
            labelFrete.Triggers.Add(fretePagoTrigger);

            var labelTotal = new Label
            {
                FontAttributes = FontAttributes.Bold,
                TextColor = Color.Black,
                FontSize = 14,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.End
            };
            labelTotal.SetBinding(Label.TextProperty, "Carrinho.VlTotal", stringFormat: "{0:C2}");

            var gridTotais = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = 20 },
                    new RowDefinition { Height = 20 },
                    new RowDefinition { Height = 20 },
                    new RowDefinition { Height = 20 }
                },
                RowSpacing = 0,
                Padding = new Thickness(5, 0, 0, 0)
            };
            gridTotais.Children.Add(new BoxView { HeightRequest = 1, VerticalOptions = LayoutOptions.End, BackgroundColor = Color.LightGray }, 0, 0);
            gridTotais.Children.Add(new Label
            {
                Text = "Produtos:",
                FontSize = 14,
                TextColor = Color.Black,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Start
            }, 0, 0);
            gridTotais.Children.Add(labelValor, 0, 0);
            gridTotais.Children.Add(new BoxView { HeightRequest = 1, VerticalOptions = LayoutOptions.End, BackgroundColor = Color.LightGray }, 0, 1);
            gridTotais.Children.Add(new Label
            {
                Text = "Descontos:",
                FontSize = 14,
                TextColor = Color.Black,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Start
            }, 0, 1);
            gridTotais.Children.Add(labelDescontos, 0, 1);
            gridTotais.Children.Add(new BoxView { HeightRequest = 1, VerticalOptions = LayoutOptions.End, BackgroundColor = Color.LightGray }, 0, 2);
            gridTotais.Children.Add(new Label
            {
                Text = "Frete:",
                FontSize = 14,
                TextColor = Color.Black,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Start
            }, 0, 2);
            gridTotais.Children.Add(labelFrete, 0, 2);
            gridTotais.Children.Add(new Label
            {
                Text = "Total:",
                FontAttributes = FontAttributes.Bold,
                FontSize = 14,
                TextColor = Color.Black,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Start
            }, 0, 3);
            gridTotais.Children.Add(labelTotal, 0, 3);

            var gridResumo = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = 1 },
                    new ColumnDefinition { Width = GridLength.Star }
                },
                RowDefinitions =
                {
                    new RowDefinition { Height = 70 }
                },
                Padding = new Thickness(0, 0, 0, 10)
            };
            gridResumo.Children.Add(layoutFretePontos, 0, 0);
            gridResumo.Children.Add(divisor, 1, 0);
            gridResumo.Children.Add(gridTotais, 2, 0);

            // Continuar
            var botaoContinuar = new Button
            {
                Text = "CONTINUAR",
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            botaoContinuar.SetBinding(Button.CommandProperty, "ContinuarCommand");
            var pedidoMinimoTrigger = new DataTrigger(typeof(Button))
            {
                Binding = new Binding("Carrinho.AtendeuValorMinimoDoPedido"),
                Value = "false"
            };
            pedidoMinimoTrigger.Setters.Add(new Setter { Property = Button.TextProperty, Value = new Binding("Carrinho.VlPedidoMinimo", stringFormat: "PEDIDO MÍNIMO {0:C2}") });
            pedidoMinimoTrigger.Setters.Add(new Setter { Property = VisualElement.IsEnabledProperty, Value = false });
            pedidoMinimoTrigger.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.FromHex("#555") });
            pedidoMinimoTrigger.Setters.Add(new Setter { Property = Button.TextColorProperty, Value = Color.Black });
            botaoContinuar.Triggers.Add(pedidoMinimoTrigger);

            var indicadorCarregando = new ActivityIndicator
            {
                Color = (Color)Application.Current.Resources["CorFundo"],
                HeightRequest = 30,
                WidthRequest = 30,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            };
            indicadorCarregando.SetBinding(ActivityIndicator.IsRunningProperty, "IsBusy");
            indicadorCarregando.SetBinding(VisualElement.IsVisibleProperty, "IsBusy");

            Content = new Grid
            {
                Children =
                {
                    new StackLayout
                    {
                        Padding = 0,
                        BackgroundColor = Color.White,
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        Children =
                        {
                            listaItens,
                            new BoxView { HeightRequest = 1, BackgroundColor = Color.LightGray },
                            new StackLayout
                            {
                                Padding = new Thickness(10, 0, 10, 10),
                                Children = { gridResumo, botaoContinuar }
                            }
                        }
                    },
                    indicadorCarregando
                }
            };
        }
    }
}
