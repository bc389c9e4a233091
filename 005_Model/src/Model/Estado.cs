/*
 * Pairs a numeric IBGE state code with the state's text code.
 */
namespace Model
{
    public class Estado
    {
        public int CdUfIbge { get; set; }
        public string CdEstado { get; set; }
    }
}
