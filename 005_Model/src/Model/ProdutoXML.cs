/*
 * Product row with feed-style fields and two formatted views of them: txPrice fixes the number
 * format and txTitle normalizes capitalization.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace Model
{
    public class ProdutoXML
    {
        public int cdEmpresa { get; set; }
        public long id { get; set; }
        public string title { get; set; }
        public string description { get; set; }
        public string link { get; set; }
        public string image_link { get; set; }
        public string availability { get; set; }
        public decimal price { get; set; }
        public string brand { get; set; }
        public long gtin { get; set; }
        public string condition { get; set; }
        public string adult { get; set; }
        public string txPrice { 
            get 
            { 
                // en-US gives a dot for decimals and commas for groups whatever the server culture
                // is, e.g. 1234.5 becomes "1,234.50".
                return price.ToString("n2", new CultureInfo("en-US", false)); 
            } 
        }
        public string txTitle
        {
            get
            {
                // Lowercasing first matters because ToTitleCase leaves all-caps words unchanged,
                // e.g. "ARROZ tipo 1" becomes "Arroz Tipo 1". title must be non-null.
                return Regex.Replace(CultureInfo.CurrentCulture.TextInfo.ToTitleCase(title.ToLower()), "^[a-z]", m => m.Value.ToUpper());
            }
        }
    }
}
