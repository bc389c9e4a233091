/*
 * Chooses the list template for each payment item. Code 70 takes the Pix template; otherwise
 * Online picks between the online and on-delivery templates.
 */
using Model;
using Xamarin.Forms;

namespace eCommerce.Views.Componentes
{
    public class ListaPagamentosDataTemplateSelector : DataTemplateSelector
    {
        public DataTemplate PagamentoOnLine { get; set; }
        public DataTemplate PagamentoNaEntrega { get; set; }
        public DataTemplate PagamentoOnlinePix { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            var pagamento = item as EcomPgto;
            if (pagamento?.CdFormaPagamento == 70)
                return PagamentoOnlinePix;
            // An item that is not an EcomPgto, or one whose Online is null, falls through to
            // PagamentoNaEntrega.
            return pagamento?.Online == true ? PagamentoOnLine : PagamentoNaEntrega;
        }
    }
}
