/*
 * Holds app-wide state in static properties: service interfaces, company and app codes, the chosen
 * address and filter, theme colours and custom texts. UsuarioGlobal and IUsuario forward to
 * Util.Global, so the API layer reads the same user and store. FirebaseTokenPost sends the push
 * token to the server. TrataProdutosEntregaExpressa marks which products may be added or removed
 * for the chosen address.
 */
using System;
using System.Collections.Generic;
using eCommerce.ViewModel.Interface;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace eCommerce
{
    public static class Global
    {
        /// <summary>
        /// Every service stays null until assigned. ViewModelBase calls MessageService and
        /// NavigationService without null checks, so both must be set before those helpers run.
        /// </summary>
        public static IMessageService MessageService { get; set; }
        public static INavigationService NavigationService { get; set; }
        public static ICloseApplication Closer { get; set; }
        public static IAppVersionAndBuild Versao { get; set; }
        public static IClearSale ClearSale { get; set; }

        // Um só usuário para o app e para a Api (Servico lê o token de Util.Global).
        public static Model.Usuario UsuarioGlobal
        {
            get => Util.Global.UsuarioGlobal;
            set => Util.Global.UsuarioGlobal = value;
        }

        public static Util.IUsuarioLocal IUsuario
        {
            get => Util.Global.IUsuario;
            set => Util.Global.IUsuario = value;
        }

        /// <summary>
        /// CdEmpresa and IdAplicativo are 0 until assigned, and FirebaseTokenPost sends them
        /// exactly as they are.
        /// </summary>
        public static int CdEmpresa { get; set; }
        public static int CdStatusClienteAtual { get; set; }
        public static int IdAplicativo { get; set; }
        /// <summary>
        /// Logout resets EcomEndereco and EcomFiltro to null. TrataProdutosEntregaExpressa treats a
        /// null address as no express delivery.
        /// </summary>
        public static Model.EcomCEP EcomEndereco { get; set; }
        public static Model.EcomFiltro EcomFiltro { get; set; }

        public static string CorFundo { get; set; }
        public static string CorLetra { get; set; }
        public static string CorSelecao { get; set; }
        public static string SelectedTabColor { get; set; }
        public static string UnselectedTabColor { get; set; }

        public static FormattedString formattedStringHistoria { get; set; }
        public static FormattedString formattedStringPrivacidade { get; set; }
        public static FormattedString formattedStringTermoUso { get; set; }
        public static FormattedString formattedStringTrocaDevolucao { get; set; }

        public static Dictionary<Enumeradores.TextosPersonalizados, string> Dicionario { get; set; }

        public static string FirebaseToken { get; set; }

        /// <summary>
        /// This is async void, so callers cannot await it. It returns at once when no token is
        /// stored, and any exception from the post is caught and dropped.
        /// </summary>
        public static async void FirebaseTokenPost(bool logado = false)
        {
            try
            {
                if (string.IsNullOrEmpty(FirebaseToken))
                    return;

                // The JSON body carries Token, IdAplicativo, CdEmpresa and Logado. Logar calls
                // this with Logado = true.
                string json = JsonConvert.SerializeObject(new { Token = FirebaseToken, IdAplicativo, CdEmpresa, Logado = logado });
                await new Api.Servico().PostAsync<string>("crm/dispositivos/PostToken", json);
            }
            catch (Exception)
            {
            }
        }

        // Só se adiciona ou remove o que o endereço escolhido recebe: na entrega expressa, só produtos de entrega expressa.
        // Os itens do carrinho (carrinho = true) recebem a empresa do carrinho, que a imagem "sem foto" usa.
        public static void TrataProdutosEntregaExpressa(IEnumerable<Model.EcomProduto> lista, bool carrinho = false, int cdEmpresa = 0)
        {
            if (lista == null)
                return;

            bool entregaExpressa = EcomEndereco?.EntregaExpressa ?? false;

            foreach (var produto in lista)
            {
                // Example: with express delivery on, a product whose inEntregaExpressa is false
                // gets false. With express delivery off, every product gets true.
                produto.inPermiteAdicionarRemoverProduto = !entregaExpressa || produto.inEntregaExpressa;

                // The company code is overwritten only for cart items, and only when a positive
                // code is passed.
                if (carrinho && cdEmpresa > 0)
                    produto.CdEmpresa = cdEmpresa;
            }
        }
    }

    public enum TipoTexto
    {
        Historia,
        Privacidade,
        TermoUso,
        TrocaDevolucao
    }

    public static class Enumeradores
    {
        public enum TextosPersonalizados
        {
            Cashback,
            FaleConosco_SaldoCashback,
            Intro1_Cadastro,
            Intro2_Cadastro,
            Intro3_Cadastro,
            FormatedString_Cadastro_Intro,
            FormatedString_TransferirGanhador_Mensagem,
            TransferirGanhador_CashbackInvalido,
            TransferirGanhador_Sucesso,
            TransferirGanhador_Falha,
            TransferirGanhador_Autossuficiente,
            MenuMeuCashback,
            CadastroInfo,
            LabelDesejoReceberNewsletter,
            FaleConoscoInfo,
            EmailContatoTrocaDevolucao,
            TelefoneContatoTrocaDevolucao,
            ContatoEnderecoCancelarPedido
        }

        // Os mesmos códigos de Model.BrindeCliente.CdStatus.
        public enum StatusBrinde
        {
            JaComVoce = 1,
            Cancelado = 2
        }
    }
}
