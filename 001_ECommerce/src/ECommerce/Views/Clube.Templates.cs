namespace eCommerce.Views
{
    public partial class Clube
    {
        // O cartão do grupo de brindes: o corpo é LoadTemplate
        private sealed class GrupoBrindeTemplateLoader
        {
            internal object[] parentValues;
            internal Clube root;

            /// <summary>
            /// The cards come from the page's LoadTemplate; root must be set before use.
            /// </summary>
            internal object LoadDataTemplate() => root.LoadTemplate();
        }
    }
}
