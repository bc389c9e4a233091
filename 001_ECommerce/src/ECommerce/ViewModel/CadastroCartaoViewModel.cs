/*
 * Drives a three-step card registration form (number, then cardholder name, then expiry date),
 * where each step is shown by making its own StackLayout visible. NextCommand checks the visible
 * step, hides it, shows the next one and copies the value into Cartao. Once the date passes and no
 * error text remains, it posts Cartao through Cadastrar. The number step also looks up the card
 * BIN remotely, which fills the card code and the brand image. VoltarCommand moves back one step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace eCommerce.ViewModel
{
    public class CadastroCartaoViewModel : ViewModelBase
    {
        /// <summary>
        /// Payment record filled step by step: the card code from the BIN lookup, the digits, the
        /// name and the first day of the expiry month; Cadastrar sends it as is.
        /// </summary>
        private Model.EcomPgto cartao;
        private UriImageSource imgCartao;
        private EntryPage _numero;
        private EntryPage _nome;
        private EntryPage _validade;
        private string _textoBotao;
        private bool _isBusy;

        public Model.EcomPgto Cartao { get { return cartao; } set { cartao = value; Notify("Cartao"); } }
        public UriImageSource ImgCartao { get { return imgCartao; } set { imgCartao = value; Notify("ImgCartao"); } }
        public EntryPage Numero { get { return _numero; } set { _numero = value; Notify("Numero"); } }
        public EntryPage Nome { get { return _nome; } set { _nome = value; Notify("Nome"); } }
        public EntryPage Validade { get { return _validade; } set { _validade = value; Notify("Validade"); } }
        public string TextoBotao { get { return _textoBotao; } set { _textoBotao = value; Notify("TextoBotao"); } }
        public bool IsBusy { get { return _isBusy; } set { _isBusy = value; Notify("IsBusy"); } }

        public CadastroCartaoViewModel()
        {
            Cartao = new Model.EcomPgto();            
            ResetaProperts();
        }

        /// <summary>
        /// Sends the first six characters to the lookup for the current store branch. A hit stores
        /// the card code and shows the brand image, uncached, and returns true. No match, a failed
        /// call or input shorter than six characters (Substring throws into the catch) clears the
        /// card code, image URL and image and returns false.
        /// </summary>
        public async Task<bool> ConsultaBin(string bin)
        {
            try
            {
                Model.EcomPgto pgto = await Api.Ecommerce.ConsultaBinGetAsync(Global.EcomEndereco.CdFilialEcom, bin.Substring(0, 6));
                if (pgto != null)
                {
                    Cartao.CdTefCartao = pgto.CdTefCartao;
                    ImgCartao = new UriImageSource
                    {
                        Uri = new Uri(pgto.UrlImagem),
                        CachingEnabled = false
                    };
                    return true;
                }                
                else
                {
                    Cartao.CdTefCartao = null;
                    Cartao.UrlImagem = null;
                    ImgCartao = null;
                }
            }
            catch (Exception)
            {
                Cartao.CdTefCartao = null;
                Cartao.UrlImagem = null;
                ImgCartao = null;
            }
            return false;
        }

        /// <summary>
        /// Fresh EntryPage objects bring a new Entry and Label each, so earlier input and errors
        /// are dropped; only the number panel starts visible.
        /// </summary>
        private void ResetaProperts()
        {
            Numero = new EntryPage()
            {
                Panel = new StackLayout { IsVisible = true }
            };
            Nome = new EntryPage()
            {
                Panel = new StackLayout { IsVisible = false }
            };
            Validade = new EntryPage()
            {
                Panel = new StackLayout { IsVisible = false }
            };
            TextoBotao = "PRÓXIMO";
        }

        /// <summary>
        /// Each get builds a new Command. From the name step it returns to the number step;
        /// otherwise it shows the name step and restores the PRÓXIMO label that a valid date turned
        /// into CADASTRAR.
        /// </summary>
        public ICommand VoltarCommand
        {
            get
            {
                return new Command(() =>
                {
                    if (Nome.Panel.IsVisible)
                    {
                        Nome.Panel.IsVisible = false;
                        Numero.Panel.IsVisible = true;
                        return;
                    }

                    Validade.Panel.IsVisible = false;
                    Nome.Panel.IsVisible = true;
                    TextoBotao = "PRÓXIMO";
                });
            }
        }

        /// <summary>
        /// Number and name steps return after their check, so they never submit. The date step has
        /// no return: when it passes, the code falls through to the submit check. Cadastrar runs
        /// only when all three error texts are empty, and a failed step has just written one. With
        /// every panel hidden, a later tap goes straight to the submit check.
        /// </summary>
        public ICommand NextCommand
        {
            get
            {
                return new Command(async () => {

                    try
                    {
                        if (Numero.Panel.IsVisible)
                        {
                            if (await ValidarNumero())
                            {
                                Numero.Panel.IsVisible = false;
                                Numero.ErrorMsg.Text = "";
                                Nome.Panel.IsVisible = !Numero.Panel.IsVisible;
                                Cartao.Numero = Util.Rotinas.RetiraCaracteresNaoNumericos(Numero?.Entry?.Text);
                            }
                            return;
                        }

                        if (Nome.Panel.IsVisible)
                        {
                            if (ValidarNome())
                            {
                                Nome.Panel.IsVisible = false;
                                Nome.ErrorMsg.Text = "";
                                Validade.Panel.IsVisible = !Nome.Panel.IsVisible;
                                Cartao.NomeCliente = Nome?.Entry?.Text;
                            }
                            return;
                        }

                        if (Validade.Panel.IsVisible)
                        {
                            if (ValidarData())
                            {
                                Validade.Panel.IsVisible = false;
                                Validade.ErrorMsg.Text = "";
                                TextoBotao = "CADASTRAR";
                            }
                        }

                        if (String.IsNullOrEmpty(Numero.ErrorMsg.Text) && String.IsNullOrEmpty(Nome.ErrorMsg.Text) && String.IsNullOrEmpty(Validade.ErrorMsg.Text))
                        {
                            await Cadastrar();
                        }
                    }
                    catch (Exception)
                    {
                        throw;
                    } 
                    

                });
            }
        }

        /// <summary>
        /// The IsBusy guard drops taps while a post is running; success closes the current page,
        /// and any failure shows the exception message.
        /// </summary>
        private async Task Cadastrar()
        {
            if (IsBusy)
                return;
            IsBusy = true;

            try
            {
                await Api.Ecommerce.CartaoPostAsync(Global.EcomEndereco.CdFilialEcom,Cartao);
                await Global.NavigationService.NavigateToFecharUltimaPage();
            }
            catch (Exception erro)
            {
                await Global.MessageService.ShowMessageAsync("Não foi possível cadastrar o cartão \n" + erro.Message, "Erro");
            }
            finally
            {
                IsBusy = false;
            }
        }



        /// <summary>
        /// ConsultaBin also fills Cartao's card code, so a passing number leaves the card code set.
        /// </summary>
        private async Task<bool> ValidarNumero()
        {
            Numero.ErrorMsg.IsVisible = false;
            string cartao = Util.Rotinas.RetiraCaracteresNaoNumericos(Numero?.Entry?.Text);
            if (String.IsNullOrEmpty(cartao))
            {
                Numero.ErrorMsg.Text = "Informe o número do cartão";
                Numero.ErrorMsg.IsVisible = true;
                return false;
            }

            //Validar se bin é válido
            if (await ConsultaBin(cartao) == false)
            {
                Numero.ErrorMsg.Text = "Número do cartão inválido";
                Numero.ErrorMsg.IsVisible = true;
                return false;
            }
            return true;
        }

        private bool ValidarNome()
        {
            Nome.ErrorMsg.IsVisible = false;
            // Passes only when the text contains at least one space, so a single word fails.
            if (String.IsNullOrEmpty(Nome?.Entry?.Text) || !Nome.Entry.Text.Contains(" "))
            {
                Nome.ErrorMsg.Text = "Nome inválido";
                Nome.ErrorMsg.IsVisible = true;
                return false;
            }
            return true;
        }

        private bool ValidarData()
        {
            Validade.ErrorMsg.IsVisible = false;
            string msg = "";
            // Only five-character input is read, as MM/YY: month from characters 0-1, year from
            // 3-4; anything else gets Data inválida.
            if (!String.IsNullOrEmpty(Validade?.Entry?.Text) && Validade.Entry.Text.Length.Equals(5))
            {
                List<string> meses = new List<string>()
                {
                    "01","02","03","04","05","06","07","08","09","10","11","12"
                };
                List<string> anos = new List<string>();
                // Two-digit endings of the current year and the next 14 years, 15 in all, taken
                // from the last two characters of the four-digit year.
                for (int y = DateTime.UtcNow.Year; y < DateTime.UtcNow.AddYears(15).Year; y++)
                {
                    anos.Add(y.ToString().Substring(2, 2));
                }

                if (!meses.Contains(Validade.Entry.Text.Substring(0, 2)))
                {
                    msg += "Mês invalido\n";
                }
                if (!anos.Contains(Validade.Entry.Text.Substring(3, 2)))
                {
                    msg += "Ano inválido";
                }

                if (!String.IsNullOrEmpty(msg))
                {
                    Validade.ErrorMsg.Text = msg;
                    Validade.ErrorMsg.IsVisible = true;
                    return false;
                }
                else
                {
                    // The year is 2000 + YY and the day is 1; the card counts as valid through its
                    // month's last day (first day plus one month minus one day), so 02/YY expires
                    // only after the end of February.
                    Cartao.Validade = new DateTime(2000 + Convert.ToInt32(Validade.Entry.Text.Substring(3, 2)), Convert.ToInt32(Validade.Entry.Text.Substring(0, 2)), 1);                    
                    if (Cartao.Validade.AddMonths(1).AddDays(-1) < DateTime.Today)
                    {
                        Validade.ErrorMsg.Text = "Data de validade vencida!";
                        Validade.ErrorMsg.IsVisible = true;
                        return false;
                    }
                    return true;
                }

            }
            Validade.ErrorMsg.Text = "Data inválida";
            Validade.ErrorMsg.IsVisible = true;
            return false;
        }


        /// <summary>
        /// Widgets of one step: the panel whose visibility marks the current step, the text entry
        /// and the error label.
        /// </summary>
        public class EntryPage
        {
            public EntryPage()
            {
                this.Panel = new StackLayout();
                this.Entry = new Entry();
                this.ErrorMsg = new Label();
            }
            public StackLayout Panel { get; set; }
            public Entry Entry { get; set; }
            public Label ErrorMsg { get; set; }
        }
    }
}
