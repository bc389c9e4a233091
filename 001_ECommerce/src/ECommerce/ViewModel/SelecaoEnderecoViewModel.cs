/*
 * Lets the user pick a delivery or pickup address and applies that choice to the cart. LoadCommand
 * fills _enderecos: guests get the company's visitor addresses and signed-in users get their own.
 * FiltraLista then builds the bound Lista from _enderecos according to the chosen mode. Selecting
 * an address runs SelecionouEndereco, which for signed-in users decides whether the cart must be
 * emptied, asks before emptying it, and starts a new cart or alters the current one through the
 * API. It then stores the address in Global.EcomEndereco and closes the page, with IsBusy keeping
 * both async operations from overlapping.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Model;
using Util;
using Xamarin.Forms;

namespace eCommerce.ViewModel
{
    public class SelecaoEnderecoViewModel : ViewModelBase
    {
        /// <summary>
        /// Set once in the constructor; in guest mode only pickup addresses are listed and
        /// selecting one skips every cart call.
        /// </summary>
        private readonly bool _IsConvidado;

        private bool _isBusy;
        public bool IsBusy { get => _isBusy; set { _isBusy = value; Notify("IsBusy"); } }

        private bool _podeRetirar;
        public bool PodeRetirar { get => _podeRetirar; set { _podeRetirar = value; Notify("PodeRetirar"); } }

        private bool _existeEntregaExpressa;
        public bool ExisteEntregaExpressa { get => _existeEntregaExpressa; set { _existeEntregaExpressa = value; Notify("ExisteEntregaExpressa"); } }
        
        private string _txtObsEntregaExpressa;
        public string TxtObsEntregaExpressa { get => _txtObsEntregaExpressa; set { _txtObsEntregaExpressa = value; Notify("TxtObsEntregaExpressa"); } }

        private bool _selecionouEntregaExpressa;
        public bool SelecionouEntregaExpressa { get => _selecionouEntregaExpressa; set { _selecionouEntregaExpressa = value; Notify("SelecionouEntregaExpressa"); } }

        private ObservableCollection<EcomCEP> _lista;
        public ObservableCollection<EcomCEP> Lista { get => _lista; set { _lista = value; Notify("Lista"); } }

        /// <summary>
        /// Unfiltered result of the last load; FiltraLista does nothing while it is still null.
        /// </summary>
        private List<EcomCEP> _enderecos;
        public ICommand NovoEnderecoCommand { get; set; }
        public ICommand SelecionouEnderecoCommand { get; set; }
        public ICommand LoadCommand { get; set; }


        public SelecaoEnderecoViewModel(bool isConvidado)
        {
            _IsConvidado = isConvidado;

            NovoEnderecoCommand = new Command(async () => await Global.NavigationService.NavigateToCadastroEndereco(null));
            SelecionouEnderecoCommand = new Command<EcomCEP>(async (endereco) => await SelecionouEndereco(endereco));
            LoadCommand = new Command(async () => await BuscaEnderecos());
        }

        /// <summary>
        /// Returns before the try when a load or selection is already running, so a second tap
        /// cannot start parallel cart calls.
        /// </summary>
        private async Task SelecionouEndereco(EcomCEP endereco)
        {
            if (IsBusy)
                return;

            try
            {
                // A store code of zero means no store serves the address; the user is told and the
                // page stays open with nothing changed.
                if (endereco.CdFilialEcom == 0)
                {
                    await Global.MessageService.ShowMessageAsync("Infelizmente esse endereço ainda não é atendido por nenhuma de nossas lojas!","Erro");
                    return;
                }

                IsBusy = true;

                if (!_IsConvidado)
                {
                    var mensagem = "Os produtos existentes no carrinho serão excluídos. \n\n Deseja limpar o carrinho?";

                    bool existeProdutoNaoEntregaExpressa = false;

                    var carrinho = await Api.Ecommerce.CarrinhoGetAsync();
                    // A null global address counts as not express. Example: moving from a regular
                    // address to an express one while the cart holds any item whose
                    // inEntregaExpressa is false switches the prompt text and forces the cart to
                    // be emptied.
                    if (!(Global.EcomEndereco?.EntregaExpressa ?? false) && endereco.EntregaExpressa && carrinho != null)
                    {
                        if (carrinho.Itens.Where(I=>!I.inEntregaExpressa).Count() > 0)
                        {
                            existeProdutoNaoEntregaExpressa = true;
                            mensagem = "Existem produtos no carrinho que não são de Entrega expressa. \n\nDeseja limpar o carrinho?";
                        }
                    }

                    
                    //Se não entrega expressa, limpara o carrinho
                    if (existeProdutoNaoEntregaExpressa
                    || Global.EcomEndereco?.CdFilialEcom != endereco.CdFilialEcom)
                    {
                        // The confirmation is asked only when the cart has items. Declining closes
                        // the page without storing the new address. Accepting empties the cart and
                        // broadcasts "AtualizarCarrinho" so subscribers such as
                        // TabComprarViewModel refresh their counts.
                        if (await Api.Ecommerce.QtdItensCarrinhoGetAsync() > 0)
                        {
                            var result = await Global.MessageService.ShowMessageYesNoAsync(mensagem, "Trocar endereço");
                            if (result)
                            {
                                var resultDelete = await Api.Ecommerce.LimparCarrinhoDeleteAsync();
                                MessagingCenter.Send<ViewModelBase, EcomProduto>(this, "AtualizarCarrinho", new EcomProduto());
                            }
                            else
                            {
                                await Global.NavigationService.NavigateToFecharUltimaPage();
                                return;
                            }
                        }
                    }

                    // Global.EcomEndereco has not changed yet, so this repeats the decision above.
                    // When no address was chosen before, the null store code differs from every
                    // int, so the first selection always starts a new cart. Otherwise the same
                    // cart is kept and only its address, pickup and express flags are updated.
                    if (existeProdutoNaoEntregaExpressa || Global.EcomEndereco?.CdFilialEcom != endereco.CdFilialEcom)
                    {
                        var novoPedido = await Api.Ecommerce.IniciarCarrinhoPostAsync(new EcomPedidoInfo()
                        {
                            CdClienteEndereco = endereco.CdEndereco,
                            CdFilialEcom = endereco.CdFilialEcom,
                            RetiraNaLoja = endereco.EnderecoDeRetirada,
                            EntregaExpressa = endereco.EntregaExpressa
                        });
                        
                        // The text returned when a cart is started is kept on the address as its
                        // notice and shown as a warning when it is not empty.
                        endereco.EnderecoAviso = novoPedido;
                        
                        if (!string.IsNullOrEmpty(novoPedido))
                            await Global.MessageService.ShowMessageAsync(novoPedido,"AVISO");
                    }
                    else
                    {
                        var alteraPedido = await Api.Ecommerce.AlterarCarrinhoPutAsync(new EcomPedidoInfo()
                        {
                            CdClienteEndereco = endereco.CdEndereco,
                            CdFilialEcom = endereco.CdFilialEcom,
                            RetiraNaLoja = endereco.EnderecoDeRetirada,
                            EntregaExpressa = endereco.EntregaExpressa
                        });                        
                    }
                }
                // Guests come straight here; the chosen address becomes the app-wide one before
                // the page closes.
                Global.EcomEndereco = endereco;
                await Global.NavigationService.NavigateToFecharUltimaPage();
            }
            catch (Exception ex)
            {
                // Any API or dialog failure is shown to the user, and the address is not stored.
                await Global.MessageService.ShowMessageAsync(ex.Message, "Erro");
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Clears the express notice on every call. Guests always see pickup addresses only. For
        /// other users receberEmCasa wins over entregaExpressa, and home delivery excludes both
        /// pickup and express addresses. With neither flag set the list shows pickup addresses.
        /// </summary>
        internal void FiltraLista(bool receberEmCasa, bool entregaExpressa)
        {
            if (_enderecos != null)
            {
                TxtObsEntregaExpressa = null;
                SelecionouEntregaExpressa = false;

                if (_IsConvidado)
                {
                    Lista = new ObservableCollection<EcomCEP>(_enderecos.Where(e => e.EnderecoDeRetirada));
                    return;
                }
                PodeRetirar = _enderecos.Count(e => e.EnderecoDeRetirada) > 0;

                if (receberEmCasa)
                {
                    Lista = new ObservableCollection<EcomCEP>(_enderecos.Where(e => !e.EnderecoDeRetirada && !e.EntregaExpressa));
                    return;
                }
                if (entregaExpressa)
                {
                   Lista = new ObservableCollection<EcomCEP>(_enderecos.Where(e => e.EntregaExpressa));
                   // Shows the first non-empty note among the express addresses. Example: notes
                   // null, "" and "X" give TxtObsEntregaExpressa = "X" and
                   // SelecionouEntregaExpressa = true; with no notes both stay reset.
                   if (Lista.Where(x=>(x.obsEntregaExpressa??"")!="").Count() > 0)
                   {
                       TxtObsEntregaExpressa = Lista.Where(x => (x.obsEntregaExpressa ?? "") != "").FirstOrDefault().obsEntregaExpressa;
                       SelecionouEntregaExpressa = true;
                   }
                    return;
                }
                Lista = new ObservableCollection<EcomCEP>(_enderecos.Where(e => e.EnderecoDeRetirada));
            }
        }

        private async Task BuscaEnderecos()
        {
            if (IsBusy)
                return;

            IsBusy = true;

            try
            {
                if (_IsConvidado)
                {
                    // A guest with exactly one address gets it chosen automatically and the page
                    // closed, but the list is still filtered to pickup addresses.
                    _enderecos = await Api.Endereco.EnderecosVisitanteGetAsync(Global.CdEmpresa);

                    if (_enderecos?.Count == 1)
                    {
                        Global.EcomEndereco = _enderecos.FirstOrDefault();
                        await Global.NavigationService.NavigateToFecharUltimaPage();
                    }
                    
                    FiltraLista(false, false);

                    return;
                }

                _enderecos = await Api.Endereco.EnderecosGetAsync();
                // Signed-in users start on the home-delivery view; ExisteEntregaExpressa shows
                // whether any express address exists at all.
                FiltraLista(true,false);

                if (_enderecos.Count(x=>x.EntregaExpressa) > 0)
                    ExisteEntregaExpressa = true;
                else
                    ExisteEntregaExpressa = false;

            }
            catch (Exception ex)
            {
                await Global.MessageService.ShowMessageAsync(ex.Message, "Erro");
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
