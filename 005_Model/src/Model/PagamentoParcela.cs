/*
 * Pairs an installment count (a byte, 0–255) with a message, and ToString returns that message.
 */
namespace Model
{
    public class PagamentoParcela
    {
        public byte qtdParcelas { get; set; }
        public string Mensagem { get; set; }

        public override string ToString()
        {
            return Mensagem;
        }
    }
}
