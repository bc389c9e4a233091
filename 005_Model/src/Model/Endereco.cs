/*
 * Stores one customer address: the customer key, an optional code and label, postal and location
 * fields, municipality code, recipient, notes and an optional e-commerce branch. The nullable
 * codes stay null until set.
 */
namespace Model
{
    public class Endereco
    {
        public string CdCliente { get; set; }
        public int? CdEndereco { get; set; }
        public string NomeEndereco { get; set; }
        public string Cep { get; set; }
        public string Estado { get; set; }
        public string Cidade { get; set; }
        public string Bairro { get; set; }
        public string Logradouro { get; set; }
        public string Numero { get; set; }
        public string Complemento { get; set; }
        public int? CdMunicipio { get; set; }
        public string Destinatario { get; set; }
        public string Obs { get; set; }
        public int? CdFilialEcom { get; set; }
    }
}
