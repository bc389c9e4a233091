/*
 * Shows one transaction's details: the constructor stores the given transaction, wraps it in a
 * view model and makes that the page's binding source.
 */
using eCommerce.ViewModel;
using Model;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace eCommerce.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TransacaoDetalhe : ContentPage
    {
        TransacaoDetalheViewModel transacaoDetalheViewModel;
        Model.Transacao _transacao;
        public TransacaoDetalhe(Model.Transacao transacao)
        {
            InitializeComponent();
            _transacao = transacao;
            transacaoDetalheViewModel = new TransacaoDetalheViewModel(_transacao);
            // XAML bindings built by InitializeComponent resolve their paths against this view
            // model.
            BindingContext = transacaoDetalheViewModel;
        }
    }
}
