namespace eCommerce.Views
{
    public partial class MeusPedidos
    {
        // O cartão do pedido (corpo em MeusPedidos.xaml.cs)
        private sealed partial class bm
        {
            internal object[] parentValues;
            internal MeusPedidos root;
        }

        // Um item do pedido: o corpo é LoadPedidoItemTemplate
        private sealed class bn
        {
            internal object[] parentValues;
            internal MeusPedidos root;

            internal object LoadDataTemplate() => root.LoadPedidoItemTemplate();
        }
    }
}
