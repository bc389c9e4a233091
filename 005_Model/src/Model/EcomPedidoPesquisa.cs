/*
 * Records a customer's survey answers for one order: nullable scores with comments for the app or
 * site, the delivery and the products, plus the answer time and a Guid customer key.
 */
using System;

namespace Model
{
    public class EcomPedidoPesquisa
    {
        public int cdEmpresa { get; set; }
        public long cdPedido { get; set; }
        public DateTime? dtResposta { get; set; }
        public int? NotaAppSite { get; set; }
        public string ObsAppSite { get; set; }
        public int? NotaEntrega { get; set; }
        public string ObsEntrega { get; set; }
        public int? NotaProdutos { get; set; }
        public string ObsProdutos { get; set; }
        public Guid cdCliente { get; set; }
    }
}
