/*
 * Plain data holder for a reward a company offers: its codes, points cost, description, two photo
 * fields and a long product code.
 */
using System.ComponentModel.DataAnnotations;

namespace Model
{
   public class BrindeEmpresa
    {
        public int CdEmpresa { get; set; }
        public int Codigo { get; set; }
        public int QtPontos { get; set; }
        public string Descricao { get; set; }
        public string Foto { get; set; }
        public long CdSuperProduto { get; set; }
        public string UrlFoto { get; set; }
    }
}
