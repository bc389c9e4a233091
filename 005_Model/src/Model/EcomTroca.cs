/*
 * Lists change options by code and name, and the nested enum fixes the values 0, 1 and 2. ToString
 * returns Nome, so formatting an instance shows that name.
 */
namespace Model
{
    public class EcomTroca
    {
        public enum AceitaTroca
        {
            Nao = 0,
            Sim = 1,
            Contato = 2
        }

        public int Codigo { get; set; }
        public string Nome { get; set; }

        public override string ToString()
        {
            return Nome;
        }
    }
}
