/*
 * Describes one site menu entry for a company: its name, link, display order, active flag and
 * InMesmaAba flag.
 */
namespace Model
{
    public class EcomSiteMenu
    {
        public int CdEmpresa { get; set; }
        public int NrMenu { get; set; }
        public string NmMenu { get; set; }
        public string LinkURL { get; set; }
        public int Ordem { get; set; }
        public bool InAtivo { get; set; }
        public bool InMesmaAba { get; set; }
    }
}
