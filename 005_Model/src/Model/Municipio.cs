/*
 * Nome and Id are aliases that read and write NmMunicipio and CdMunicipio, so each pair shares one
 * stored value.
 */
namespace Model
{
    public class Municipio
    {
        public string CdEstado { get; set; }
        public int CdUfIbge { get; set; }
        public string NmMunicipio { get; set; }
        public string Nome
        {
            get
            {
                return NmMunicipio;
            }
            set
            {
                NmMunicipio = value;
            }
        }
        public int CdMunicipio { get; set; }
        /// <summary>
        /// Setting Id = 5 makes CdMunicipio 5, and the reverse also holds.
        /// </summary>
        public int Id
        {
            get
            {
                return CdMunicipio;
            }
            set
            {
                CdMunicipio = value;
            }
        }
    }
}
