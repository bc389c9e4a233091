/*
 * Shows a product's details, bound to a view model built from the product and the guest flag. A
 * quantity picker appears only when stock is positive and the product allows adding or removing.
 * When the picker loses focus, the chosen quantity goes back into the view model's product and
 * availability is rechecked.
 */
using eCommerce.CustomRenderes;
using eCommerce.ViewModel;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace eCommerce.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProdutoDetalhe : ContentPage
    {
        readonly ProdutoDetalheViewModel produtoDetalheViewModel;

        public ProdutoDetalhe(Model.EcomProduto produto, bool isConvidado)
        {
            InitializeComponent();

            produtoDetalheViewModel = new ProdutoDetalheViewModel(produto, isConvidado);

            this.BindingContext = produtoDetalheViewModel;

            List<int> numeros = new List<int>();

            if (produto.QtDisponivelInteiro > 0 && produto.inPermiteAdicionarRemoverProduto == true)
            {
                // Offers 0 up to stock, capped at 99, inclusive: stock 5 gives 0–5 (six items),
                // and stock 150 gives 0–99.
                numeros.AddRange(Enumerable.Range(0, Math.Min(99, produto.QtDisponivelInteiro) + 1));

                CustomPickerQtd.ItemsSource = numeros;
                // Set after ItemsSource so the current quantity can match an entry.
                CustomPickerQtd.SelectedItem = produto.QtdInteira;

                frameMaisMenos.IsVisible = true;
                lblTotal.IsVisible = true;
            }
            else
            { frameMaisMenos.IsVisible = false;
            lblTotal.IsVisible = false;
        }
        }

        private void CustomPicker_Unfocused(object sender, FocusEventArgs e)
        {
            Picker picker = sender as Picker;

            if (picker != null)
            {
                var produto = produtoDetalheViewModel.Produto;
                // A null selection converts to 0, so no choice means quantity zero.
                produto.QtdInteira = Convert.ToInt32(picker.SelectedItem);
                produtoDetalheViewModel.Produto = produto;
                produtoDetalheViewModel.VerificaDisponibilidade();
            }
        }
    }
}
