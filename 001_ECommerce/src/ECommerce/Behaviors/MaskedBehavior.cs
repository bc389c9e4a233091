/*
 * Reformats an Entry's text on every change. It keeps only letters and digits, then walks a mask,
 * putting one kept character at each X and copying every other mask character as typed. Subclasses
 * either set a fixed Mask, as FormataCep does, or choose a mask from the stripped input by
 * overriding MascaraPara, as FormataCPFCNPJ does.
 */
using System.Linq;
using System.Text;
using Xamarin.Forms;

namespace eCommerce.Behaviors
{
    // Formata o texto digitado pela máscara: cada X recebe uma letra ou dígito, os outros caracteres são fixos.
    public class MaskedBehavior : Behavior<Entry>
    {
        public string Mask { get; set; }

        protected override void OnAttachedTo(Entry entry)
        {
            entry.TextChanged += OnEntryTextChanged;
            base.OnAttachedTo(entry);
        }

        protected override void OnDetachingFrom(Entry entry)
        {
            entry.TextChanged -= OnEntryTextChanged;
            base.OnDetachingFrom(entry);
        }

        /// <summary>
        /// Runs on every change with the characters already stripped, so a subclass can switch
        /// masks by input length.
        /// </summary>
        protected virtual string MascaraPara(string caracteres)
        {
            return Mask;
        }

        void OnEntryTextChanged(object sender, TextChangedEventArgs e)
        {
            var entry = (Entry)sender;
            string caracteres = new string((e.NewTextValue ?? "").Where(char.IsLetterOrDigit).ToArray());
            string mascara = MascaraPara(caracteres) ?? "";

            var texto = new StringBuilder();
            int i = 0;
            foreach (char m in mascara)
            {
                // The loop stops after the last typed character, so a literal that follows it is
                // not added: "01310" under "XXXXX-XXX" stays "01310", while "01310100" becomes
                // "01310-100".
                if (i == caracteres.Length)
                    break;
                texto.Append(m == 'X' ? caracteres[i++] : m);
            }

            // Setting Text raises TextChanged again. The second pass produces the same string, and
            // this check ends the loop.
            if (entry.Text != texto.ToString())
                entry.Text = texto.ToString();
        }
    }

    public class FormataCep : MaskedBehavior
    {
        public FormataCep()
        {
            Mask = "XXXXX-XXX";
        }
    }

    public class FormataCPFCNPJ : MaskedBehavior
    {
        protected override string MascaraPara(string caracteres)
        {
            // Up to 11 characters take the CPF mask ("12345678901" → "123.456.789-01"). A 12th
            // character switches to the CNPJ mask ("123456789012" → "12.345.678/9012").
            return caracteres.Length > 11 ? "XX.XXX.XXX/XXXX-XX" : "XXX.XXX.XXX-XX";
        }
    }
}
