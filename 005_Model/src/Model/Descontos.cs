/*
 * Wraps the enum that codes which kinds of discount a customer has, as a sum of bit values.
 */
using System.ComponentModel.DataAnnotations;

namespace Model
{
    public class Descontos
    {
        // Soma dos descontos do cliente: fixo 1, aberto em percentual 2, aberto em valor 4.
        public enum SituacaoDesconto
        {
            /// <summary>
            /// Not marked [Flags], so each combination has its own named member. For example, fixed
            /// plus open value is 1 + 4 = 5, fixoComAbertoValor.
            /// </summary>
            nenhum = 0,
            fixo = 1,            
            percentual = 2,
            valor = 4,
            fixoComAbertoPercentual = 3,
            fixoComAbertoValor = 5,
            abertoPercentualValor = 6,
            fixoComAbertoPercentualValor = 7,

            /// <summary>
            /// These alias names share values with the members above. For example, Ativo is 4, the
            /// same as valor, so ToString on such a value may return either name.
            /// </summary>
            ValorFixo = fixo,
            Percentual = percentual,
            Ativo = valor,
            ValorFixoPercentual = fixoComAbertoPercentual,
            ValorFixoValor = fixoComAbertoValor,
            PercentualValor = abertoPercentualValor,
            Total = fixoComAbertoPercentualValor
        }
    }
}
