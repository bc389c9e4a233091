/*
 * Represents one entry of a customer's points statement and formats it for display as a signed
 * quantity, the balance after it, and its date.
 */
using System;
namespace Model
{
    public class Extrato
    {
        public string CdCliente { get; set; }
        public int Numero { get; set; }
        public int Quantidade { get; set; }
        public string Historico { get; set; }
        public int SaldoPontosFinal { get; set; }
        public string GdCupom { get; set; }

        private DateTime? data;
        public DateTime? Data
        {
            // Returns the stored value unchanged, and null stays null.
            get => data == null ? null : Convert.ToDateTime(data);
            set => data = value;
        }

        public String QtdFormatada
        {
            get
            {
                // Positive amounts get a plus sign, so 5 shows as +5, while -3 and 0 print as they
                // are.
                if (Quantidade > 0)
                    return string.Format("+{0}", Quantidade);
                else
                    return Quantidade.ToString();
            }
        }

        public String MsgDataSaldo
        {
            get
            {
                // A null Data formats as empty text, leaving only the part from > Saldo onward.
                return string.Format("{0:dd/MM/yy HH:mm} > Saldo: {1}", Data, SaldoPontosFinal);
            }
        }

        public bool RecebeuSaldo
        {
            get
            {
                // Zero counts as not received.
                return (Quantidade > 0);
            }
        }
    }
}
