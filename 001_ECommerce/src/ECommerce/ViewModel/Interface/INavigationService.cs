/*
 * Lists the page changes the view models can request, one method per destination, and each returns
 * a Task so the caller can await the move before going on. The parameters carry what the
 * destination needs: an order, product, transaction or user to show, the isConvidado flag, or
 * identifiers such as cdGrupo, cdBanner or cdPedido.
 */
using Model;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace eCommerce.ViewModel.Interface
{
    public interface INavigationService
    {
        Task NavigateToFecharUltimaPage();
        Task NavigateToLogin();
        Task NavigateToTabMainPage(bool isConvidado);
        Task NavigateToAvaliacaoPedido(List<EcomPedidoPesquisa> Lista);
        /// <summary>
        /// Optional arguments default to null, here and for the Endereco below. Cadastro's
        /// constructor treats a null Cliente as a new registration for Global.CdEmpresa.
        /// </summary>
        Task NavigateToCadastro(Cliente clienteCarregado = null);
        Task NavigateToTermosDeUso();
        Task NavigateToMeusPedidos();
        Task NavigateToMeusEnderecos();
        Task NavigateToCadastroEndereco(Endereco endereco = null);
        Task NavigateToMeusCartoes();
        Task NavigateToCadastroCartao();
        Task NavigateToMeuQR();
        Task NavigateToPoliticaDePrivacidade();
        Task NavigateToTrocaDevolucao();
        Task NavigateToTrocarSenha();
        Task NavigateToNossasLojas();
        Task NavigateToNotificacoes();
        Task NavigateToSobreNos();
        Task NavigateToClube();
        Task NavigateToDescontos();
        Task NavigateToCashback();
        Task NavigateToMeuExtrato();
        Task NavigateToMeusBrindes();
        Task NavigateToTrocarBrindes(int cdGrupo);
        Task NavigateToSelecaoEndereco(bool isConvidado);
        Task NavigateToCarrinho();
        Task NavigateToAgendamento(EcomPedido carrinho);
        Task NavigateToProdutoDetalhe(EcomProduto produto, bool isConvidado);
        Task NavigateToBannerProduto(bool isConvidado, int cdBanner);
        Task NavigateToTransacao();
        Task NavigateToTransacaoDetalhe(Model.Transacao transacao);
        Task NavigateToExcluirContaInformativo(Usuario usuario);
        Task NavigateToCupomVerde();
        Task NavigateToExcluirConta(Usuario usuario);
        Task NavigateToPedidoPix(int cdPedido, EcomTransacao transacaoPix, int cdFilial);
        Task NavigateToTutorial(bool primeiraVez);
    }
}
