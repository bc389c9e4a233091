using System.ComponentModel.DataAnnotations;

namespace Model
{
    public class Descontos
    {
        public enum SituacaoDesconto
        {
            nenhum = 0,
            fixo = 1,            
            percentual = 2,
            valor = 4,
            fixoComAbertoPercentual = 3,
            fixoComAbertoValor = 5,
            abertoPercentualValor = 6,
            fixoComAbertoPercentualValor = 7
        }
    }
}
