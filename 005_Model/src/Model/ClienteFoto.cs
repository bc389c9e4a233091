/*
 * Pairs a customer id with that customer's photo, stored as a string.
 */
using Newtonsoft.Json;
using System;

namespace Model
{
    public class ClienteFoto
    {
        public Guid CdCliente { get; set; }
        public string Foto { get; set; }
        
    }
}
