/*
 * Carries a transaction id, an authorization string and a paid amount that may be null.
 */
namespace Model
{
    public class PIX
    {
        public string IdTransacao { get; set; }
        public string Autorizacao { get; set; }
        public decimal? vlPago { get; set; }
    }
}
