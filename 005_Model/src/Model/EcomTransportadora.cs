/*
 * Pairs a carrier code with an optional freight amount.
 */
namespace Model
{
    public class EcomTransportadora
    {
        public int Codigo { get; set; }
        public decimal? vlFrete { get; set; }
    }
}
