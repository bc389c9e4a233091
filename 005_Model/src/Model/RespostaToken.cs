/*
 * Like Resposta, except that dados and sucesso are both plain strings.
 */
namespace Model
{
    public class RespostaToken
    {
        public string dados { get; set; }
        public string sucesso { get; set; }
    }
}
