/*
 * Code-behind for a page that binds one view model, reloads its payments each time the page
 * appears, and opens a swipe view's right-side items on tap.
 */
using System;
using eCommerce.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace eCommerce.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MeusCartoes : ContentPage
    {
        MeusCartoesViewModel meusCartoesViewModel;

        public MeusCartoes()
        {
            InitializeComponent();
            // Keeping this instance in the field lets OnAppearing load data into the same object
            // the bindings read.
            meusCartoesViewModel = new();
            BindingContext = meusCartoesViewModel;

        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            try
            {
                await meusCartoesViewModel.BuscaPagamentos();
                // The empty-view text is set only after a successful load with no items; an
                // exception skips it and shows its message instead.
                if (meusCartoesViewModel.Lista.Count == 0)
                {
                    collectionView.EmptyView = "Nenhum cartão encontrado!";
                }
            }
            catch (Exception e)
            {
                await Global.MessageService.ShowMessageAsync(e.Message, "Erro");
            }
        }

        void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            // If the sender is not a SwipeView, the cast gives null and the tap is ignored.
            var item = sender as SwipeView;
            if (item != null)
            {
                item.Open(OpenSwipeItem.RightItems, true);
            }
        }
    }
}
