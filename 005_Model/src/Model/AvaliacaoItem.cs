/*
 * Holds one rating item with a checked flag and derives a hex colour from it, one value when
 * checked and another when not.
 */
using System.ComponentModel.DataAnnotations;

namespace Model
{
   public class AvaliacaoItem
    {
        public int CdAvaliacao { get; set; }
        public bool Marcada { get; set; }
        public string Cor
        {
            get
            {
                if (!this.Marcada)
                    return "#CCC";
                else
                    return "#FC0";
            }
        }
    }
}
