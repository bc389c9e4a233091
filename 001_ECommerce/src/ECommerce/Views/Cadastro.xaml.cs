/*
 * Opens the registration page in one of two ways. Given a loaded Cliente, it marks it EmEdicao,
 * retitles the page, relabels the save button and hides novoCadastro. Given null, it starts a new
 * Cliente for Global.CdEmpresa.
 */
using eCommerce.ViewModel;
using Model;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace eCommerce.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Cadastro : ContentPage
    {
        public Cadastro(Cliente clienteCarregado)
        {
            InitializeComponent();
            if (clienteCarregado != null)
            {
                clienteCarregado.EmEdicao = true;
                Title = "Meu perfil";
                btnSalvar.Text = "Salvar";
                novoCadastro.IsVisible = false;
            }
            BindingContext = new CadastroViewModel(clienteCarregado ?? new Cliente { CdEmpresa = Global.CdEmpresa });
        }
    }
}
