/*
 * Holds one order's Pix transaction, shows its QR code as an image and records the amount paid
 * once the server confirms payment. The order and branch codes from the constructor are kept only
 * for the confirmation call made by ConfirmaPagPix, which can be called again as needed.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using System.IO;

namespace eCommerce.ViewModel
{
    public class PedidoPixViewModel : ViewModelBase
    {
        private Model.EcomTransacao transacaoPix;

        public Model.EcomTransacao TransacaoPix
        {
            get { return transacaoPix; }
            set
            {
                transacaoPix = value;
                Notify(nameof(TransacaoPix));
            }

        }

        public ImageSource QrCode
        {
            get
            {
                // The Base64 text is decoded inside the stream factory, so it is decoded each time
                // the image asks for a stream. A null TransacaoPix or invalid Base64 throws at
                // that point.
                return ImageSource.FromStream(() => new MemoryStream(Convert.FromBase64String(this.TransacaoPix.QrCode)));
            }
        }

        private decimal _vlPagoPix;

        public decimal VlPagoPix
        {
            get { return _vlPagoPix; }
            set
            {
                _vlPagoPix = value;
                Notify(nameof(VlPagoPix));
            }
        }


        int CdPedido;
        int CdFilialEcom;

        public PedidoPixViewModel(Model.EcomTransacao _transacaoPix, int cdPedido, int cdFilial)
        {

            this.TransacaoPix = _transacaoPix;

            this.CdPedido = cdPedido;
            this.CdFilialEcom = cdFilial;

        }

        public async void ConfirmaPagPix()
        {
            try
            {
                var transacao = await Api.Ecommerce.ConfirmaPagamentoPixEfetivado(this.CdFilialEcom, this.CdPedido);
                // A null ValorPago becomes 0, so VlPagoPix stays at 0 until the server reports a
                // paid value.
                this.VlPagoPix = transacao.ValorPago.GetValueOrDefault();
            }
            catch (Exception)
            {
                // Sem resposta o pedido segue aguardando o pagamento: o timer da página consulta de novo.
            }
        }




    }
}
