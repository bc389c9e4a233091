using eCommerce.ViewModel;
using eCommerce.Views.Conta;
using Model;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace eCommerce.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TransacaoDetalhe : ContentPage
    {
        TransacaoDetalheViewModel transacaoDetalheViewModel;
        Transacao _transacao;
        public TransacaoDetalhe(Transacao transacao)
        {
            InitializeComponent();
            _transacao = transacao;
            transacaoDetalheViewModel = new TransacaoDetalheViewModel(_transacao);
            BindingContext = transacaoDetalheViewModel;
        }
    }
}
