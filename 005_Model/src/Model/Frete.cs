/*
 * Holds a carrier code, a freight code, a name, a deadline and a price, plus TxtValor, a display
 * form of the price.
 */
using System;

namespace Model
{
    public class Frete
    {
        public int cdTransportadora { get; set; }
        public int cdFrete { get; set; }
        public string Nome { get; set; }
        public DateTime Prazo { get; set; }
        public decimal Valor { get; set; }
        public string TxtValor {
            get
            {
                // N2 uses the current culture's separators, e.g. 1234.5 under pt-BR gives "R$
                // 1.234,50".
                return String.Format("R$ {0:N2}", Valor);
            }
        }
    }
}
