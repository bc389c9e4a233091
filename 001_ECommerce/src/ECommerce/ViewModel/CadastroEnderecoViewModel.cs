/*
 * Backs the address form for both new and existing addresses. Choosing a state or city through the
 * Estado and Municipio setters copies its codes and name straight into Endereco. BuscaCepCorreio
 * looks up a CEP, fills the neighbourhood list and selects the state, then loads and selects the
 * city through FiltraListaMunicipios. CadastrarCommand checks the fields and sends the address
 * through CadastrarPutAsync when editing or EnderecoPostAsync when new. IsBusy is shared by the
 * async methods, and each returns early while it is set.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace eCommerce.ViewModel
{
    public class CadastroEnderecoViewModel : ViewModelBase
    {
        // Propriedades
        Model.Endereco endereco;
        Model.Estado estado;
        Model.Municipio municipio;
        ObservableCollection<Model.Estado> listaEstados;
        ObservableCollection<Model.Municipio> listaMunicipios;
        List<string> listaBairros;
        bool _isBusy;
        bool _inCepPorBairro;
        /// <summary>
        /// True when the constructor got an existing address; Cadastrar then calls the update
        /// instead of the create.
        /// </summary>
        readonly bool _inEdicao;
        

        public ICommand CadastrarCommand { get; set; }


        #region :: PROPRIEDADE ::
        public Model.Endereco Endereco { get { return endereco; } set { endereco = value; Notify("Endereco"); } }
        public Model.Estado Estado
        {
            get { return estado; }
            // Writes through the endereco field, so Endereco must be assigned before Estado; a
            // null state clears the state code.
            set { estado = value; Notify("Estado"); endereco.Estado = estado?.CdEstado; }
        }
        public Model.Municipio Municipio
        {
            get { return municipio; }
            // A null city clears both the city name and the municipality code on the address.
            set {
                municipio = value;
                Notify("Municipio");
                endereco.Cidade = municipio?.NmMunicipio;
                endereco.CdMunicipio = municipio?.CdMunicipio;
            }
        }
        public ObservableCollection<Model.Estado> ListaEstados { get { return listaEstados; } set { listaEstados = value; Notify("ListaEstados");} }
        public ObservableCollection<Model.Municipio> ListaMunicipios { get { return listaMunicipios; } set { listaMunicipios = value; Notify("ListaMunicipios"); } }
        public List<string> ListaBairros { get { return listaBairros; } set { listaBairros = value; Notify("ListaBairros"); } }
        public bool IsBusy { get { return _isBusy; } set { _isBusy = value; Notify("IsBusy"); } }
        public bool inCepPorBairro { get { return _inCepPorBairro; } set { _inCepPorBairro = value; Notify("inCepPorBairro"); } }
        #endregion


        /// <summary>
        /// A null argument starts an empty address in create mode.
        /// </summary>
        public CadastroEnderecoViewModel(Model.Endereco endereco)
        {
            ListaEstados = new ObservableCollection<Model.Estado>(Util.Rotinas.ListaEstados());
            _inEdicao = endereco != null;

            this.Endereco = endereco;
            if (_inEdicao == false)            
                this.Endereco = new Model.Endereco();


            // Metodo executado quando o usuario clica em cadastrar
            this.CadastrarCommand = new Command(async () => { await Cadastrar(); });
        }

        #region :: METODOS ::


        /// <summary>
        /// Returns at once if IsBusy is set. Without cdMunicipio the first city is selected; with
        /// one, the matching city or null when none matches. Errors, including a null estado, are
        /// rethrown after IsBusy is cleared.
        /// </summary>
        public async Task FiltraListaMunicipios(Model.Estado estado, int? cdMunicipio = null)
        {
            try
            {
                if (IsBusy)
                    return;

                IsBusy = true;

                List<Model.Municipio> municipios = await Api.Correios.MunicipiosGetAsync(estado.CdUfIbge);

                // Popula as cidades do estado selecionado
                ListaMunicipios = new ObservableCollection<Model.Municipio>(municipios);
                if (!cdMunicipio.HasValue)
                {
                    // Seleciona a primeira cidade da lista
                    Municipio = ListaMunicipios?.FirstOrDefault();
                    return;
                }

                // Seleciona a cidade informada
                Municipio = ListaMunicipios?.FirstOrDefault(x => x.CdMunicipio == cdMunicipio);
            }
            catch (Exception erro)
            {
                throw erro;
            }
            finally
            {
                IsBusy = false;
            }
        }

        private async Task Cadastrar()
        {
            if (IsBusy)
                return;
            IsBusy = true;

            try
            {
                if (EnderecoValido())
                {
                    Model.Endereco end;
                    // verifica se eh endereco novo ou edicao
                    if (this._inEdicao) // edicao
                       end = await Api.Endereco.CadastrarPutAsync(this.Endereco);
                    else // adicionando endereco                    
                        end = await Api.Endereco.EnderecoPostAsync(this.Endereco);

                    // verifica se a filial da loja aceita entregar nesse endereco, caso nao atenda, ira mostrar mensagem de erro
                    if (end == null || !end.CdFilialEcom.HasValue || end.CdFilialEcom == 0)
                        await Global.MessageService.ShowMessageAsync("Infelizmente esse endereço ainda não é atendido por nenhuma de nossas lojas!", "Erro");

                    await Global.NavigationService.NavigateToFecharUltimaPage();
                }
                else
                {
                    // A missing city gets its own message; any other missing field gets the
                    // generic one.
                    if (Municipio is null)
                        await Global.MessageService.ShowMessageAsync("Informe a cidade", "Erro");
                    else
                        await Global.MessageService.ShowMessageAsync("Informe os campos em vermelho", "Erro");
                }
            }
            catch (Exception erro)
            {
                await Global.MessageService.ShowMessageAsync(erro.Message, "Erro");
            }
            finally
            {
                IsBusy = false;
            }


        }


        /// <summary>
        /// The CEP is reduced to digits first and stays so even when a later check fails. Returns
        /// false at the first empty field; the city is checked through Municipio.Nome.
        /// </summary>
        private bool EnderecoValido()
        {
            this.Endereco.Cep = Util.Rotinas.RetiraCaracteresNaoNumericos(Endereco.Cep);
            if (string.IsNullOrWhiteSpace(this.Endereco.NomeEndereco))
                return false;
            if (string.IsNullOrWhiteSpace(this.Endereco.Cep))
                return false;
            if (string.IsNullOrWhiteSpace(this.Estado?.CdEstado))
                return false;
            if ((this.Municipio?.Nome ?? "") == "" || string.IsNullOrWhiteSpace(this.Municipio.Nome))
                return false;
            if (string.IsNullOrWhiteSpace(this.Endereco.Bairro))
                return false;
            if (string.IsNullOrWhiteSpace(this.Endereco.Logradouro))
                return false;
            if (string.IsNullOrWhiteSpace(this.Endereco.Numero))
                return false;
            return true;
        }


        #endregion


        #region :: CEP ::
        /// <summary>
        /// Returns null without a call when busy, and null after showing the message on error.
        /// IsBusy is cleared before FiltraListaMunicipios, because that method does nothing while
        /// IsBusy is set and the cities would never load. If no state matches the IBGE code, Estado
        /// becomes null, FiltraListaMunicipios throws and the catch shows the message.
        /// </summary>
        public async Task<Model.Correio> BuscaCepCorreio(string cep)
        {
            try
            {
                if (IsBusy)
                    return null;
                IsBusy = true;

                Model.Correio correio = await Api.Correios.GetBairrosCepCorreiosAsync(cep, Global.CdEmpresa);
                if (correio != null)
                {
                    IsBusy = false;
                    ListaBairros = correio.lstBairros;

                    // setando estado
                    this.Estado = ListaEstados.FirstOrDefault(x => x.CdUfIbge == Convert.ToInt32(correio.estado_info.codigo_ibge));

                    // disparando o evento do estado  
                    await FiltraListaMunicipios(this.Estado, Convert.ToInt32(correio.cidade_info?.codigo_ibge));

                }
                return correio;
            }
            catch (Exception erro)
            {
                await Global.MessageService.ShowMessageAsync(erro.Message, "Erro");
                return null;
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Holds no await, so the neighbourhood is set synchronously.
        /// </summary>
        public async Task SetaBairroPorCep(string bairro)
        {
            Endereco.Bairro = bairro;
        }

        #endregion
    }


}
