/*
 * Settings per cdEmpresa: Codigo, Nome, a LiberaDescontos flag and two integer settings,
 * LiberaPrDesconto and LiberaValidadeDias.
 */
namespace Model
{
    public class StatusClube
    {
        public int cdEmpresa { get; set; }
        public int Codigo { get; set; }
        public string Nome { get; set; }
        public bool LiberaDescontos { get; set; }
        public int LiberaPrDesconto { get; set; }
        public int LiberaValidadeDias { get; set; }
    }
}
