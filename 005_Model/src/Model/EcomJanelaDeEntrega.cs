/*
 * Delivery slots grouped by day, with labels built against the device's current date. A day label
 * reads today, tomorrow or the pt-BR weekday name. Each slot's schedule text adds the date and
 * time range, and its ToString gives a short range or an express-delivery label. Because the
 * labels use DateTime.Now, the same object gives different text after midnight.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Model
{
    public class EcomJanelaDeEntrega
    {
        public DateTime Data { get; set; }
        public List<EcomEntrega> Janelas { get; set; }

        [JsonIgnore]
        public string DiaDaSemana
        {
            get
            {
                DateTime dataJanela = Data.Date;
                DateTime hoje = DateTime.Now.Date;
                // Compares only the dates, so any time on the current day counts as today.
                if (dataJanela == hoje)
                {
                    return "Hoje";
                }
                else if (dataJanela == hoje.AddDays(1))
                {
                    return "Amanhã";
                }
                else
                {                    
                    System.Globalization.CultureInfo ci = new System.Globalization.CultureInfo("pt-BR");
                    System.Globalization.DateTimeFormatInfo dtfi = ci.DateTimeFormat;
                    // pt-BR weekday names such as "segunda-feira" become "Segunda-Feira" after
                    // ToTitleCase, and cutting at the dash leaves "Segunda". "domingo" has no dash
                    // and becomes "Domingo".
                    string dia = ci.TextInfo.ToTitleCase(dtfi.GetDayName(dataJanela.DayOfWeek));
                    int indexOfDash = dia.IndexOf("-");
                    if (indexOfDash > 0) 
                    {
                        dia = dia.Substring(0, indexOfDash);
                    }
                    return dia;
                }
            }
        }
    }

    public class EcomEntrega
    {

        public int CdEntrega { get; set; }
        public int CdJanela { get; set; }
        public int DiaSemana { get; set; }
        public DateTime? DtInicio { get; set; }
        public DateTime? DtFim { get; set; }
        public string TxJanela { get; set; }

        public string Agendamento { 
            get {
                // Convert.ToDateTime of a null nullable returns DateTime.MinValue, so a slot with
                // no start falls to the weekday branch.
                DateTime dataJanela = Convert.ToDateTime(DtInicio).Date;
                DateTime hoje = DateTime.Now.Date;
                // For example, a slot today from 14:00 to 16:00 gives "Hoje entre 14:00 e 16:00".
                if (dataJanela == hoje) {
                    return string.Format("Hoje entre {0:HH:mm} e {1:HH:mm}", DtInicio, DtFim);
                } else if (dataJanela == hoje.AddDays(1)) {
                    return string.Format("Amanhã entre {0:HH:mm} e {1:HH:mm}", DtInicio, DtFim);
                } else {
                    System.Globalization.CultureInfo ci = new System.Globalization.CultureInfo("pt-BR");
                    System.Globalization.DateTimeFormatInfo dtfi = ci.DateTimeFormat;
                    string dia = ci.TextInfo.ToTitleCase(dtfi.GetDayName(dataJanela.DayOfWeek));
                    int indexOfDash = dia.IndexOf("-");
                    if (indexOfDash > 0)
                    {
                        dia = dia.Substring(0, indexOfDash);
                    }
                    // For a later day, this gives the short weekday name, day/month and time
                    // range, for example "Sexta dd/MM entre 14:00 e 16:00".
                    return string.Format("{0} {1:dd/MM} entre {2:HH:mm} e {3:HH:mm}", dia, dataJanela, DtInicio, DtFim);
                }
            }
        }

       public override string ToString()
        {
            // The express flag overrides the times, so an express slot never shows its range here.
            if (this.inEntregaExpressa)
                return "Entrega expressa";
            else
                return string.Format("Entre {0:HH:mm} e {1:HH:mm}", DtInicio, DtFim);
        }

        /// <summary>
        /// Set on the client only. [JsonIgnore] keeps it out of payloads in both directions.
        /// </summary>
        [JsonIgnore]
        public bool inEntregaExpressa { get; set; }
    }

}
