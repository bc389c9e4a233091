/*
 * Holds user session and profile data for JSON exchange. Json.NET writes and reads the members
 * without [JsonIgnore], such as Token, Nome, Senha, Email, Cpf and the discount fields. The ids,
 * company flags, menu codes and login state are skipped in both directions.
 */
using System;
using Newtonsoft.Json;

namespace Model
{
    public class Usuario
    {
        /// <summary>
        /// Json.NET never sets Id, so a deserialized Usuario has Id 0 until code assigns it.
        /// </summary>
        [JsonIgnore]
        public int Id { get; set; }
        public string Token { get; set; }
        public Guid? CdCliente { get; set; }
        public int? CdEmpresa { get; set; }
        public string Nome { get; set; }
        public string Senha { get; set; }
        public string Email { get; set; }
        public string Cpf { get; set; }
        public bool inCNPJ { get; set; }
        [JsonIgnore]
        public int CdStatusClube { get; set; }
        /// <summary>
        /// These share their names with StatusClube's fields, but here they are nullable and
        /// LiberaPrDesconto is a decimal.
        /// </summary>
        public bool LiberaDescontos { get; set; }
        public decimal? LiberaPrDesconto { get; set; }
        public int? LiberaValidadeDias { get; set; }
        [JsonIgnore]
        public bool UsaCRM { get; set; }
        [JsonIgnore]
        public bool UsaECOM { get; set; }
        [JsonIgnore]
        public bool UsaCashback { get; set; }
        [JsonIgnore]
        public DateTime? DtUltimoLogin { get; set; }
        [JsonIgnore]
        public bool IsConvidado { get; set; }
        [JsonIgnore]
        public int CdMenuOpcaoTermosDeUso { get; set; }
        [JsonIgnore]
        public int CdMenuOpcaoPoliticaPrivacidade { get; set; }
        [JsonIgnore]
        public int CdMenuOpcaoSobreNos { get; set; }
        [JsonIgnore]
        public int CdMenuOpcaoTrocaDevolucao { get; set; }
        [JsonIgnore]
        public string AppTxOfertaTV { get; set; }
        [JsonIgnore]
        public string AppTxCupom { get; set; }
        [JsonIgnore]
        public bool ObrigaAvaliacaoPedido { get; set; }
        [JsonIgnore]
        public string NmEmpresa { get; set; }
        public bool acessoSiteCRM { get; set; }
        /// <summary>
        /// Json.NET skips both visitor and login flags, while idUsuarioVisitante is serialized.
        /// </summary>
        [JsonIgnore]
        public bool UsuarioLogado { get; set; }
        [JsonIgnore]
        public bool UsuarioVisitante { get; set; }
        public Guid? idUsuarioVisitante { get; set; }
    }
}
