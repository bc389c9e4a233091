using System.Collections.Generic;
using System;
using System.Linq;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing.Net.Mobile.Forms;
using eCommerce.Core;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;
using ColorConverter = eCommerce.Converters.ColorConverter;
using ApiGestao.Modelos;
using Model;
using ApiGestao.API;
using eCommerce.CustomRenderes;
using Plugin.LatestVersion;
using eCommerce.API;

namespace eCommerce.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Agendamento : ContentPage
    {
        public Agendamento()
        {
            InitializeComponent();
            carregarHorasDisponives();

            var list = Methods.PreencherListaFuturo();
            collection.ItemsSource = list;

            foreach (var calendar in list)
            {
                switch (calendar.DataTimeFuturo.ToString("dddd"))
                {
                    case "segunda-feira":
                        calendar.Picker1.ItemsSource = HorasSegunda;
                        break;
                    case "terça-feira":
                        calendar.Picker1.ItemsSource = HorasTerça;
                        break;
                    case "quarta-feira":
                        calendar.Picker1.ItemsSource = HorasQuarta;
                        break;
                    case "quinta-feira":
                        calendar.Picker1.ItemsSource = HorasQuinta;
                        break;
                    case "sexta-feira":
                        calendar.Picker1.ItemsSource = HorasSexta;
                        break;
                    case "sábado":
                        calendar.Picker1.ItemsSource = HorasSabado;
                        break;
                }
            }

            EventoItemClicked();
            EventoHorarioClicked();
        }

        private DataTemplate CriarTemplateDia()
        {
            return new DataTemplate(() =>
            {
                var toque = new TapGestureRecognizer();
                toque.Tapped += TapGestureRecognizer_Tapped_1;
                toque.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");

                var lblDia = new Label
                {
                    TextColor = Color.FromHex("#000000"),
                    FontSize = 25,
                    HorizontalTextAlignment = TextAlignment.Center
                };
                lblDia.SetBinding(Label.TextProperty, "DiaDaSemana");

                var lblData = new Label
                {
                    TextColor = Color.FromHex("#555555"),
                    FontSize = 14,
                    HorizontalTextAlignment = TextAlignment.Center
                };
                lblData.SetBinding(Label.TextProperty, "Data", stringFormat: "{0:dd/MM}");

                var picker = new CustomPicker
                {
                    Title = "Escolha um horário"
                };
                picker.SetBinding(Picker.ItemsSourceProperty, "Janelas");
                picker.Unfocused += CustomPicker_Unfocused;
                picker.WidthRequest = 150;
                picker.HeightRequest = 20;
                picker.TextColor = Color.Black;
                picker.FontSize = 14;

                var corFundo = Resources.TryGetValue("CorFundo", out var recurso)
                    ? (Color)recurso
                    : (Color)Application.Current.Resources["CorFundo"];

                var icone = new Image
                {
                    WidthRequest = 15,
                    HeightRequest = 15,
                    HorizontalOptions = LayoutOptions.End,
                    VerticalOptions = LayoutOptions.Center,
                    Source = new FontImageSource
                    {
                        FontFamily = "Solidcon",
                        Glyph = "\uE91A",
                        Color = corFundo,
                        Size = 24
                    }
                };

                var grade = new Grid
                {
                    Padding = new Thickness(0)
                };
                grade.Children.Add(picker);
                grade.Children.Add(icone);

                var pilha = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    Padding = new Thickness(0),
                    BackgroundColor = Color.Transparent
                };
                pilha.GestureRecognizers.Add(toque);
                pilha.Children.Add(lblDia);
                pilha.Children.Add(lblData);
                pilha.Children.Add(grade);

                return new Frame
                {
                    IsClippedToBounds = true,
                    WidthRequest = 150,
                    HasShadow = false,
                    BorderColor = Color.LightGray,
                    Padding = new Thickness(10, 0, 10, 0),
                    CornerRadius = 10,
                    Content = pilha
                };
            });
        }

        private void EventoHorarioClicked()
        {
            entCodCartaoDesconto.IsVisible = false;
            btnConcluirPedido.IsVisible = false;
            entCodCartaoDesconto.IsVisible = false;
            lblHorariosDisponiveis.IsVisible = false;
            txtCodCartao.IsVisible = false;

            foreach (var hora in HorasSegunda)
            {
                Hora listaHoras = new Hora();
                listaHoras.HoraDisponivel = Methods.ConverterStringToTime(hora);
            }

            foreach (var hora in HorasTerça)
            {
                Hora listaHoras = new Hora();
                listaHoras.HoraDisponivel = Methods.ConverterStringToTime(hora);
            }

            foreach (var hora in HorasQuarta)
            {
                Hora listaHoras = new Hora();
                listaHoras.HoraDisponivel = Methods.ConverterStringToTime(hora);
            }

            foreach (var hora in HorasQuinta)
            {
                Hora listaHoras = new Hora();
                listaHoras.HoraDisponivel = Methods.ConverterStringToTime(hora);
            }

            foreach (var hora in HorasSexta)
            {
                Hora listaHoras = new Hora();
                listaHoras.HoraDisponivel = Methods.ConverterStringToTime(hora);
            }

            foreach (var hora in HorasSabado)
            {
                Hora listaHoras = new Hora();
                listaHoras.HoraDisponivel = Methods.ConverterStringToTime(hora);
            }
        }

        private void EventoItemClicked()
        {
            imgLampload.IsVisible = false;
            lblMensagemAguarde.IsVisible = false;
            btnAdicionarItem.IsVisible = true;
            btnFinalizarPedido.IsVisible = false;

            btnFinalizarPedido.Clicked += (s, e) =>
            {
                entCodCartaoDesconto.IsVisible = true;
                btnFinalizarPedido.IsVisible = false;
                btnAdicionarItem.IsVisible = false;
                btnConcluirPedido.IsVisible = true;
                lblHorariosDisponiveis.IsVisible = true;
                txtCodCartao.IsVisible = true;
                collection.IsVisible = false;
            };

            btnAdicionarItem.Clicked += (s, e) =>
            {
                Navigation.PushModalAsync(new MenuAgendamento());
            };

            btnConcluirPedido.Clicked += (s, e) =>
            {
                imgLampload.IsVisible = true;
                lblLista.IsVisible = false;
                lblMensagemAguarde.IsVisible = true;
                listaPedido.IsVisible = false;
                txtCodCartao.IsVisible = false;
                lblHorariosDisponiveis.IsVisible = false;
                btnConcluirPedido.IsVisible = false;
                btnAdicionarItem.IsVisible = false;
                imgLampload.Animate("animate", d =>
                {
                    var v = 1 - d;
                    return v;
                }, v => imgLampload.Opacity = v, 120);
                Task.Run(() => EnviarpedidoAsync());
            };
        }

        public class Hora
        {
            public TimeSpan HoraDisponivel { get; set; }
        }

        async void EnviarpedidoAsync()
        {
            try
            {
                var dadosEstabelecimento = await ApiService.SeleciionaLoja(Settings.Local_CodEst);

                var pedidoApi = new PedidoApi();

                var itensPedido = new List<ItemPedidoApi>();

                foreach (var t in dados)
                {
                    var itemPedidoApi = new ItemPedidoApi();

                    itemPedidoApi.ItemPedido_ID = Convert.ToInt32(t.ItemPedido_ID);
                    itemPedidoApi.ItemPedidoProduto_ID = Convert.ToInt32(t.ItemPedidoProduto_ID);
                    itemPedidoApi.ItemPedidoQuantidade = Convert.ToDouble(t.ItemPedidoQuantidade);
                    itemPedidoApi.ItemPedidoPrecoUnitario = Convert.ToDouble(t.ItemPedidoPrecoUnitario);
                    itemPedidoApi.ComplementosSelecionados = Convert.ToString(t.ComplementosSelecionados);
                    itemPedidoApi.obs = t.obs;
                    itemPedidoApi.ItemPedidoSKU = t.ItemPedidoSKU;
                    itemPedidoApi.ItemPedidoNome = t.ItemPedidoNome;
                    itemPedidoApi.ItemPedidoMomento = t.ItemPedidoMomento;
                    itemPedidoApi.ItemPedidoOferta = t.ItemPedidoOferta;

                    itensPedido.Add(itemPedidoApi);
                }

                var informacoesPedido = dados.FirstOrDefault();

                var desconto = 0m;
                if (!lblCodCartaoDesconto.Text.IsNullOrEmpty())
                {
                    desconto = dados.Sum(x => x.ItemPedidoSubTotal) *
                                lstDescontos.Where(x => x.Codigogerado == lblCodCartaoDesconto.Text)
                                .Select(x => x.Desconto).FirstOrDefault() / 100;
                }

                pedidoApi.Cliente_ID = Convert.ToInt32(Settings.Cliente_ID);
                pedidoApi.PedidoAReceber = ((dados.Sum(x => x.ItemPedidoSubTotal) - desconto) + Convert.ToDecimal(dadosEstabelecimento.EstabelecimentoValorDelivery)).ToString("N2", new System.Globalization.CultureInfo("pt-BR"));
                pedidoApi.PedidoPaymentID = "";
                pedidoApi.PedidoMomentoFeito = informacoesPedido.ItemPedidoMomento; ;
                pedidoApi.Hora_Entrega = Methods.ConverterStringToTime(horaEscolhida.SelectedItem.ToString());

                var resposta = await ApiService.EnviarPedido(pedidoApi, itensPedido);

                imgLampload.IsVisible = false;
                lblMensagemAguarde.IsVisible = false;

                if (resposta == true)
                {
                    txtCodCartao.IsVisible = false;
                    await DisplayAlert("Pedido", "Seu pedido foi enviado com sucesso!", "OK");
                    dados.Clear();
                    listaPedido.ItemsSource = dados;
                    lstDescontos.Clear();
                    await Navigation.PopAsync();

                    await Navigation.PushModalAsync(new HostPageItemAgendamento(ordemSelecionada: Convert.ToInt32(Settings.Cliente_ID), new Animacao(TipoAnimacaoEnum.ConcluirPedido), false, null));
                }
                else
                {
                    collection.IsVisible = true;
                    entCodCartaoDesconto.IsVisible = true;
                    btnConcluirPedido.IsVisible = true;
                    lblHorariosDisponiveis.IsVisible = true;
                    txtCodCartao.IsVisible = true;

                    txtCodCartao.Text = "";
                    await DisplayAlert("Alerta!", "A conexão caiu.", "Ok");
                }
            }
            catch (Exception ex)
            {
                collection.IsVisible = true;
                entCodCartaoDesconto.IsVisible = true;
                btnConcluirPedido.IsVisible = true;
                lblHorariosDisponiveis.IsVisible = true;
                txtCodCartao.IsVisible = true;
                await DisplayAlert("Alerta", "Erro no envio para o programa de fidelidade: " + ex.Message, "Cancel");
            }
        }

        void TapGestureRecognizer_Tapped_1(System.Object sender, System.EventArgs e)
        {
            var diaSeguinte = Convert.ToDateTime((((TapGestureRecognizer)sender).CommandParameter));
            var vendaPermitidaDia = vendasHorarios.FirstOrDefault(x => x.DiaDaSemana == diaSeguinte.ToString("ddd", new System.Globalization.CultureInfo("pt-BR")).ToUpper());

            foreach (var item in listaBordas)
            {
                if (item.Key == diaSeguinte)
                {
                    listaBordas[item.Key] = Color.FromHex("#333333");
                }
                else
                {
                    listaBordas[item.Key] = Color.FromHex("#DADADA");
                }
            }

            if (vendaPermitidaDia.Janelas == 1)
            {
                var lista = Methods.PreencherListaFuturo();
                collection.ItemsSource = lista;

                foreach (var calendar in lista)
                {
                    switch (calendar.DataTimeFuturo.ToString("dddd"))
                    {
                        case "segunda-feira":
                            calendar.Picker1.ItemsSource = HorasSegunda;
                            break;
                        case "terça-feira":
                            calendar.Picker1.ItemsSource = HorasTerça;
                            break;
                        case "quarta-feira":
                            calendar.Picker1.ItemsSource = HorasQuarta;
                            break;
                        case "quinta-feira":
                            calendar.Picker1.ItemsSource = HorasQuinta;
                            break;
                        case "sexta-feira":
                            calendar.Picker1.ItemsSource = HorasSexta;
                            break;
                        case "sábado":
                            calendar.Picker1.ItemsSource = HorasSabado;
                            break;
                    }
                }
            }
            else
            {
                var listaItems = new List<string>();
                listaItems.Add("Sem horários disponíveis");

                var lista = Methods.PreencherListaFuturo();
                collection.ItemsSource = lista;

                btnConcluirPedido.IsVisible = false;
                foreach (var calendar in lista)
                {
                    switch (calendar.DataTimeFuturo.ToString("dddd"))
                    {
                        case "segunda-feira":
                            calendar.Picker1.ItemsSource = listaItems;
                            break;
                        case "terça-feira":
                            calendar.Picker1.ItemsSource = listaItems;
                            break;
                        case "quarta-feira":
                            calendar.Picker1.ItemsSource = listaItems;
                            break;
                        case "quinta-feira":
                            calendar.Picker1.ItemsSource = listaItems;
                            break;
                        case "sexta-feira":
                            calendar.Picker1.ItemsSource = listaItems;
                            break;
                        case "sábado":
                            calendar.Picker1.ItemsSource = listaItems;
                            break;
                    }
                }
            }
        }

        void CodigoValidado()
        {
            if (lstDescontos[0].SelecionaTudo == 0)
            {
                foreach (var desconto in lstDescontos)
                {
                    desconto.Desconto = 0;
                }
            }

            if(lstDescontos.All(x => !x.Validado))
            {
                collection.IsVisible = false;
                collection.IsEnabled = false;
            }
        }

        void CustomPicker_Unfocused(System.Object sender, Xamarin.Forms.FocusEventArgs e)
        {

        }
    }
}
