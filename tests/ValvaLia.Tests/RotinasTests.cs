/*
 * Runs xUnit theories that check each Rotinas validator for CPF, CNPJ, e-mail and mobile numbers
 * against an expected true or false.
 */
using Util;
using Xunit;

namespace ValvaLia.Tests
{
    public class RotinasTests
    {
        /// <summary>
        /// The second case matches the first digit for digit except the last, so the final check
        /// digit alone makes it fail; all-repeated digits must also fail.
        /// </summary>
        [Theory]
        [InlineData("529.982.247-25", true)]
        [InlineData("52998224724", false)]
        [InlineData("11111111111", false)]
        public void Cpf(string cpf, bool valido) => Assert.Equal(valido, Rotinas.CpfValido(cpf));

        [Theory]
        [InlineData("11.222.333/0001-81", true)]
        [InlineData("11222333000180", false)]
        [InlineData("00000000000000", false)]
        public void Cnpj(string cnpj, bool valido) => Assert.Equal(valido, Rotinas.CnpjValido(cnpj));

        /// <summary>
        /// A null address must return false, not throw.
        /// </summary>
        [Theory]
        [InlineData("maria@valvalia.com.br", true)]
        [InlineData("maria@valvalia", false)]
        [InlineData(null, false)]
        public void Email(string email, bool valido) => Assert.Equal(valido, Rotinas.EmailValido(email));

        /// <summary>
        /// A ten-digit number without punctuation is expected to fail.
        /// </summary>
        [Theory]
        [InlineData("(11) 98765-4321", true)]
        [InlineData("1187654321", false)]
        public void Celular(string celular, bool valido) => Assert.Equal(valido, Rotinas.CelularValido(celular));
    }
}
