/*
 * Holds the settings of one company. These include its code and name; the Servidor, Banco, Conta,
 * Senha and Porta fields; switches for CRM, e-commerce and cashback; the minimum app version and
 * whether it is enforced; app and site texts; contact details; and the menu option codes for
 * terms, privacy, about and returns pages. It has no logic, and every member is a plain property.
 */
namespace Model
{
    public class Empresa
    {
        public int Codigo { get; set; }
        public string Nome { get; set; }
        public string Servidor { get; set; }
        public string Banco { get; set; }
        public string Conta { get; set; }
        public string Senha { get; set; }
        public int Porta { get; set; }
        public string EmailGestor { get; set; }
        public int TrocaValorPorPonto { get; set; }
        public bool UsaCRM { get; set; }
        public bool UsaEcom { get; set; }
        public bool UsaCashback { get; set; }
        public string AppVersaoMinima { get; set; }
        public bool ObrigaVersaoAtualizada { get; set; }
        public string AppTxOfertaTV { get; set; }
        public string AppTxCupom { get; set; }
        public string LinkWhatsApp { get; set; }
        public bool ObrigaAvaliacaoPedido { get; set; }

        public int CdMenuOpcaoTermosDeUso { get; set; }
        public int CdMenuOpcaoPoliticaPrivacidade { get; set; }
        public int CdMenuOpcaoSobreNos { get; set; }
        public int CdMenuOpcaoTrocaDevolucao { get; set; }
        public string txModalSite { get; set; }
        public string TelefoneSAC { get; set; }
        public string EmailSAC { get; set; }
    }
}
