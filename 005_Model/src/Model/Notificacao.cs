/*
 * Plain settable record: an int id, two strings, an optional DateTime and the flag InLida.
 */
using System;

namespace Model
{
    public class Notificacao
    {
        public int IdNotificacao { get; set; }
        public string Titulo { get; set; }
        public string Mensagem { get; set; }
        public DateTime? Data { get; set; }
        public bool InLida { get; set; }
    }
}
