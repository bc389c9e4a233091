/*
 * Helpers for checking CPF, CNPJ, e-mail and mobile numbers, stripping non-digits, hashing to
 * SHA-1 hex, and listing the states with their IBGE codes.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Util
{
    public static class Rotinas
    {
        public static string RetiraCaracteresNaoNumericos(string texto)
        {
            return new string((texto ?? "").Where(char.IsDigit).ToArray());
        }

        public static bool CpfValido(string cpf)
        {
            cpf = RetiraCaracteresNaoNumericos(cpf);
            // A number of one repeated digit, such as "11111111111", passes the check-digit math,
            // so it is rejected first.
            if (cpf.Length != 11 || cpf.Distinct().Count() == 1)
                return false;
            // For a CPF, the 10th digit uses weights 10 down to 2 over the first 9 digits, and the
            // 11th uses 11 down to 2 over the first 10.
            return DigitoVerificador(cpf, 9, 10) && DigitoVerificador(cpf, 10, 11);
        }

        public static bool CnpjValido(string cnpj)
        {
            cnpj = RetiraCaracteresNaoNumericos(cnpj);
            if (cnpj.Length != 14 || cnpj.Distinct().Count() == 1)
                return false;
            // For a CNPJ, the 13th digit uses weights 5 to 2 and then 9 to 2 over 12 digits; the
            // 14th uses 6 to 2 and then 9 to 2 over 13 digits.
            return DigitoVerificador(cnpj, 12, 5) && DigitoVerificador(cnpj, 13, 6);
        }

        // Módulo 11: pesos decrescentes a partir de pesoInicial (CNPJ volta a 9 depois de 2).
        private static bool DigitoVerificador(string numero, int posicao, int pesoInicial)
        {
            int soma = 0, peso = pesoInicial;
            for (int i = 0; i < posicao; i++)
            {
                soma += (numero[i] - '0') * peso;
                // Weights wrap back to 9 only when the start weight is below 10, which is the CNPJ
                // case. CPF weights simply fall to 2.
                peso = peso == 2 && pesoInicial < 10 ? 9 : peso - 1;
            }
            int resto = soma % 11;
            // A remainder of 0 or 1 means check digit 0; otherwise the digit is 11 minus the
            // remainder. Example: sum 295 gives 295 % 11 = 9, so the digit is 2.
            return numero[posicao] - '0' == (resto < 2 ? 0 : 11 - resto);
        }

        public static bool EmailValido(string email)
        {
            return !string.IsNullOrWhiteSpace(email) && Regex.IsMatch(email.Trim(), @"^[^@\s]+@[^@\s]+\.[^@\s]+$");
        }

        public static bool CelularValido(string celular)
        {
            // Only the digits are tested: two non-zero area digits, then a 9 and eight more
            // digits. "(11) 91234-5678" passes, but a 10-digit number fails.
            return Regex.IsMatch(RetiraCaracteresNaoNumericos(celular), @"^[1-9][1-9]9\d{8}$");
        }

        public static string SHA1(string texto)
        {
            byte[] hash = System.Security.Cryptography.SHA1.HashData(Encoding.UTF8.GetBytes(texto ?? ""));
            // Each byte becomes two lowercase hex digits, 40 characters in all.
            return string.Concat(hash.Select(b => b.ToString("x2")));
        }

        public static IEnumerable<Model.Estado> ListaEstados()
        {
            var ufs = new Dictionary<string, int>
            {
                ["AC"] = 12, ["AL"] = 27, ["AM"] = 13, ["AP"] = 16, ["BA"] = 29, ["CE"] = 23, ["DF"] = 53,
                ["ES"] = 32, ["GO"] = 52, ["MA"] = 21, ["MG"] = 31, ["MS"] = 50, ["MT"] = 51, ["PA"] = 15,
                ["PB"] = 25, ["PE"] = 26, ["PI"] = 22, ["PR"] = 41, ["RJ"] = 33, ["RN"] = 24, ["RO"] = 11,
                ["RR"] = 14, ["RS"] = 43, ["SC"] = 42, ["SE"] = 28, ["SP"] = 35, ["TO"] = 17
            };
            // The sequence is built again on each enumeration, in the dictionary's order.
            return ufs.Select(uf => new Model.Estado { CdEstado = uf.Key, CdUfIbge = uf.Value });
        }
    }
}
