/*
 * Builds the points page in code: a balance header, three option cards (statement, an expandable
 * share form, my gifts) and a horizontal list of gift groups. The balance, form fields, visibility
 * and commands come from bindings, so a view model must be set as BindingContext. Shared helpers
 * build the cards, option rows and icons from application resources.
 */
using eCommerce.Behaviors;
using eCommerce.Converters;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using Expander = Xamarin.CommunityToolkit.UI.Views.Expander;

namespace eCommerce.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Clube : ContentPage
    {
        private void InitializeComponent()
        {
            INameScope nameScope = NameScope.GetNameScope(this) ?? new NameScope();
            NameScope.SetNameScope(this, nameScope);
            nameScope.RegisterName("pageClube", this);
            if (StyleId == null)
                StyleId = "pageClube";
            pageClube = this;

            Resources = new ResourceDictionary();
            Resources.Add("caseConverter", new StringCaseConverter());
            Visual = VisualMarker.Material;
            Title = Recurso<string>("TxtPontos");

            var pagina = new ScrollView { BackgroundColor = Color.White };
            var conteudo = new StackLayout { Padding = new Thickness(0, 10, 0, 10), Spacing = 0 };

            var carregando = new ActivityIndicator
            {
                Color = Recurso<Color>("CorFundo"),
                HeightRequest = 30,
                WidthRequest = 30,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            };
            carregando.SetBinding(ActivityIndicator.IsRunningProperty, "IsBusy");
            carregando.SetBinding(VisualElement.IsVisibleProperty, "IsBusy");
            conteudo.Children.Add(carregando);

            conteudo.Children.Add(new Image
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                BackgroundColor = Color.Transparent,
                HeightRequest = 100,
                WidthRequest = 100,
                Source = Recurso<string>("ImagePontos")
            });

            var saldoSpan = new Span();
            saldoSpan.SetBinding(Span.TextProperty, "QtSaldo");
            conteudo.Children.Add(new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                HorizontalTextAlignment = TextAlignment.Center,
                FormattedText = new FormattedString
                {
                    Spans =
                    {
                        new Span { Text = "Você possui " },
                        saldoSpan,
                        new Span { Text = " " },
                        new Span { Text = Recurso<string>("TxtPontosLower") }
                    }
                }
            });

            conteudo.Children.Add(new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Body, typeof(Label)),
                LineBreakMode = LineBreakMode.WordWrap,
                HorizontalTextAlignment = TextAlignment.Center,
                Padding = new Thickness(10, 10, 10, 20),
                FormattedText = new FormattedString
                {
                    Spans =
                    {
                        new Span { Text = "Continue comprando e acumule " },
                        new Span { Text = Recurso<string>("TxtPontosLower") },
                        new Span { Text = " para trocar pelos nossos brindes." }
                    }
                }
            });

            var opcoes = new StackLayout { Padding = new Thickness(15, 0, 15, 0), Spacing = 15 };

            var extrato = NovoCartao();
            var extratoTap = new TapGestureRecognizer();
            extratoTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.ExtratoCommand", source: this));
            extrato.GestureRecognizers.Add(extratoTap);
            extrato.Content = NovaLinhaOpcao("\uE920", "Extrato", new Image { Source = Icone("\uE91E") });
            opcoes.Children.Add(extrato);

            var compartilharCartao = NovoCartao();
            var compartilhar = new Expander();
            compartilhar.SetBinding(Expander.IsExpandedProperty, "CompartilharIsExpanded");
            var setaCompartilhar = new Image { HorizontalOptions = LayoutOptions.Center, Source = Icone("\uE91E") };
            setaCompartilhar.Triggers.Add(new DataTrigger(typeof(Image))
            {
                Binding = new Binding("IsExpanded", source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(Expander))),
                Value = "True",
                Setters = { new Setter { Property = Image.SourceProperty, Value = Icone("\uE91A") } }
            });
            compartilhar.Header = NovaLinhaOpcao("\uE908", "Compartilhar", setaCompartilhar);

            var compartilharConteudo = new StackLayout { Padding = new Thickness(0, 10, 0, 0) };

            var destinatario = new Label
            {
                TextColor = Color.Black,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                Padding = new Thickness(0, 0, 0, 10),
                HorizontalTextAlignment = TextAlignment.Center
            };
            destinatario.SetBinding(Label.TextProperty, "NomeClienteDestino");
            destinatario.SetBinding(VisualElement.IsVisibleProperty, "Pontos.Panel.IsVisible");
            compartilharConteudo.Children.Add(destinatario);

            var formulario = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Auto }
                },
                RowDefinitions = { new RowDefinition { Height = new GridLength(60) } }
            };
            var campos = new StackLayout();
            Grid.SetColumn(campos, 0);

            var cpfPainel = new StackLayout { Spacing = 0 };
            cpfPainel.SetBinding(VisualElement.IsVisibleProperty, "CPFDestino.Panel.IsVisible");
            var cpfDestino = new Entry
            {
                Placeholder = "CPF/CNPJ do destinatário",
                Keyboard = Keyboard.Numeric,
                MaxLength = 18,
                FontSize = 14,
                ReturnType = ReturnType.Next
            };
            cpfDestino.SetBinding(Entry.TextProperty, "CPFDestino.Entry.Text");
            cpfDestino.SetBinding(Entry.ReturnCommandProperty, "NextCommand");
            cpfDestino.Behaviors.Add(new FormataCPFCNPJ());
            cpfPainel.Children.Add(cpfDestino);
            var cpfErro = new Label { TextColor = Color.Red, Padding = new Thickness(0, 0, 0, 20) };
            cpfErro.SetBinding(VisualElement.IsVisibleProperty, "CPFDestino.ErrorMsg.IsVisible");
            cpfErro.SetBinding(Label.TextProperty, "CPFDestino.ErrorMsg.Text");
            cpfPainel.Children.Add(cpfErro);
            campos.Children.Add(cpfPainel);

            var pontosPainel = new StackLayout { Spacing = 0 };
            pontosPainel.SetBinding(VisualElement.IsVisibleProperty, "Pontos.Panel.IsVisible");
            var quantidade = new Entry
            {
                Placeholder = "Quantidade",
                Keyboard = Keyboard.Numeric,
                FontSize = 14,
                ReturnType = ReturnType.Next
            };
            quantidade.SetBinding(Entry.TextProperty, "Pontos.Entry.Text");
            quantidade.SetBinding(Entry.ReturnCommandProperty, "NextCommand");
            pontosPainel.Children.Add(quantidade);
            var pontosErro = new Label { TextColor = Color.Red };
            pontosErro.SetBinding(VisualElement.IsVisibleProperty, "Pontos.ErrorMsg.IsVisible");
            pontosErro.SetBinding(Label.TextProperty, "Pontos.ErrorMsg.Text");
            pontosPainel.Children.Add(pontosErro);
            campos.Children.Add(pontosPainel);
            formulario.Children.Add(campos);

            var avancar = new Button { Padding = new Thickness(0) };
            Grid.SetColumn(avancar, 1);
            avancar.SetBinding(Button.TextProperty, "TextoBotao");
            avancar.SetBinding(Button.CommandProperty, "NextCommand");
            formulario.Children.Add(avancar);
            compartilharConteudo.Children.Add(formulario);

            var cinza = Color.FromHex("#555555");
            var separador = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(0, 10, 0, 5)
            };
            separador.SetBinding(VisualElement.IsVisibleProperty, "CPFDestino.Panel.IsVisible");
            separador.Children.Add(new BoxView
            {
                BackgroundColor = cinza,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                HeightRequest = 1
            });
            separador.Children.Add(new Label
            {
                Text = "ou",
                TextColor = cinza,
                HorizontalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label))
            });
            separador.Children.Add(new BoxView
            {
                BackgroundColor = cinza,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                HeightRequest = 1
            });
            compartilharConteudo.Children.Add(separador);

            var qrCodePainel = new StackLayout { Spacing = 0 };
            qrCodePainel.SetBinding(VisualElement.IsVisibleProperty, "CPFDestino.Panel.IsVisible");
            var lerQrCode = new Button { Text = "LER QR CODE" };
            lerQrCode.SetBinding(Button.CommandProperty, "QrCodeCommand");
            qrCodePainel.Children.Add(lerQrCode);
            compartilharConteudo.Children.Add(qrCodePainel);

            compartilhar.Content = compartilharConteudo;
            compartilharCartao.Content = compartilhar;
            opcoes.Children.Add(compartilharCartao);

            var meusBrindes = NovoCartao();
            var meusBrindesTap = new TapGestureRecognizer();
            meusBrindesTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.MeusBrindesCommand", source: this));
            meusBrindes.GestureRecognizers.Add(meusBrindesTap);
            meusBrindes.Content = NovaLinhaOpcao("\uE906", "Meus brindes", new Image { HorizontalOptions = LayoutOptions.Center, Source = Icone("\uE91E") });
            opcoes.Children.Add(meusBrindes);
            conteudo.Children.Add(opcoes);

            var trocar = new Grid { Padding = new Thickness(15, 10, 15, 10) };
            trocar.Children.Add(new Label
            {
                Text = "Trocar",
                TextColor = Color.Black,
                FontSize = 18,
                HorizontalTextAlignment = TextAlignment.Start,
                HorizontalOptions = LayoutOptions.Start
            });
            var verTodas = new Label
            {
                Text = "Ver todas",
                FontSize = 14,
                HorizontalTextAlignment = TextAlignment.End,
                HorizontalOptions = LayoutOptions.End
            };
            var verTodasTap = new TapGestureRecognizer();
            verTodasTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.VerBrindesCommand", source: this));
            verTodasTap.CommandParameter = 0;
            verTodas.GestureRecognizers.Add(verTodasTap);
            trocar.Children.Add(verTodas);
            conteudo.Children.Add(trocar);

            var gruposScroll = new ScrollView
            {
                Orientation = ScrollOrientation.Horizontal,
                HorizontalScrollBarVisibility = ScrollBarVisibility.Never
            };
            var grupos = new StackLayout
            {
                Padding = new Thickness(10, 0, 10, 0),
                Orientation = StackOrientation.Horizontal,
                Spacing = 0
            };
            grupos.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("BindingContext.ListaGruposBrindes", BindingMode.TwoWay, source: this));
            var grupoTemplate = new DataTemplate();
            var grupoTemplateLoader = new GrupoBrindeTemplateLoader
            {
                parentValues = new object[] { grupoTemplate, grupos, gruposScroll, conteudo, pagina, this },
                root = this
            };
            ((IDataTemplate)grupoTemplate).LoadTemplate = grupoTemplateLoader.LoadDataTemplate;
            BindableLayout.SetItemTemplate(grupos, grupoTemplate);
            gruposScroll.Content = grupos;
            conteudo.Children.Add(gruposScroll);

            pagina.Content = conteudo;
            Content = pagina;
        }

        /// <summary>
        /// A missing key or a value of another type throws while the page is being built.
        /// </summary>
        private static T Recurso<T>(string chave) => (T)Application.Current.Resources[chave];

        private static FontImageSource Icone(string glyph) => new FontImageSource
        {
            FontFamily = "Solidcon",
            Glyph = glyph,
            Color = Recurso<Color>("CorFundo")
        };

        private static Frame NovoCartao() => new Frame
        {
            IsClippedToBounds = true,
            HasShadow = false,
            BorderColor = Color.LightGray,
            Padding = new Thickness(20),
            CornerRadius = 0
        };

        /// <summary>
        /// The caller supplies the arrow image, so the share row can swap its glyph while expanded.
        /// </summary>
        private static Grid NovaLinhaOpcao(string icone, string texto, Image seta)
        {
            var linha = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(20) },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = new GridLength(15) }
                }
            };

            var imagem = new Image { Source = Icone(icone) };
            Grid.SetColumn(imagem, 0);
            linha.Children.Add(imagem);

            var titulo = new Label
            {
                Text = texto,
                Padding = new Thickness(10, 0, 10, 0),
                TextColor = Color.Black,
                FontSize = 14
            };
            Grid.SetColumn(titulo, 1);
            linha.Children.Add(titulo);

            Grid.SetColumn(seta, 2);
            linha.Children.Add(seta);
            return linha;
        }
    }
}
