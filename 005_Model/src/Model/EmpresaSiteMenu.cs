/*
 * Models a company's site menu as a header with an ordered list of options. The constructor starts
 * Opcoes empty, so options can be added right away. Each option carries its menu and option codes,
 * order, name, a URL or HTML content, and InAtivo and InMesmaAba flags.
 */
using System.Collections.Generic;

namespace Model
{
    public class EmpresaSiteMenu
    {
        public EmpresaSiteMenu()
        {
            Opcoes = new List<EmpresaSiteMenuOpcao>();
        }

        public int CdEmpresa { get; set; }
        public int CdMenu { get; set; }
        public int Ordem { get; set; }
        public string Nome { get; set; }
        public bool InAtivo { get; set; }

        public List<EmpresaSiteMenuOpcao> Opcoes { get; set; }
    }

    public class EmpresaSiteMenuOpcao
    {
        public int CdEmpresa { get; set; }
        public int CdMenu { get; set; }
        public int CdOpcao { get; set; }
        public int Ordem { get; set; }
        public string NmOpcao { get; set; }
        public string URL { get; set; }
        public string HTML { get; set; }
        public bool InAtivo { get; set; }
        public bool InMesmaAba { get; set; }
    }
}
