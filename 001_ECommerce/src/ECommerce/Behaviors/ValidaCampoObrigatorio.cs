/*
 * Paints an Entry's text and placeholder red whenever Valido rejects its text, and back to the
 * default colour when it passes. The check runs on each text change and again when focus leaves.
 * ValidaCep replaces the rule with an eight-digit test.
 */
using Xamarin.Forms;

namespace eCommerce.Behaviors
{
    // Campo obrigatório vazio fica em vermelho (ao digitar e ao sair do campo).
    public class ValidaCampoObrigatorio : Behavior<Entry>
    {
        protected override void OnAttachedTo(Entry entry)
        {
            entry.TextChanged += OnEntryChanged;
            entry.Unfocused += OnEntryChanged;
            base.OnAttachedTo(entry);
        }

        protected override void OnDetachingFrom(Entry entry)
        {
            entry.TextChanged -= OnEntryChanged;
            entry.Unfocused -= OnEntryChanged;
            base.OnDetachingFrom(entry);
        }

        /// <summary>
        /// Null, empty or whitespace-only text is invalid. Subclasses override this method to
        /// change the rule.
        /// </summary>
        protected virtual bool Valido(string texto)
        {
            return !string.IsNullOrWhiteSpace(texto);
        }

        void OnEntryChanged(object sender, System.EventArgs e)
        {
            var entry = (Entry)sender;
            bool valido = Valido(entry.Text);
            entry.PlaceholderColor = valido ? Color.Default : Color.Red;
            entry.TextColor = valido ? Color.Default : Color.Red;
        }
    }

    // CEP com 8 dígitos.
    public class ValidaCep : ValidaCampoObrigatorio
    {
        protected override bool Valido(string texto)
        {
            // Non-digits are dropped first, so a masked "01310-100" passes. Null counts as zero
            // digits and fails.
            return Util.Rotinas.RetiraCaracteresNaoNumericos(texto).Length == 8;
        }
    }
}
