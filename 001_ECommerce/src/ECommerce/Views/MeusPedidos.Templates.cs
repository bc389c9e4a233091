namespace eCommerce.Views
{
    public partial class MeusPedidos
    {
        // O cartão do pedido (corpo em MeusPedidos.TemplatePedido.cs)
        private sealed partial class PedidoTemplate
        {
            internal object[] parentValues;
            internal MeusPedidos root;
        }

        // Um item do pedido: o corpo é LoadPedidoItemTemplate
        private sealed class PedidoItemTemplate
        {
            internal object[] parentValues;
            internal MeusPedidos root;

            /// <summary>
            /// Each call builds a new item tree through the page. root must be set before this is
            /// called.
            /// </summary>
            internal object LoadDataTemplate() => root.LoadPedidoItemTemplate();
        }
    }
}
