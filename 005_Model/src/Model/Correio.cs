/*
 * Address data for a postal code lookup, with state and city details carrying area and IBGE code,
 * plus a list of neighbourhood names.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace Model
{
    public class Correio
    {
        /// <summary>
        /// The lower-case and snake_case names let Newtonsoft map same-named JSON keys without
        /// attributes.
        /// </summary>
        public string bairro { get; set; }

        public string cidade { get; set; }
        public string logradouro { get; set; }
        public EstadoInfo estado_info { get; set; }
        public string cep { get; set; }
        public CidadeInfo cidade_info { get; set; }
        public string estado { get; set; }

        /// <summary>
        /// Not filled by any code here, and stays null unless assigned.
        /// </summary>
        public List<string> lstBairros { get; set; }
    }

    public class CidadeInfo 
    {
        public string area_km2 { get; set; }
        public string codigo_ibge { get; set; }
    }

    public class EstadoInfo
    {
        public string area_km2 { get; set; }
        public string codigo_ibge { get; set; }
        public string nome { get; set; }
    }
}
