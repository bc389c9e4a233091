/*
 * Customer profile built on Usuario, with contact, address, points and cashback fields that take
 * part in JSON, and a set of [JsonIgnore] helpers for screens. The helpers turn the single-letter
 * Sexo code into three check flags and a label, and format the inherited Cpf, the CEP, the phone
 * number, the restriction list and the name initials for display. These helpers are left out of
 * Newtonsoft serialisation, so they never travel to or from the server.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Model
{
   public class Cliente : Usuario

    {
        public string Celular { get; set; }
        public ClienteFoto Foto { get; set; }
        public DateTime? Nascimento { get; set; } 
        public string Cep { get; set; } 
        public string Estado { get; set; } 
        public string Cidade { get; set; }
        public int? CdMunicipio { get; set; } 
        public string Bairro { get; set; } 
        public string Logradouro { get; set; } 
        public string Numero { get; set; } 
        public string Complemento { get; set; } 
        public int CdProfissao { get; set; }
        public bool ReceberPropaganda { get; set; }
        public string NomeCompleto { get; set; } 
        public string Instagram { get; set; } 
        public string FaceBook { get; set; }
        public decimal pDesconto { get; set; }
        public decimal SaldoCashBack { get; set; }
        public int SaldoPontos { get; set; }
        public string RegistroProfissional { get; set; }
        public bool CadastradoApp { get; set; }
        public string Sexo { get; set; }
        public List<RestricaoCliente> Restricoes { get; set; }
        public Profissao Profissao { get; set; }

        #region TelaRegistrarSenha 

        /// <summary>
        /// [JsonIgnore] keeps these screen-only fields out of both serialisation and
        /// deserialisation with Newtonsoft.
        /// </summary>
        [JsonIgnore]
        public bool EmEdicao { get; set; }

        #endregion

        #region TelaRegistrar

        [JsonIgnore]
        public string Confirmacao { get; set; }

        [JsonIgnore]
        public string EmailConfirmacao { get; set; }

        #endregion

        #region Página Restrições

        /// <summary>
        /// These flags are independent of the Restricoes list: nothing in this class copies values
        /// between them.
        /// </summary>
        [JsonIgnore]
        public bool Vegetariano { get; set; }
        [JsonIgnore]
        public bool Vegano { get; set; }
        [JsonIgnore]
        public bool Kosher { get; set; }
        [JsonIgnore]
        public bool SemGluten { get; set; }
        [JsonIgnore]
        public bool SemLactose { get; set; }
        [JsonIgnore]
        public bool SemAcucar { get; set; }

        #endregion

        #region Página Sexo

        /// <summary>
        /// Works like a radio button over Sexo. Setting one flag to true makes the other two read
        /// false. Setting a flag to false does nothing, so clearing a choice means setting a
        /// different flag.
        /// </summary>
        [JsonIgnore]
        public bool SexoMasculino
        {
            get
            {
                if (this.Sexo == "M")
                    return true;
                else
                    return false;
            }
            set
            {
                if (value)
                {
                    this.Sexo = "M";
                }
            }
        }
        [JsonIgnore]
        public bool SexoFeminino
        {
            get
            {
                if (this.Sexo == "F")
                    return true;
                else
                    return false;
            }
            set
            {
                if (value)
                {
                    this.Sexo = "F";
                }
            }
        }
        [JsonIgnore]
        public bool SexoOutros
        {
            get
            {
                if (this.Sexo == "X")
                    return true;
                else
                    return false;
            }
            set
            {
                if (value)
                {
                    this.Sexo = "X";
                }
            }
        }

        #endregion

        #region Página Perfil

        [JsonIgnore]
        public string CidadeEstadoExtenso
        {
            get
            {
                // Joins without checks, so a missing city and state give just ", ".
                return this.Cidade + ", " + this.Estado;
            }
        }
        [JsonIgnore]
        public string SexoExtenso
        {
            get
            {
                // Null or any code other than M, F and X falls to the default label.
                switch (this.Sexo)
                {
                    case "M":
                        return "Masculino";
                    case "F":
                        return "Feminino";
                    case "X":
                        return "Outros";
                    default:
                        return "Não Informado";
                }
            }
        }
        [JsonIgnore]
        public string RestricoesExtenso
        {
            get
            {
                // Builds ", a, b" and then cuts off the first two characters. A null list counts
                // as empty. A null entry or a null Restricao adds an empty part.
                string restricao = string.Empty;
                foreach (RestricaoCliente r in Restricoes ?? new List<RestricaoCliente>())
                {
                    restricao += ", " + r?.Restricao?.NmRestricaoCliente;
                }

                // For example, two restrictions "A" and "B" give ", A, B", which becomes "A, B".
                // No entries, or a single null one (just ", "), gives the no-restrictions text.
                if (string.IsNullOrEmpty(restricao) || restricao.Length <= 2)
                    return "Sem Restrições";
                else
                    return restricao.Substring(2);
            }
        }
        [JsonIgnore]
        public string CpfExtenso
        {
            get
            {
                // Parses Cpf as an unsigned number and reinserts the separators, padding leading
                // zeros back. For example, "12345678901" becomes "123.456.789-01". Text with
                // non-digits throws a FormatException.
                return Convert.ToUInt64(this.Cpf).ToString(@"000\.000\.000\-00");
            }
        }
        [JsonIgnore]
        public string CepExtenso
        {
            get
            {
                // For example, "01310100" becomes "01310-100". Parsing as a number drops a leading
                // zero, and the mask puts it back.
                return Convert.ToUInt64(this.Cep).ToString(@"00000\-000");
            }
        }
        [JsonIgnore]
        public string CelularExtenso
        {
            get
            {
                string mascaraCelular = this.Celular;
                // Reads Length directly, so a null Celular throws. Lengths other than 8 to 11
                // return the raw text unchanged.
                switch (this.Celular.Length)
                {
                    case 8:
                        mascaraCelular = Convert.ToUInt64(this.Celular).ToString(@"0000\-0000");
                        break;
                    case 9:
                        mascaraCelular = Convert.ToUInt64(this.Celular).ToString(@"00000\-0000");
                        break;
                    case 10:
                        mascaraCelular = Convert.ToUInt64(this.Celular).ToString(@"(00) 0000\-0000");
                        break;
                    case 11:
                        // For example, "12345678901" becomes "(12) 34567-8901". With 10 digits,
                        // the area code is followed by four digits instead.
                        mascaraCelular = Convert.ToUInt64(this.Celular).ToString(@"(00) 00000\-0000");
                        break;
                    default: break;
                }

                return mascaraCelular;
            }
        }
        [JsonIgnore]
        public string IniciaisDoNome
        {
            get
            {
                string iniciais = string.Empty;
                // Takes the first letter of the first and last space-separated words and
                // upper-cases them. For example, "ana maria souza" gives "AS", "ana" gives "A",
                // and empty or whitespace gives "".
                if (!string.IsNullOrWhiteSpace(this.NomeCompleto))
                {
                    string[] vetNome = this.NomeCompleto.Trim().Split(" ");

                    if (vetNome.Length != 0)
                    {
                        if (vetNome.Length > 1)
                        {
                            iniciais = vetNome[0].Substring(0, 1) + vetNome[vetNome.Length - 1].Substring(0, 1);
                        }
                        else
                        {
                            iniciais = vetNome[0].Substring(0, 1);
                        }
                    }
                }

                return iniciais.ToUpper();
            }
        }

        #endregion
    }
}
