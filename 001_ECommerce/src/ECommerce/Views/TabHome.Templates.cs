namespace eCommerce.Views
{
    public partial class TabHome
    {
        // Banners: o corpo é CreateBannerTemplate
        private object CarregarTemplateBanner1() => CreateBannerTemplate().CreateContent();

        /// <summary>
        /// Shares the factory with banner 1; each call builds fresh content from a new template.
        /// </summary>
        private object CarregarTemplateBanner2() => CreateBannerTemplate().CreateContent();

        // Ofertas da TV: o cartão do produto
        private object CarregarTemplateOferta() => CreateOfertaDaTVItem();

        // Cupons para a loja: o cartão com "Ativar oferta"
        private object CarregarTemplateCupom() => CreateOfertaItem();
    }
}
