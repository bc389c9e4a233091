/*
 * Builds the checkout page's layout in code and binds its controls to view-model properties by
 * path.
 */
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using eCommerce.Converters;
using eCommerce.CustomRenderes;
using eCommerce.Views.Componentes;

namespace eCommerce.Views
{
    public partial class Agendamento : ContentPage
    {
        /// <summary>
        /// The busy indicator is added to the grid last, so it draws over the form.
        /// </summary>
        private void InitializeComponent()
        {
            var cinza = new Color(0.3333333432674408, 0.3333333432674408, 0.3333333432674408, 1d);

            pageAgendamento = this;

            var recursosConversores = new ResourceDictionary();
            recursosConversores.Add("IsNullOrWhiteSpace", new StringIsNullOrWhiteSpaceToBoolConverter());

            Visual = VisualMarker.Material;
            Title = "Agendamento";

            var templatePagamentoOnLine = new DataTemplate();
            ((IDataTemplate)templatePagamentoOnLine).LoadTemplate = new PagamentoOnLineTemplate { parentValues = new object[] { templatePagamentoOnLine, this }, root = this }.LoadDataTemplate;
            Resources.Add("PagamentoOnLine", templatePagamentoOnLine);

            var templatePagamentoNaEntrega = new DataTemplate();
            ((IDataTemplate)templatePagamentoNaEntrega).LoadTemplate = new PagamentoNaEntregaTemplate { parentValues = new object[] { templatePagamentoNaEntrega, this }, root = this }.LoadDataTemplate;
            Resources.Add("PagamentoNaEntrega", templatePagamentoNaEntrega);

            var templatePagamentoOnlinePix = new DataTemplate();
            ((IDataTemplate)templatePagamentoOnlinePix).LoadTemplate = new PagamentoOnlinePixTemplate { parentValues = new object[] { templatePagamentoOnlinePix, this }, root = this }.LoadDataTemplate;
            Resources.Add("PagamentoOnlinePix", templatePagamentoOnlinePix);

            Resources.Add(recursosConversores);

            var seletorPagamentos = new ListaPagamentosDataTemplateSelector();
            seletorPagamentos.PagamentoOnLine = templatePagamentoOnLine;
            seletorPagamentos.PagamentoNaEntrega = templatePagamentoNaEntrega;
            seletorPagamentos.PagamentoOnlinePix = templatePagamentoOnlinePix;
            Resources.Add("ListaPagamentosDataTemplateSelector", seletorPagamentos);

            var corFundo = (Color)Application.Current.Resources["CorFundo"];

            var gridPrincipal = new Grid();
            var stackStatus = new StackLayout { Padding = new Thickness(10, 0, 10, 20), BackgroundColor = Color.White };
            var scrollConteudo = new ScrollView { Padding = new Thickness(0) };
            var stackConteudo = new StackLayout { Padding = new Thickness(0) };

            var entryObservacao = new Entry { Placeholder = "Escreva aqui sua observação", Keyboard = Keyboard.Text, MaxLength = 500 };
            entryObservacao.SetBinding(Entry.TextProperty, "Observacao");
            stackConteudo.Children.Add(entryObservacao);

            var stackTroca = new StackLayout { Spacing = 0, Padding = new Thickness(0, 5, 0, 0) };
            stackTroca.Children.Add(new Label { Text = "Aceita substituição de produto?", FontSize = 16, TextColor = Color.Black });
            var stackOpcoesTroca = new StackLayout { Padding = new Thickness(0), Spacing = 0, Orientation = StackOrientation.Horizontal };
            RadioButtonGroup.SetGroupName(stackOpcoesTroca, "troca");
            var radioTrocaSim = new RadioButton { Content = "Sim, entrar em contato", FontSize = Device.GetNamedSize(NamedSize.Small, typeof(RadioButton)), TextColor = cinza };
            radioTrocaSim.SetBinding(RadioButton.IsCheckedProperty, "AceitaTroca");
            stackOpcoesTroca.Children.Add(radioTrocaSim);
            var radioTrocaNao = new RadioButton { Content = "Não", FontSize = Device.GetNamedSize(NamedSize.Small, typeof(RadioButton)), TextColor = cinza };
            stackOpcoesTroca.Children.Add(radioTrocaNao);
            stackTroca.Children.Add(stackOpcoesTroca);
            stackConteudo.Children.Add(stackTroca);

            var frameEntregaExpressa = new Frame { BorderColor = Color.LightGray, HasShadow = false, Padding = new Thickness(20, 10, 20, 10), CornerRadius = 10 };
            frameEntregaExpressa.SetBinding(VisualElement.IsVisibleProperty, "EntregaExpressa");
            var gridEntregaExpressa = new Grid
            {
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Auto }
                }
            };
            var iconeEntregaExpressa = new Image
            {
                WidthRequest = 20,
                HeightRequest = 20,
                HorizontalOptions = LayoutOptions.Start,
                Source = new FontImageSource { FontFamily = "Solidcon", Glyph = "\uE94D", Color = corFundo, Size = 24 }
            };
            Grid.SetColumn(iconeEntregaExpressa, 0);
            gridEntregaExpressa.Children.Add(iconeEntregaExpressa);
            var labelEntregaExpressa = new Label { Text = "Entrega expressa para hoje", FontSize = 16, TextColor = Color.Black };
            Grid.SetColumn(labelEntregaExpressa, 1);
            gridEntregaExpressa.Children.Add(labelEntregaExpressa);
            frameEntregaExpressa.Content = gridEntregaExpressa;
            stackConteudo.Children.Add(frameEntregaExpressa);

            var labelDataEntrega = new Label { Text = "Selecione a data de entrega", FontSize = 16, TextColor = Color.Black };
            labelDataEntrega.SetBinding(VisualElement.IsVisibleProperty, "PossuiAgenda");
            stackConteudo.Children.Add(labelDataEntrega);

            var scrollAgenda = new ScrollView { Orientation = ScrollOrientation.Horizontal, HorizontalScrollBarVisibility = ScrollBarVisibility.Never };
            scrollAgenda.SetBinding(VisualElement.IsVisibleProperty, "PossuiAgenda");
            var stackAgenda = new StackLayout { Orientation = StackOrientation.Horizontal, HeightRequest = 100 };
            stackAgenda.SetBinding(BindableLayout.ItemsSourceProperty, "ListaAgendamento", BindingMode.TwoWay);
            stackAgenda.SetBinding(VisualElement.IsVisibleProperty, "PossuiAgenda");
            var templateAgenda = new DataTemplate();
            ((IDataTemplate)templateAgenda).LoadTemplate = new AgendaTemplate
            {
                parentValues = new object[] { templateAgenda, stackAgenda, scrollAgenda, stackConteudo, scrollConteudo, stackStatus, gridPrincipal, this },
                root = this
            }.LoadDataTemplate;
            BindableLayout.SetItemTemplate(stackAgenda, templateAgenda);
            scrollAgenda.Content = stackAgenda;
            stackConteudo.Children.Add(scrollAgenda);

            var stackCupom = new StackLayout();
            var gridCupom = new Grid
            {
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Auto }
                }
            };
            var entryCupom = new Entry { Keyboard = Keyboard.Text, MaxLength = 50 };
            Grid.SetColumn(entryCupom, 0);
            entryCupom.SetBinding(Entry.PlaceholderProperty, "TxCupomPlaceholder");
            entryCupom.SetBinding(VisualElement.IsEnabledProperty, "HabilitaCupom");
            entryCupom.SetBinding(Entry.PlaceholderColorProperty, "ColorCupomPlaceholder");
            entryCupom.SetBinding(Entry.TextProperty, "Carrinho.CupomPromocao");
            gridCupom.Children.Add(entryCupom);
            var botaoCupom = new Button { Padding = new Thickness(0), HeightRequest = 20, HorizontalOptions = LayoutOptions.Center, Margin = new Thickness(0, 10, 0, 10) };
            Grid.SetColumn(botaoCupom, 1);
            botaoCupom.SetBinding(Button.TextProperty, "TxCupomBotao");
            botaoCupom.SetBinding(Button.CommandProperty, "TratarCupomCommand");
            gridCupom.Children.Add(botaoCupom);
            stackCupom.Children.Add(gridCupom);
            var labelRespostaCupom = new Label { TextColor = Color.Black };
            Grid.SetRow(labelRespostaCupom, 1);
            Grid.SetColumn(labelRespostaCupom, 0);
            Grid.SetColumnSpan(labelRespostaCupom, 2);
            labelRespostaCupom.SetBinding(Label.TextProperty, "CupomPromocaoResposta");
            labelRespostaCupom.SetBinding(VisualElement.IsVisibleProperty, "MostraCupomResposta");
            stackCupom.Children.Add(labelRespostaCupom);
            stackConteudo.Children.Add(stackCupom);

            StackLayoutSaldoCashback = new StackLayout { Margin = new Thickness(0, 10, 0, 10), Orientation = StackOrientation.Horizontal };
            StackLayoutSaldoCashback.SetBinding(VisualElement.IsVisibleProperty, "StackLayoutSaldoCashbackIsVisible");
            chkUtilizaDescontoValor = new CheckBox { Color = corFundo, WidthRequest = 25, HeightRequest = 20 };
            chkUtilizaDescontoValor.CheckedChanged += chkUtilizaDescontoValor_CheckedChanged;
            var estadoNormal = new VisualState { Name = "Normal" };
            estadoNormal.Setters.Add(new Setter { Property = CheckBox.ColorProperty, Value = corFundo });
            var estadoMarcado = new VisualState { Name = "IsChecked" };
            estadoMarcado.Setters.Add(new Setter { Property = CheckBox.ColorProperty, Value = corFundo });
            var grupoEstados = new VisualStateGroup();
            grupoEstados.States.Add(estadoNormal);
            grupoEstados.States.Add(estadoMarcado);
            VisualStateManager.GetVisualStateGroups(chkUtilizaDescontoValor).Add(grupoEstados);
            StackLayoutSaldoCashback.Children.Add(chkUtilizaDescontoValor);

            lblUtilizaCashback = new Label { HorizontalTextAlignment = TextAlignment.Start, VerticalTextAlignment = TextAlignment.Center, Margin = new Thickness(5, 0, 0, 0) };
            var textoCashback = new FormattedString();
            textoCashback.Spans.Add(new Span { Text = "Utilizar saldo de desconto no valor de até ", FontSize = 12 });
            var spanValorDesconto = new Span { FontSize = 12, FontAttributes = FontAttributes.Bold | FontAttributes.Italic };
            spanValorDesconto.SetBinding(Span.TextProperty, "BeneficioCliente.DescontoValor", stringFormat: "{0:C2}");
            textoCashback.Spans.Add(spanValorDesconto);
            textoCashback.Spans.Add(new Span { Text = "\n(Este desconto não se aplica a frete)", FontSize = 12 });
            lblUtilizaCashback.FormattedText = textoCashback;
            StackLayoutSaldoCashback.Children.Add(lblUtilizaCashback);
            stackConteudo.Children.Add(StackLayoutSaldoCashback);

            FrameNaoNecessitaPagamento = new Frame { BorderColor = Color.LightGray, Padding = new Thickness(20, 10, 20, 10), CornerRadius = 10 };
            FrameNaoNecessitaPagamento.SetBinding(VisualElement.IsVisibleProperty, "FrameNaoNecessitaPagamentoIsVisible");
            var gridNaoNecessitaPagamento = new Grid
            {
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition { Width = 20 },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = 15 }
                }
            };
            var iconeNaoNecessitaPagamento = new Image { Source = new FontImageSource { FontFamily = "Solidcon", Glyph = "\uE94B", Color = corFundo } };
            Grid.SetColumn(iconeNaoNecessitaPagamento, 0);
            gridNaoNecessitaPagamento.Children.Add(iconeNaoNecessitaPagamento);
            var labelNaoNecessitaPagamento = new Label { Text = "Pedido não necessita de pagamento", TextColor = Color.Black, FontAttributes = FontAttributes.Bold, FontSize = 17 };
            Grid.SetColumn(labelNaoNecessitaPagamento, 1);
            Grid.SetRow(labelNaoNecessitaPagamento, 0);
            gridNaoNecessitaPagamento.Children.Add(labelNaoNecessitaPagamento);
            FrameNaoNecessitaPagamento.Content = gridNaoNecessitaPagamento;
            stackConteudo.Children.Add(FrameNaoNecessitaPagamento);

            var stackPagamento = new StackLayout { Spacing = 0, Padding = new Thickness(0, 5, 0, 0) };
            stackPagamento.SetBinding(VisualElement.IsVisibleProperty, "NecessitaPagamentoIsVisible");
            var labelFormaPagamento = new Label { FontSize = 16, TextColor = Color.Black };
            var textoFormaPagamento = new FormattedString();
            textoFormaPagamento.Spans.Add(new Span { Text = "Forma de pagamento " });
            var spanValorTotal = new Span();
            spanValorTotal.SetBinding(Span.TextProperty, "ValorTotal", stringFormat: "{0:C2}");
            textoFormaPagamento.Spans.Add(spanValorTotal);
            labelFormaPagamento.FormattedText = textoFormaPagamento;
            stackPagamento.Children.Add(labelFormaPagamento);

            var stackOpcoesPagamento = new StackLayout { Padding = new Thickness(0), Spacing = 0, Orientation = StackOrientation.Horizontal };
            stackOpcoesPagamento.SetBinding(VisualElement.IsVisibleProperty, "CheckPagamentosVisible");
            RadioButtonGroup.SetGroupName(stackOpcoesPagamento, "pagamento");
            RadioButtonPagamento = new RadioButton { Content = "Pagar agora", IsChecked = true, FontSize = Device.GetNamedSize(NamedSize.Small, typeof(RadioButton)), TextColor = cinza };
            RadioButtonPagamento.CheckedChanged += RadioButtonPagamento_CheckedChanged;
            stackOpcoesPagamento.Children.Add(RadioButtonPagamento);
            RadioButtonPagamentoNaEntrega = new RadioButton { Content = "Pagar na entrega", FontSize = Device.GetNamedSize(NamedSize.Small, typeof(RadioButton)), TextColor = cinza };
            stackOpcoesPagamento.Children.Add(RadioButtonPagamentoNaEntrega);
            stackPagamento.Children.Add(stackOpcoesPagamento);

            GridPix = new Grid { Padding = new Thickness(5) };
            GridPix.SetBinding(VisualElement.BackgroundColorProperty, "CorPixSelecionado");
            GridPix.SetBinding(VisualElement.IsVisibleProperty, "PagamentoTemPix");
            var framePix = new Frame { IsClippedToBounds = true, HasShadow = false, BorderColor = Color.LightGray, Padding = new Thickness(20, 10, 20, 10), CornerRadius = 10 };
            var toquePix = new TapGestureRecognizer();
            toquePix.Tapped += TapGestureRecognizer_Tapped_3;
            toquePix.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
            framePix.GestureRecognizers.Add(toquePix);
            var stackPix = new StackLayout { Orientation = StackOrientation.Horizontal };
            var imagemPix = new Image { VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.Center, HeightRequest = 50, WidthRequest = 50 };
            imagemPix.SetBinding(Image.SourceProperty, "PagamentoPix.UrlImagem");
            stackPix.Children.Add(imagemPix);
            var stackTextoPix = new StackLayout { VerticalOptions = LayoutOptions.Center, Padding = new Thickness(10, 0, 10, 0), Spacing = 0 };
            Grid.SetColumn(stackTextoPix, 1);
            var gridTextoPix = new Grid
            {
                RowSpacing = 0,
                RowDefinitions = new RowDefinitionCollection
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                }
            };
            var labelFormaPagamentoPix = new Label { FontSize = 20, TextColor = Color.Black };
            Grid.SetRow(labelFormaPagamentoPix, 0);
            labelFormaPagamentoPix.SetBinding(Label.TextProperty, "PagamentoPix.NmFormaPagamento");
            var gatilhoFormaPagamentoPix = new DataTrigger(typeof(Label)) { Binding = new Binding("PagamentoPix.CdFormaPagamento"), Value = "70" };
            gatilhoFormaPagamentoPix.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = true });
            labelFormaPagamentoPix.Triggers.Add(gatilhoFormaPagamentoPix);
            gridTextoPix.Children.Add(labelFormaPagamentoPix);
            var labelNomeExibicaoPix = new Label { TextColor = Color.Black, FontSize = 15 };
            Grid.SetRow(labelNomeExibicaoPix, 1);
            labelNomeExibicaoPix.SetBinding(Label.TextProperty, "PagamentoPix.NomeExibicao");
            var gatilhoNomeExibicaoPix = new DataTrigger(typeof(Label)) { Binding = new Binding("PagamentoPix.NomeExibicao"), Value = "" };
            gatilhoNomeExibicaoPix.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = false });
            labelNomeExibicaoPix.Triggers.Add(gatilhoNomeExibicaoPix);
            gridTextoPix.Children.Add(labelNomeExibicaoPix);
            stackTextoPix.Children.Add(gridTextoPix);
            stackPix.Children.Add(stackTextoPix);
            framePix.Content = stackPix;
            GridPix.Children.Add(framePix);
            stackPagamento.Children.Add(GridPix);

            FrameMeusCartoes = new Frame { BorderColor = Color.LightGray, Padding = new Thickness(20, 10, 20, 10), CornerRadius = 10 };
            FrameMeusCartoes.SetBinding(VisualElement.IsVisibleProperty, "PagamentoOnLine");
            var gridMeusCartoes = new Grid
            {
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition { Width = 20 },
                    new ColumnDefinition { Width = GridLength.Star }
                }
            };
            var iconeMeusCartoes = new Image { Source = new FontImageSource { FontFamily = "Solidcon", Glyph = "\uE94B", Color = corFundo } };
            Grid.SetColumn(iconeMeusCartoes, 0);
            gridMeusCartoes.Children.Add(iconeMeusCartoes);
            var labelMeusCartoes = new Label { Text = "Meus Cartões de Crédito", TextColor = Color.Black, FontAttributes = FontAttributes.Bold, FontSize = 17 };
            Grid.SetColumn(labelMeusCartoes, 1);
            Grid.SetRow(labelMeusCartoes, 0);
            gridMeusCartoes.Children.Add(labelMeusCartoes);
            FrameMeusCartoes.Content = gridMeusCartoes;
            stackPagamento.Children.Add(FrameMeusCartoes);
            stackConteudo.Children.Add(stackPagamento);

            collectionView = new CollectionView();
            collectionView.SetBinding(ItemsView.ItemsSourceProperty, "ListaPagamentosFiltrada", BindingMode.TwoWay);
            collectionView.SetBinding(SelectableItemsView.SelectionChangedCommandProperty, "SelecionarPagamentoCommand");
            collectionView.SetBinding(SelectableItemsView.SelectedItemProperty, "PagamentoAtual");
            collectionView.ItemTemplate = seletorPagamentos;
            collectionView.SetBinding(VisualElement.IsVisibleProperty, "NecessitaPagamentoIsVisible");
            stackConteudo.Children.Add(collectionView);

            scrollConteudo.Content = stackConteudo;
            stackStatus.Children.Add(scrollConteudo);

            entryCodSeg = new Entry
            {
                MaxLength = 4,
                Placeholder = "Código de Seguranca",
                HorizontalTextAlignment = TextAlignment.Center,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Entry)),
                VerticalTextAlignment = TextAlignment.Center,
                Keyboard = Keyboard.Numeric
            };
            entryCodSeg.SetBinding(VisualElement.IsVisibleProperty, "PedeCodigoDeSeguranca");
            entryCodSeg.SetBinding(Entry.TextProperty, "PagamentoAtual.CodigoSeguranca");
            entryCodSeg.TextChanged += EntryCodSeg_TextChanged;
            stackStatus.Children.Add(entryCodSeg);

            entryTroco = new Entry
            {
                Placeholder = "Troco para quanto?",
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Entry)),
                Keyboard = Keyboard.Numeric
            };
            entryTroco.SetBinding(VisualElement.IsVisibleProperty, "PedeTroco");
            entryTroco.SetBinding(Entry.TextProperty, "VlTroco");
            entryTroco.TextChanged += EntryTroco_TextChanged;
            stackStatus.Children.Add(entryTroco);

            FrameParcelamento = new Frame { BorderColor = Color.LightGray, MinimumHeightRequest = 18, Padding = new Thickness(20, 10, 20, 10), CornerRadius = 10 };
            FrameParcelamento.SetBinding(VisualElement.IsVisibleProperty, "ExibeParcelamento");
            var toqueParcelamento = new TapGestureRecognizer();
            toqueParcelamento.Tapped += TapGestureRecognizer_Tapped_2;
            toqueParcelamento.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
            FrameParcelamento.GestureRecognizers.Add(toqueParcelamento);
            var gridParcelamento = new Grid
            {
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition { Width = 20 },
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = 15 }
                }
            };
            var iconeParcelamento = new Image { Source = new FontImageSource { FontFamily = "Solidcon", Glyph = "\uE94B", Color = corFundo } };
            Grid.SetColumn(iconeParcelamento, 0);
            gridParcelamento.Children.Add(iconeParcelamento);
            var labelParcelamento = new Label { Text = "Parcelamento", TextColor = Color.Black, FontAttributes = FontAttributes.Bold, FontSize = 17 };
            Grid.SetColumn(labelParcelamento, 1);
            Grid.SetRow(labelParcelamento, 0);
            gridParcelamento.Children.Add(labelParcelamento);
            var pickerParcelas = new CustomPicker { TitleColor = Color.Black, TextColor = Color.Black, FontSize = 14 };
            Grid.SetColumn(pickerParcelas, 2);
            pickerParcelas.SetBinding(Picker.SelectedItemProperty, "ParcelaAtual");
            pickerParcelas.SetBinding(Picker.ItemsSourceProperty, "ListaPagamentoParcelas");
            gridParcelamento.Children.Add(pickerParcelas);
            var iconeExpandir = new Image
            {
                HorizontalOptions = LayoutOptions.Center,
                Source = new FontImageSource { FontFamily = "Solidcon", Glyph = "\uE91A", Color = corFundo }
            };
            Grid.SetColumn(iconeExpandir, 3);
            var gatilhoExpandido = new DataTrigger(typeof(Image))
            {
                Binding = new Binding("IsExpanded", source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(Xamarin.CommunityToolkit.UI.Views.Expander))),
                Value = "True"
            };
            gatilhoExpandido.Setters.Add(new Setter
            {
                Property = Image.SourceProperty,
                Value = new FontImageSource { FontFamily = "Solidcon", Glyph = "\uE91A", Color = corFundo }
            });
            iconeExpandir.Triggers.Add(gatilhoExpandido);
            gridParcelamento.Children.Add(iconeExpandir);
            FrameParcelamento.Content = gridParcelamento;
            stackStatus.Children.Add(FrameParcelamento);

            var botaoFinalizar = new Button { Text = "FINALIZAR COMPRA", VerticalOptions = LayoutOptions.EndAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand };
            botaoFinalizar.SetBinding(Button.CommandProperty, "FinalizarCompraCommand");
            stackStatus.Children.Add(botaoFinalizar);

            gridPrincipal.Children.Add(stackStatus);

            var indicadorOcupado = new ActivityIndicator
            {
                Color = corFundo,
                HeightRequest = 30,
                WidthRequest = 30,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            };
            indicadorOcupado.SetBinding(ActivityIndicator.IsRunningProperty, "IsBusy");
            indicadorOcupado.SetBinding(VisualElement.IsVisibleProperty, "IsBusy");
            gridPrincipal.Children.Add(indicadorOcupado);

            Content = gridPrincipal;
        }
    }
}
