/*
 * Backs the club tab. On construction it loads the tab's banners and the user's coupons without
 * awaiting, so both run at once and report failures through the message service. Once banners
 * exist, a timer moves the banner position every five seconds. Tapping a banner with a link opens
 * it in the system browser after the user confirms, and ClicouCuponsCommand reloads the coupons.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Model;
using Util.Enum;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace eCommerce.ViewModel
{
    public class TabClubeViewModel : ViewModelBase
    {
        private ObservableCollection<EcomProduto> _cuponsParaLoja;
        private ObservableCollection<EcomBanner> banners;
        private int _posicaoBanner;
        private bool _bannersIsVisible;

        public ICommand ClicouBannerCommand { get; set; }
        public ICommand ClicouCuponsCommand { get; set; }
        public ObservableCollection<EcomProduto> CuponsParaLoja { get => _cuponsParaLoja; set { _cuponsParaLoja = value; Notify("CuponsParaLoja"); } }
        public ObservableCollection<EcomBanner> Banners { get => banners; set { banners = value; Notify("Banners"); } }
        public int PosicaoBanner { get => _posicaoBanner; set { _posicaoBanner = value; Notify("PosicaoBanner"); } }
        public bool BannersIsVisible { get => _bannersIsVisible; set { _bannersIsVisible = value; Notify("BannersIsVisible"); } }

        public TabClubeViewModel()
        {
            ClicouBannerCommand = new Command<EcomBanner>(async (ecomBanner) => await ClicouBanner(ecomBanner));
            ClicouCuponsCommand = new Command(async () => await ClicouCupom());

            Load();
            ClicouCupom();
        }

        private async Task ClicouCupom()
        {
            try
            {
                var cupons = await Api.Cliente.ListaMeusCuponsGetAsync();
                // An empty coupon list leaves the previous collection in place rather than
                // clearing it.
                if (cupons.Count > 0)
                    CuponsParaLoja = new ObservableCollection<EcomProduto>(cupons);
            }
            catch (Exception ex)
            {

                await Global.MessageService.ShowMessageAsync(ex.Message, "Erro");
            }
        }

        private async Task Load()
        {
            try
            {
                var banner = await Api.Banners.ListaBannersAppGetAsync(Global.CdEmpresa, TipoBanner.TabClube);
                if (banner.Count > 0)
                {
                    BannersIsVisible = true;
                    Banners = new ObservableCollection<EcomBanner>(banner);
                    // The callback returns true, so the timer keeps repeating. The index wraps by
                    // the banner count: with 3 banners the position runs 0, 1, 2, 0.
                    Device.StartTimer(TimeSpan.FromSeconds(5),
                    () => {
                        PosicaoBanner = (PosicaoBanner + 1) % Banners.Count;
                        return true;
                    });
                }
                else
                {
                    // With no banners the carousel is hidden and the collection is set to null.
                    BannersIsVisible = false;
                    Banners = null;
                }
            }
            catch (Exception ex)
            {

                await Global.MessageService.ShowMessageAsync(ex.Message, "Erro");
            }
        }

        private async Task ClicouBanner(EcomBanner ecomBanner)
        {
            // Banners without a link are ignored. An invalid URI or a browser failure shows a
            // generic error instead of the exception text.
            if (!string.IsNullOrEmpty(ecomBanner.link))
            {
                var result = await Global.MessageService.ShowMessageYesNoAsync("Você será redirecionado para um site fora do aplicativo. \n\nDeseja Continuar", "Site");
                if (result)
                {
                    try
                    {
                        await Browser.OpenAsync(new Uri(ecomBanner.link), BrowserLaunchMode.SystemPreferred);
                    }
                    catch (Exception)
                    {
                        await Global.MessageService.ShowMessageAsync("Não foi possível abrir a URL informada.", "Erro");
                    }
                }
            }
        }
    }
}
