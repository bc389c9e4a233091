/*
 * Opens app screens by pushing newly built pages onto the navigation stack of the application's
 * current main page, and closes the top screen by popping it. Each push or pop method reads
 * Application.Current.MainPage.Navigation again on every call, so it acts on whatever main page is
 * set at that moment, and the class keeps no state of its own. Before each push, the method looks
 * at the page on top of the stack and skips the push if that page already has the target type.
 * This stops repeated calls, such as quick double taps, from stacking the same screen twice. Pages
 * get their data through constructor arguments taken straight from the method parameters.
 */
using Model;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace eCommerce.Views.Implementacao
{
    /// <summary>
    /// Implements the view-model navigation interface so view models can ask for screens without
    /// referencing pages. Every member is virtual, so a subclass can replace any single navigation
    /// and inherit the rest.
    /// </summary>
    public class NavigationService : ViewModel.Interface.INavigationService
    {
        /// <summary>
        /// Pops the top page with animation. Like each push method here, it assumes at least one
        /// page is on the stack, because on an empty stack the index Count - 1 would be -1.
        /// </summary>
        public virtual async Task NavigateToFecharUltimaPage()
        {
            var nav = Application.Current.MainPage.Navigation;
            // The top page is the last entry of NavigationStack. Here the fetched page is used
            // only for the null test before popping.
            var item = nav.NavigationStack[nav.NavigationStack.Count - 1];
            if (item != null)
                await nav.PopAsync();
        }

        /// <summary>
        /// Pushes a new Login page unless a Login page is already on top. Example: with the stack
        /// [TabMainPage, Login], Count is 2 and index 1 gives the Login page, so the type test
        /// matches and nothing is pushed. With [TabMainPage], a Login page is pushed and the stack
        /// grows to two pages.
        /// </summary>
        public virtual async Task NavigateToLogin()
        {
            var nav = Application.Current.MainPage.Navigation;
            var item = nav.NavigationStack[nav.NavigationStack.Count - 1];
            // The guard checks only the topmost page, so a Login page lower in the stack does not
            // stop another one from being pushed on top.
            if (item != null && !(item is Login))
                await nav.PushAsync(new Login(), true);
        }
        /// <summary>
        /// The guest flag goes unchanged to the TabMainPage constructor. The same kind of flag is
        /// passed through the product, banner and address-selection navigations below.
        /// </summary>
        public virtual async Task NavigateToTabMainPage(bool isConvidado)
        {
            var nav = Application.Current.MainPage.Navigation;
            var item = nav.NavigationStack[nav.NavigationStack.Count - 1];
            if (item != null && !(item is TabMainPage))
                await nav.PushAsync(new TabMainPage(isConvidado), true);
        }

        /// <summary>
        /// The list of searched orders is passed to the new AvaliarPedido page as it is; this
        /// method neither reads nor changes it.
        /// </summary>
        public virtual async Task NavigateToAvaliacaoPedido(List<EcomPedidoPesquisa> Lista)
        {
            var nav = Application.Current.MainPage.Navigation;
            var item = nav.NavigationStack[nav.NavigationStack.Count - 1];
            if (item != null && !(item is AvaliarPedido))
                await nav.PushAsync(new AvaliarPedido(Lista), true);
        }

        /// <summary>
        /// clienteCarregado defaults to null, and that null goes unchanged into the Cadastro
        /// constructor when the caller supplies no client.
        /// </summary>
        public virtual async Task NavigateToCadastro(Cliente clienteCarregado = null)
        {
            var nav = Application.Current.MainPage.Navigation;
            var item = nav.NavigationStack[nav.NavigationStack.Count - 1];
            // The test is by type only, so a second call with a different client while Cadastro is
            // on top is ignored, and the form on screen keeps the client it was built with.
            if (item != null && !(item is Cadastro))
                await nav.PushAsync(new Cadastro(clienteCarregado), true);
        }

        public virtual async Task NavigateToTermosDeUso()
        {
            var nav = Application.Current.MainPage.Navigation;
            var item = nav.NavigationStack[nav.NavigationStack.Count - 1];
            if (item != null && !(item is TermosDeUso))
                await nav.PushAsync(new TermosDeUso(), true);
        }

        public virtual async Task NavigateToMeusPedidos()
        {
            var nav = Application.Current.MainPage.Navigation;
            var item = nav.NavigationStack[nav.NavigationStack.Count - 1];
            if (item != null && !(item is MeusPedidos))
                await nav.PushAsync(new MeusPedidos(), true);
        }

        public virtual async Task NavigateToMeusEnderecos()
        {
            var nav = Application.Current.MainPage.Navigation;
            var item = nav.NavigationStack[nav.NavigationStack.Count - 1];
            if (item != null && !(item is MeusEnderecos))
                await nav.PushAsync(new MeusEnderecos(), true);
        }

        /// <summary>
        /// Follows the same pattern as the others, except that item is declared as Page before it
        /// is assigned. A null endereco is passed to CadastroEndereco the same way as a supplied
        /// one.
        /// </summary>
        public virtual async Task NavigateToCadastroEndereco(Endereco endereco = null)
        {
            Page item = null;
            var nav = Application.Current.MainPage.Navigation;
            item = nav.NavigationStack[nav.NavigationStack.Count - 1];
            if (item != null && !(item is CadastroEndereco))
                await nav.PushAsync(new CadastroEndereco(endereco), true);
        }

        public virtual async Task NavigateToMeusCartoes()
        {
            var nav = Application.Current.MainPage.Navigation;
            var item = nav.NavigationStack[nav.NavigationStack.Count - 1];
            if (item != null && !(item is MeusCartoes))
                await nav.PushAsync(new MeusCartoes(), true);
        }
        public virtual async Task NavigateToCadastroCartao()
        {
            var nav = Application.Current.MainPage.Navigation;
            var item = nav.NavigationStack[nav.NavigationStack.Count - 1];
            if (item != null && !(item is CadastroCartao))
                await nav.PushAsync(new CadastroCartao(), true);
        }

        public virtual async Task NavigateToMeuQR()
        {
            var nav = Application.Current.MainPage.Navigation;
            var item = nav.NavigationStack[nav.NavigationStack.Count - 1];
            if (item != null && !(item is MeuQR))
                await nav.PushAsync(new MeuQR(), true);
        }
        public virtual async Task NavigateToPoliticaDePrivacidade()
        {
            var nav = Application.Current.MainPage.Navigation;
            var item = nav.NavigationStack[nav.NavigationStack.Count - 1];
            if (item != null && !(item is PoliticaDePrivacidade))
                await nav.PushAsync(new PoliticaDePrivacidade(), true);
        }
        public virtual async Task NavigateToTrocaDevolucao()
        {
            var nav = Application.Current.MainPage.Navigation;
            var item = nav.NavigationStack[nav.NavigationStack.Count - 1];
            if (item != null && !(item is TrocaDevolucao))
                await nav.PushAsync(new TrocaDevolucao(), true);
        }
        public virtual async Task NavigateToTrocarSenha()
        {
            var nav = Application.Current.MainPage.Navigation;
            var item = nav.NavigationStack[nav.NavigationStack.Count - 1];
            if (item != null && !(item is TrocarSenha))
                await nav.PushAsync(new TrocarSenha(), true);
        }
        public virtual async Task NavigateToNossasLojas()
        {
            var nav = Application.Current.MainPage.Navigation;
            var item = nav.NavigationStack[nav.NavigationStack.Count - 1];
            if (item != null && !(item is NossasLojas))
                await nav.PushAsync(new NossasLojas(), true);
        }
        public virtual async Task NavigateToNotificacoes()
        {
            var nav = Application.Current.MainPage.Navigation;
            var item = nav.NavigationStack[nav.NavigationStack.Count - 1];
            if (item != null && !(item is Notificacoes))
                await nav.PushAsync(new Notificacoes(), true);
        }
        public virtual async Task NavigateToSobreNos()
        {
            var nav = Application.Current.MainPage.Navigation;
            var item = nav.NavigationStack[nav.NavigationStack.Count - 1];
            if (item != null && !(item is SobreNos))
                await nav.PushAsync(new SobreNos(), true);
        }

        public virtual async Task NavigateToClube()
        {
            var nav = Application.Current.MainPage.Navigation;
            var item = nav.NavigationStack[nav.NavigationStack.Count - 1];
            if (item != null && !(item is Clube))
                await nav.PushAsync(new Clube(), true);
        }
        public virtual async Task NavigateToDescontos()
        {
            var nav = Application.Current.MainPage.Navigation;
            var item = nav.NavigationStack[nav.NavigationStack.Count - 1];
            if (item != null && !(item is Descontos))
                await nav.PushAsync(new Descontos(), true);
        }
        public virtual async Task NavigateToCashback()
        {
            var nav = Application.Current.MainPage.Navigation;
            var item = nav.NavigationStack[nav.NavigationStack.Count - 1];
            if (item != null && !(item is Cashback))
                await nav.PushAsync(new Cashback(), true);
        }
        public virtual async Task NavigateToMeuExtrato()
        {
            var nav = Application.Current.MainPage.Navigation;
            var item = nav.NavigationStack[nav.NavigationStack.Count - 1];
            if (item != null && !(item is MeuExtrato))
                await nav.PushAsync(new MeuExtrato(), true);
        }
        public virtual async Task NavigateToMeusBrindes()
        {
            var nav = Application.Current.MainPage.Navigation;
            var item = nav.NavigationStack[nav.NavigationStack.Count - 1];
            if (item != null && !(item is MeusBrindes))
                await nav.PushAsync(new MeusBrindes(), true);
        }
        /// <summary>
        /// cdGrupo goes only to the TrocarBrindes constructor and is not checked here, so zero or
        /// negative values reach the page as given.
        /// </summary>
        public virtual async Task NavigateToTrocarBrindes(int cdGrupo)
        {
            var nav = Application.Current.MainPage.Navigation;
            var item = nav.NavigationStack[nav.NavigationStack.Count - 1];
            if (item != null && !(item is TrocarBrindes))
                await nav.PushAsync(new TrocarBrindes(cdGrupo), true);
        }
        public virtual async Task NavigateToSelecaoEndereco(bool isConvidado)
        {
            var nav = Application.Current.MainPage.Navigation;
            var item = nav.NavigationStack[nav.NavigationStack.Count - 1];
            if (item != null && !(item is SelecaoEndereco))
                await nav.PushAsync(new SelecaoEndereco(isConvidado), true);
        }
        public virtual async Task NavigateToCarrinho()
        {
            var nav = Application.Current.MainPage.Navigation;
            var item = nav.NavigationStack[nav.NavigationStack.Count - 1];
            if (item != null && !(item is Carrinho))
                await nav.PushAsync(new Carrinho(), true);
        }
        /// <summary>
        /// The cart order object is handed to Agendamento as the caller supplied it; a second
        /// request while Agendamento is on top is dropped whatever cart it carries.
        /// </summary>
        public virtual async Task NavigateToAgendamento(EcomPedido carrinho)
        {
            var nav = Application.Current.MainPage.Navigation;
            var item = nav.NavigationStack[nav.NavigationStack.Count - 1];
            if (item != null && !(item is Agendamento))
                await nav.PushAsync(new Agendamento(carrinho), true);
        }
        /// <summary>
        /// If a ProdutoDetalhe page is already on top, a request for another product is dropped.
        /// Only the type of the top page is compared; the produto argument is never checked against
        /// the page on screen.
        /// </summary>
        public virtual async Task NavigateToProdutoDetalhe(EcomProduto produto, bool isConvidado)
        {
            var nav = Application.Current.MainPage.Navigation;
            var item = nav.NavigationStack[nav.NavigationStack.Count - 1];
            if (item != null && !(item is ProdutoDetalhe))
                await nav.PushAsync(new ProdutoDetalhe(produto, isConvidado), true);
        }
        /// <summary>
        /// Both values are passed to BannerProdutos in the order received, guest flag first and
        /// then cdBanner. A different cdBanner does not get past the guard if a BannerProdutos page
        /// is on top.
        /// </summary>
        public virtual async Task NavigateToBannerProduto(bool isConvidado, int cdBanner)
        {
            var nav = Application.Current.MainPage.Navigation;
            var item = nav.NavigationStack[nav.NavigationStack.Count - 1];
            if (item != null && !(item is BannerProdutos))
                await nav.PushAsync(new BannerProdutos(isConvidado, cdBanner), true);
        }
        public virtual async Task NavigateToTransacao()
        {
            var nav = Application.Current.MainPage.Navigation;
            var item = nav.NavigationStack[nav.NavigationStack.Count - 1];
            if (item != null && !(item is Transacao))
                await nav.PushAsync(new Transacao(), true);
        }
        /// <summary>
        /// The Model prefix fixes the parameter to the model type, so it is not confused with the
        /// Transacao that NavigateToTransacao creates above.
        /// </summary>
        public virtual async Task NavigateToTransacaoDetalhe(Model.Transacao transacao)
        {
            var nav = Application.Current.MainPage.Navigation;
            var item = nav.NavigationStack[nav.NavigationStack.Count - 1];
            if (item != null && !(item is TransacaoDetalhe))
                await nav.PushAsync(new TransacaoDetalhe(transacao), true);
        }
        /// <summary>
        /// This method and ExcluirConta below both pass along the Usuario object the caller gives
        /// them. Pushing one page does not block the other, because each guard tests only for its
        /// own page type.
        /// </summary>
        public virtual async Task NavigateToExcluirContaInformativo(Usuario usuario)
        {
            var nav = Application.Current.MainPage.Navigation;
            var item = nav.NavigationStack[nav.NavigationStack.Count - 1];
            if (item != null && !(item is ExcluirContaInformativo))
                await nav.PushAsync(new ExcluirContaInformativo(usuario), true);
        }
        public virtual async Task NavigateToCupomVerde()
        {
            var nav = Application.Current.MainPage.Navigation;
            var item = nav.NavigationStack[nav.NavigationStack.Count - 1];
            if (item != null && !(item is CupomVerde))
                await nav.PushAsync(new CupomVerde(), true);
        }
        public virtual async Task NavigateToExcluirConta(Usuario usuario)
        {
            var nav = Application.Current.MainPage.Navigation;
            var item = nav.NavigationStack[nav.NavigationStack.Count - 1];
            if (item != null && !(item is ExcluirConta))
                await nav.PushAsync(new ExcluirConta(usuario), true);
        }


        /// <summary>
        /// All three values go to the PedidoPix constructor in the same order. The guard blocks a
        /// second PedidoPix on top even when cdPedido or cdFilial differs.
        /// </summary>
        public virtual async Task NavigateToPedidoPix(int cdPedido, EcomTransacao transacaoPix, int cdFilial)
        {
            var nav = Application.Current.MainPage.Navigation;
            var item = nav.NavigationStack[nav.NavigationStack.Count - 1];
            if (item != null && !(item is PedidoPix))
                await nav.PushAsync(new PedidoPix(cdPedido, transacaoPix, cdFilial), true);
        }

        public virtual async Task NavigateToTutorial(bool primeiraVez)
        {
           
        }
    }
}
