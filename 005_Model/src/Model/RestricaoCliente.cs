/*
 * Links a CdRestricao code with a Restricao object that may be null.
 */
namespace Model
{
    public class RestricaoCliente
    {
        public int CdRestricao { get; set; }
        public Restricao Restricao { get; set; }
    }
}
