/*
 * Plain data holder for a reward group of a company, with its name, photo URL and points kept as
 * text.
 */
using System.ComponentModel.DataAnnotations;

namespace Model
{
   public  class BrindeGrupo
    {
        public int CdBrindeGrupo { get; set; }
        public int CdEmpresa { get; set; }
        public string NmGrupo { get; set; }
        public string TxPontos { get;set; }
        public string UrlFoto { get; set; }
    }
}
