/*
 * Code-behind for the product view. The constructor wires the item templates and makes a new
 * ProdutoViewModel the BindingContext; ExecutaLoad runs the load command only once
 * Global.EcomEndereco is set. All subcategory frames share one highlight through UltimoFrame. When
 * a category expander opens, the view scrolls it to the top. It then walks the expander's visual
 * tree to the frame whose tap parameter matches the category's first subcategory, and highlights
 * and selects that frame as if it had been tapped.
 */
using eCommerce.ViewModel;
using Model;
using System;
using System.Linq;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace eCommerce.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Produto : ContentView
    {
        private readonly bool _IsConvidado;
        private readonly ProdutoViewModel produtoViewModel;
        /// <summary>
        /// The last highlighted frame; it stays null until the first selection.
        /// </summary>
        private Frame UltimoFrame { get; set; }

        public Produto(bool isConvidado)
        {
            _IsConvidado = isConvidado;
            InitializeComponent();
            // Must follow InitializeComponent, which creates scrollViewSecao and listViewProdutos.
            BindableLayout.SetItemTemplate((StackLayout)scrollViewSecao.Content, CriarTemplateCategoria());
            listViewProdutos.ItemTemplate = CriarTemplateProduto();
            produtoViewModel = new ProdutoViewModel(_IsConvidado);
            BindingContext = produtoViewModel;
        }

        public void ExecutaLoad()
        {
            if (Global.EcomEndereco != null)
            {
                produtoViewModel.LoadCommand.Execute(null);
            }
        }

        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            Frame MeuFrame = sender as Frame;
            if (MeuFrame != null)
            {
                // Tapping the frame that is already selected leaves its highlight unchanged; only
                // a different previous frame is reset to gray.
                if (UltimoFrame != null && UltimoFrame != MeuFrame)
                    UltimoFrame.BorderColor = Color.LightGray;
                MeuFrame.BorderColor = Color.FromHex(Global.CorFundo);
                UltimoFrame = MeuFrame;
            }
        }

        private async void Expander_Tapped(object sender, EventArgs e)
        {
            Expander ExpanderSecao = sender as Expander;
            if (ExpanderSecao != null)
            {
                // Only expanding triggers the scroll and auto-selection; collapsing does nothing.
                if (ExpanderSecao.IsExpanded)
                {
                    await scrollViewSecao.ScrollToAsync(ExpanderSecao, ScrollToPosition.Start, true);
                    // The expander's CommandParameter is unboxed as an int category code.
                    int cdCategoria = (int)ExpanderSecao.CommandParameter;
                    Categoria MeuCategoria = produtoViewModel.ListaCategorias.FirstOrDefault(c => c.cdEcomCategoria == cdCategoria);

                    // Stays 0 when the category has no subcategories, and then nothing is
                    // selected.
                    int cdSubCat = 0;
                    if (MeuCategoria.SubCategorias.Count > 0)
                    {
                        cdSubCat = MeuCategoria.SubCategorias.FirstOrDefault().cdEcomSubCategoria;

                        // The nested loops follow the layout StackLayout > ContentView >
                        // StackLayout > Grid > Frame down to the subcategory tiles. If that
                        // nesting changes, no frame will match.
                        foreach (StackLayout stkExpanders in ExpanderSecao.GetChildren().OfType<StackLayout>())
                        {
                            foreach (ContentView cntView in stkExpanders.GetChildren().OfType<ContentView>())
                            {
                                foreach (StackLayout stkView in cntView.GetChildren().OfType<StackLayout>())
                                {
                                    foreach (Grid grdView in stkView.GetChildren().OfType<Grid>())
                                    {
                                        foreach (Frame frameView in grdView.GetChildren().OfType<Frame>())
                                        {
                                            if (frameView.GestureRecognizers[0].GetType() == typeof(TapGestureRecognizer))
                                            {
                                                var teste = (frameView.GestureRecognizers[0] as TapGestureRecognizer).CommandParameter;
                                                // The boxed type is checked before unboxing, so
                                                // frames with a non-int parameter are skipped.
                                                if (teste.GetType() == typeof(int))
                                                {
                                                    if ((int)teste == cdSubCat)
                                                    {
                                                        // Does what a real tap does: highlight first, then
                                                        // run the command with the subcategory code.
                                                        this.TapGestureRecognizer_Tapped(frameView, e);
                                                        produtoViewModel.ClicouSubSecaoCommand.Execute(cdSubCat);
                                                        // Stops at the first matching frame.
                                                        return;
                                                    }
                                                }

                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
