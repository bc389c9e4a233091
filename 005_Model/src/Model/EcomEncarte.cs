/*
 * A promotional flyer for a company, with an optional start and end date, a URL and a formatted
 * validity line.
 */
using System;

namespace Model
{
    public class EcomEncarte
    {
        //cdEncarte
        public int cdEncarte { get; set; }
        //cdEmpresa
        public int cdEmpresa { get; set; }
        //nmEncarte
        public string nmEncarte { get; set; }
        //dtInicio
        public DateTime? dtInicio { get; set; }
        //dtFim
        public DateTime? dtFim { get; set; }
        //urlEncarte
        public string urlEncarte { get; set; }
        /// <summary>
        /// A null date formats as empty text, so missing dates leave gaps in "Válido de  até ".
        /// </summary>
        public string validade { get { return string.Format("Válido de {0:dd/MM/yyyy} até {1:dd/MM/yyyy}", dtInicio, dtFim); } }
    }
}
