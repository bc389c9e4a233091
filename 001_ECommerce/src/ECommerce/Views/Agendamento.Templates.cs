/*
 * Supplies the views for Agendamento's data templates, and each nested loader keeps the root page.
 * Every call to LoadDataTemplate returns a new view. The payment and day loaders create content
 * from the root's CriarTemplateFormaPagamento or CriarTemplateDia, and the Pix loader takes the
 * Content of a page loaded from Agendamento's XAML. The on-delivery loader hands its state to
 * GrupoTemplate, whose card loader also attaches a tap that reaches the root's
 * TapGestureRecognizer_Tapped.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace eCommerce.Views
{
    public partial class Agendamento
    {
        private Agendamento pageAgendamento;
        private StackLayout StackLayoutSaldoCashback;
        private CheckBox chkUtilizaDescontoValor;
        private Label lblUtilizaCashback;
        private Frame FrameNaoNecessitaPagamento;
        private RadioButton RadioButtonPagamento;
        private RadioButton RadioButtonPagamentoNaEntrega;
        private Grid GridPix;
        private Frame FrameMeusCartoes;
        private CollectionView collectionView;
        private Entry entryCodSeg;
        private Entry entryTroco;
        private Frame FrameParcelamento;

        private abstract class Template
        {
            internal object[] parentValues;
            internal Agendamento root;
        }

        // Pagamento on-line: cartões salvos
        private sealed class PagamentoOnLineTemplate : Template
        {
            internal object LoadDataTemplate() => root.CriarTemplateFormaPagamento().CreateContent();
        }

        // Pagamento na entrega: grupo com os cartões aceitos
        private sealed class PagamentoNaEntregaTemplate : Template
        {
            /// <summary>
            /// The new GrupoTemplate gets this loader's parentValues and root, so the group view is
            /// built for the same page and context.
            /// </summary>
            internal object LoadDataTemplate() => new GrupoTemplate { parentValues = parentValues, root = root }.LoadDataTemplate();
        }

        // Pix: o corpo é Agendamento.xaml
        private sealed class PagamentoOnlinePixTemplate : Template
        {
            internal object LoadDataTemplate() => new ContentPage().LoadFromXaml(typeof(Agendamento)).Content;
        }

        // Dia de entrega com as janelas de horário
        private sealed class AgendaTemplate : Template
        {
            internal object LoadDataTemplate() => root.CriarTemplateDia().CreateContent();
        }

        private sealed partial class GrupoTemplate
        {
            internal object[] parentValues;
            internal Agendamento root;

            internal sealed partial class CartaoTemplate
            {
                internal object LoadDataTemplate()
                {
                    // The cast requires the payment template's root to be a Grid; any other root
                    // throws InvalidCastException.
                    var grid = (Grid)root.CriarTemplateFormaPagamento().CreateContent();
                    var toque = new TapGestureRecognizer();
                    toque.Tapped += root.TapGestureRecognizer_Tapped;
                    // Binding "." makes the CommandParameter the card's own data item, so the
                    // Tapped handler receives the item that was touched in its event arguments.
                    toque.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
                    grid.GestureRecognizers.Add(toque);
                    return grid;
                }
            }
        }
    }
}
