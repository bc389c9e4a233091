/*
 * Describes a branch: tax number, names and notes for the app, block flags, company and e-commerce
 * branch codes, order email, WhatsApp and phone numbers, and optional latitude and longitude.
 * Every member is a plain property.
 */
namespace Model
{
    public class Filial
    {
        public long CNPJ { get; set; }
        public string Nome { get; set; }
        public bool? Bloqueada { get; set; }
        public bool? BloqueadaAux { get; set; }
        public int? CdEmpresa { get; set; }
        public int cdFilialEcom { get; set; }
        public string AppNome { get; set; }
        public string AppObs { get; set; }
        public string EmailPedido { get; set; }
        public string WhatsAppNumero { get; set; }
        public string TelefoneNumero { get; set; }
        public decimal? GeoLatitude { get; set; }
        public decimal? GeoLongitude { get; set; }
    }
}
