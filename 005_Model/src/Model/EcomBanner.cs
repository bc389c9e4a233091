/*
 * Plain data for a store banner: its name, type code and name, link, image URL and a product
 * count.
 */
namespace Model
{
    public class EcomBanner
    {
        public int cdBanner { get; set; }
        public string nmBanner { get; set; }
        public int? cdEcomBannerTipo { get; set; }
        public string nmEcomBannerTipo { get; set; }
        public string link { get; set; }
        public string urlFoto { get; set; }

        public int qtProdutos { get; set; }
    }
}
