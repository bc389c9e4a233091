/*
 * Response envelope with a Sucesso flag and an Erros array. The generic subclass adds typed Dados.
 */
namespace Model
{
    public class Resposta<T> : Resposta
    {
        public T Dados { get; set; }
    }

    public class Resposta
    {
        public bool Sucesso { get; set; }

        public string[] Erros { get; set; } 
    }
}
