/*
 * App settings for one company: theme colours, images, institutional and legal texts, point-screen
 * messages, store links, contact data and the login block used to call the backend. The
 * constructor creates the InfoLogin holder, so a fresh Config can have its credentials filled in
 * right away. InfoLogin's Token is set at runtime and left out of JSON, while the user and
 * password are serialised along with the other settings.
 */
namespace Model
{
    public class Config
    {
        /// <summary>
        /// Creating InfoLogin here lets callers write Config.InfoLogin.Usuario without a null
        /// check, unless something later assigns null.
        /// </summary>
        public Config()
        {
            this.InfoLogin = new InfoLogin();
        }

        public int CdStatusClienteAtual { get; set; }
        public int CdEmpresa { get; set; }
        public string HeaderPrincipal { get; set; }
        public string HeaderSecundario { get; set; }
        public string HeaderTerciario { get; set; }
        public string IconesHeaderPrincipal { get; set; }
        public string CorLetraPrincipal { get; set; }
        public string CorLetraSecundario { get; set; }
        public string CorLetraTerciario { get; set; }
        public string BotaoPrincipalShadow { get; set; }
        public string FooterPrincipal { get; set; }
        public string FooterSecundario { get; set; }
        public string CorFundoPrincipal { get; set; }
        public string CorFundo { get; set; }
        public string CorLetra { get; set; }
        public string CorBotaoPrincipal { get; set; }
        public string CorBotaoSecundario { get; set; }
        public string CorBotao { get; set; }
        public string ImgPrincipal { get; set; }
        public string ImgPontos { get; set; }
        public string Historia { get; set; }
        public string Privacidade { get; set; }
        public string AppAndroid { get; set; }
        public string AppIOS { get; set; }
        public string SocialMediaFacebook { get; set; }
        public string SocialMediaInstagram { get; set; }
        public string SocialMediaYoutube { get; set; }
        public string TermoDeUso { get; set; }
        public string TextoPontos { get; set; }
        public string TextoMeusPontosTexto { get; set; }
        public string TextoPontosACompartliharTexto { get; set; }
        public string MsgQuantidadepontosInvalido { get; set; }
        public string MsgPontosTransferidosComSucesso { get; set; }
        public string MsgErroAoEnviarPontos { get; set; }
        public string MsgNaoPodeEnviarPontosParaVc { get; set; }
        public string TextoMsgFinalizarCarrinho { get; set; }
        public string TextoCarrinhoPontos { get; set; }
        public string NomeClube { get; set; }
        public string ImagemClube { get; set; }
        public string ImagemLogo { get; set; }
        public string ImagemLogoRodape { get; set; }
        public string ImagemProdutoSemFoto { get; set; }
        public string MensagemRodape { get; set; }
        public string CNPJ { get; set; }
        public string EmailSAC { get; set; }
        public string Endereco { get; set; }
        public string RazaoSocial { get; set; }
        public string LinkSite { get; set; }
        public string TelCentro { get; set; }
        public string TelBingen { get; set; }
        public string TelItaipava { get; set; }

        /// <summary>
        /// Deserialising a payload that has no InfoLogin key keeps the instance created by the
        /// constructor.
        /// </summary>
        public InfoLogin InfoLogin { get; set; }
    }

    /// <summary>
    /// Credentials for the backend session. Usuario and Senha are serialised, and the Token
    /// property below is not.
    /// </summary>
    public class InfoLogin
    {
        public string Usuario { get; set; }
        public string Senha { get; set; }
        /// <summary>
        /// [JsonIgnore] keeps the token out of serialised settings, so it has to be set again after
        /// settings are loaded.
        /// </summary>
        [Newtonsoft.Json.JsonIgnoreAttribute]
        public string Token { get; set; }
    }
}
