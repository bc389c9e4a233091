using eCommerce.ViewModel;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace eCommerce.Views
{
    /// <summary>
    /// Classe responsavel pelo os pedidos do usuario.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MeusPedidos : ContentPage
    {
        #region Atributos

        private readonly MeusPedidosViewModel meusPedidosViewModel;

        #endregion

        #region Construtores

        /// <summary>
        /// Classe responsavel por inicializar uma nova instancia de <see cref="MeusPedidos"/>.
        /// </summary>
        public MeusPedidos()
        {
            InitializeComponent();
            // Must follow InitializeComponent, which creates listaPedidos; each item template
            // receives the list and this page as parent values.
            listaPedidos.ItemTemplate = new DataTemplate(new PedidoTemplate { parentValues = new object[] { listaPedidos, this }, root = this }.LoadDataTemplate);
            meusPedidosViewModel = new MeusPedidosViewModel();
            BindingContext = meusPedidosViewModel;
        }

        /// <summary>
        /// Quando estiver aparecendo na tela, exeucta o comando <see cref="MeusPedidosViewModel.LoadPedidoCommand"/>.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Runs on every appearance, not only the first, so orders reload whenever the user
            // returns to this page.
            meusPedidosViewModel.LoadPedidoCommand.Execute(null);
        }

        #endregion
    }
}
