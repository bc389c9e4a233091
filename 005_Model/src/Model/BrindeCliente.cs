/*
 * Records a reward a customer has claimed, with its points cost, photo and three optional dates,
 * and derives a text status and a numeric status code from those dates. Each date property stores
 * and returns the value as given, with null staying null. Status and CdStatus check the dates in
 * the same order, so the text and the code always agree.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Model
{
   public class BrindeCliente
    {
        private DateTime? dataResgate;
        private DateTime? dataCompra;
        private DateTime? dataRetorno;

        public int Numero { get; set; }
        public int? Pontos { get; set; }
        public string Descricao { get; set; }
        public string UrlFoto { get; set; }
        
        public DateTime? DataResgate
        {
            // Convert.ToDateTime on a nullable that holds a value just unboxes that value, so the
            // getter returns what was set.
            get
            {
                if (!this.dataResgate.HasValue)
                    return null;
                else
                    return Convert.ToDateTime(this.dataResgate);
            }
            set
            {
                this.dataResgate = value;
            }
        }
        public DateTime? DataCompra {
            get
            {
                if (!this.dataCompra.HasValue)
                    return null;
                else
                    return Convert.ToDateTime(this.dataCompra);
            }
            set
            {
                this.dataCompra = value;
            }
        }
        public DateTime? DataRetorno {
            get
            {
                if (!this.dataRetorno.HasValue)
                    return null;
                else
                    return Convert.ToDateTime(this.dataRetorno);
            }
            set
            {
                this.dataRetorno = value;
            }
        }
        public string Status {
            // A purchase date takes priority over a return date: with both set, the status is the
            // first text, not the cancelled one.
            get
            {
                if (DataCompra.HasValue)
                    return "Já com você";
                if (DataRetorno.HasValue)
                    return "Cancelado";
                return "Aguardando você";
            }
        }
        
        public int CdStatus {
          // Mirrors Status with 1 for purchased, 2 for returned and 3 when neither date is set.
          // For example, DataRetorno set with DataCompra null gives 2.
          get
            {
                if (DataCompra.HasValue)
                    return 1;
                if (DataRetorno.HasValue)
                    return 2;
                return 3;
            }
        }
    }
}
