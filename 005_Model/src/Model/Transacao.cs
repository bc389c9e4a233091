/*
 * Holds a transaction with its creation, confirmation and rejection times. The [JsonIgnore]
 * members are derived for display, and Json.NET neither writes nor reads them. Status,
 * BackgroundColor_Status and Obs all follow one precedence: a rejection date wins over a
 * confirmation date, and a transaction with neither is pending.
 */
using Newtonsoft.Json;
using System;

namespace Model
{
    public class Transacao
    {
        public Guid cdTransacao { get; set; }
        public Guid cdCliente { get; set; }
        public DateTime? dtCriacao { get; set; }
        public string Descricao { get; set; }
        public DateTime? dtConfirmacao { get; set; }
        public DateTime? dtRejeicao { get; set; }
        public string Motivo { get; set; }

        // **********PARA USO INTERNO******************
        [JsonIgnore]
        public string Status
        {
            get
            {
                // Rejection is checked first, so a row that has both dates reads as rejected.
                if (dtRejeicao != null)
                    return "Rejeitada ";

                else if (dtConfirmacao != null)
                    return "Confirmada ";
                
                else
                    return "Pendente";
            }
        }

        [JsonIgnore]
        public string BackgroundColor_Status
        {
            get
            {
                // Returns a hex color string, chosen by the same precedence as Status.
                if (dtRejeicao != null)
                    return "#FF3C3C";

                else if (dtConfirmacao != null)
                    return "#53B175";

                else
                    return "#FEA900";
            }
        }

        [JsonIgnore]
        public string Obs
        {
            get
            {
                // Each branch reads its local-time property only after checking that the matching
                // date is non-null. With no dates at all the text is empty.
                if (dtRejeicao != null)
                    return $"Rejeitada em {dtRejeicaoLocalTime:dd/MM/yy HH:mm}";

                else if (dtConfirmacao != null)
                    return $"Confirmada em {dtConfirmacaoLocalTime:dd/MM/yy HH:mm}";

                else if(dtCriacao != null)
                    return $"Criada em {dtCriacaoLocalTime:dd/MM/yy HH:mm}";

                else
                    return "";
            }
        }

        [JsonIgnore]
        public string UrlFotoTransacao
        {
            // Returns one fixed image address, the same for every transaction.
            get
            {
                return "https://media.vendor.example/Foto_Transacao.png";
            }
        }

        [JsonIgnore]
        public DateTime? dtCriacaoLocalTime
        {
            get
            {
                // Round-trips the value through current-culture text. That drops fractional
                // seconds and leaves the kind Unspecified, so ToLocalTime treats it as UTC, e.g.
                // 12:00 becomes 09:00 on a UTC−3 machine. dtCriacao must have a value.
                return DateTime.Parse(dtCriacao.ToString()).ToLocalTime();
            }
        }

        [JsonIgnore]
        public DateTime? dtRejeicaoLocalTime
        {
            get
            {
                // Uses the same text round-trip and UTC-to-local shift as dtCriacaoLocalTime, and
                // needs dtRejeicao to be set.
                return DateTime.Parse(dtRejeicao.ToString()).ToLocalTime();
            }
        }

        [JsonIgnore]
        public DateTime? dtConfirmacaoLocalTime
        {
            get
            {
                // Uses the same text round-trip and UTC-to-local shift as dtCriacaoLocalTime, and
                // needs dtConfirmacao to be set.
                return DateTime.Parse(dtConfirmacao.ToString()).ToLocalTime();
            }
        }
    }
}
