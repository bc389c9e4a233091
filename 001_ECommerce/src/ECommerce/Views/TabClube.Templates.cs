/*
 * Template loaders for the club tab. Coupons get a ContentView loaded from TabClube's XAML, and
 * banners get content from the root's CreateBannerTemplate.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace eCommerce.Views
{
    public partial class TabClube
    {
        private TabClube pageTabClub;
        private IndicatorView indicatorView;

        // O cupom: o corpo é TabClube.xaml
        private sealed class CuponsTemplateLoader
        {
            internal TabClube Root;

            internal object LoadDataTemplate() => new ContentView().LoadFromXaml(typeof(TabClube));
        }

        // O banner: o corpo é CreateBannerTemplate
        private sealed class BannersTemplateLoader
        {
            internal TabClube Root;

            internal object LoadDataTemplate() => Root.CreateBannerTemplate().CreateContent();
        }
    }
}
