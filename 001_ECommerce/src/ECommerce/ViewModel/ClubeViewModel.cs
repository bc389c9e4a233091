/*
 * Drives a points screen: it loads the user's balance and gift groups, opens the statement and
 * gift pages, and runs a two-step flow for sharing points with another customer. Which EntryPage
 * panel is visible marks the current step. NextCommand first validates and looks up the recipient
 * CPF, then switches panels and the button text; on the next press it validates the amount and
 * calls Compartilhar. Loading, lookup and sharing share one IsBusy guard.
 * ResetaPropertsCompartilhar returns the flow to its first step.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Api;
using eCommerce.ViewModel.Interface;
using Model;
using Util;
using Util.Enum;
using Command = Xamarin.Forms.Command;
using StackLayout = Xamarin.Forms.StackLayout;

namespace eCommerce.ViewModel
{
	public class ClubeViewModel : ViewModelBase
	{
		/// <summary>
		/// Groups the widgets of one input step: a container whose visibility marks the step as
		/// active, the text entry, and a label for validation errors.
		/// </summary>
		public class EntryPage
		{
			public EntryPage()
			{
				Panel = new StackLayout();
				Entry = new Xamarin.Forms.Entry();
				ErrorMsg = new Xamarin.Forms.Label();
			}

			public StackLayout Panel { get; set; }
			public Xamarin.Forms.Entry Entry { get; set; }
			public Xamarin.Forms.Label ErrorMsg { get; set; }
		}

		#region CONSTRUTOR
		public ClubeViewModel()
		{   
			// Must run before any command fires, because NextCommand and QrCode dereference
			// CPFDestino and Pontos without null checks.
			ResetaPropertsCompartilhar();
			
			QrCodeCommand = new Command(async () => { await QrCode(); });

			LoadCommand = new Command(async () => { await ExecuteLoadCommand(); });
			ExtratoCommand = new Command(async () => { await Global.NavigationService.NavigateToMeuExtrato(); });
			MeusBrindesCommand = new Command(async () => { await Global.NavigationService.NavigateToMeusBrindes(); });
            VerBrindesCommand = new Xamarin.Forms.Command<int>(async (cdGrupo) => { await Global.NavigationService.NavigateToTrocarBrindes(cdGrupo); });
        }

        /// <summary>
        /// Replaces both EntryPage objects instead of clearing them, so typed text and error
        /// messages vanish and the setters notify the view to rebind; the Panel set in each
        /// initializer overrides the one made by the EntryPage constructor.
        /// </summary>
        private void ResetaPropertsCompartilhar()
        {
            CPFDestino = new EntryPage() { Panel = new StackLayout() { IsVisible = true } };
            Pontos = new EntryPage() { Panel = new StackLayout() { IsVisible = false } };
			TextoBotao = "IR";
			CompartilharIsExpanded = false;
		}
		#endregion

		#region COMMANDS
		public ICommand QrCodeCommand { get; set; }
		public ICommand LoadCommand { get; set; }
		public ICommand ExtratoCommand { get; set; }
		public ICommand MeusBrindesCommand { get; set; }
		public ICommand VerBrindesCommand { get; set; }
        #endregion

        #region PROPERTIES
        private ObservableCollection<BrindeGrupo> _listaGruposBrindes;
        public ObservableCollection<BrindeGrupo> ListaGruposBrindes
        {
	        get => _listaGruposBrindes;
	        set
	        {
		        _listaGruposBrindes = value;
		        Notify(nameof(ListaGruposBrindes));
	        }
        }

        private string _nomeClienteDestino;
        public string NomeClienteDestino
        {
	        get => _nomeClienteDestino;
	        set
	        {
		        _nomeClienteDestino = value;
		        Notify(nameof(NomeClienteDestino));
	        }
        }

        private EntryPage _cpfDestino;
        public EntryPage CPFDestino
		{
			get => _cpfDestino;
			set
			{
				_cpfDestino = value;
				Notify(nameof(CPFDestino));
			}
		}

		private EntryPage _pontos;
		public EntryPage Pontos
		{
			get => _pontos;
			set
			{
				_pontos = value;
				Notify(nameof(Pontos));
			}
		}

		private string _textoBotao;
		public string TextoBotao
		{
			get => _textoBotao;
			set
			{
				_textoBotao = value;
				Notify(nameof(TextoBotao));
			}
		}

		private bool _isBusy;
		public bool IsBusy
		{
			get => _isBusy;
			set
			{
				_isBusy = value;
				Notify(nameof(IsBusy));
			}
		}
		
		private bool _compartilharIsExpanded;
		public bool CompartilharIsExpanded
		{
			get => _compartilharIsExpanded;
			set
			{
				_compartilharIsExpanded = value;
				Notify(nameof(CompartilharIsExpanded));
			}
		}
		#endregion


		#region NEXT
		/// <summary>
		/// One command serves both steps, and the branch it takes depends only on which panel is
		/// visible; ValidarPontos runs only while the points panel is showing.
		/// </summary>
		public ICommand NextCommand =>
			new Command(async () =>
			{
				if (CPFDestino.Panel.IsVisible)
				{
					if (!ValidaCPFDestino())
						return;

					// Checked after validation, so a second press during a lookup still refreshes
					// the CPF error label before returning.
					if (IsBusy)
						return;

					IsBusy = true;

					try
					{
						var cpf = Rotinas.RetiraCaracteresNaoNumericos(CPFDestino?.Entry?.Text);
						var cliente = await Api.Cliente.ClientePorCPFGetAsync(Global.CdEmpresa, cpf);
						// Falls back from full name to short name to a fixed text; a client with
						// only Nome set shows that Nome in the confirmation message.
						NomeClienteDestino = cliente?.NomeCompleto ?? cliente?.Nome ?? "Sem Nome Cadastrado";
					}
					catch (Exception e)
					{
						// Any failure, not only a missing client, is reported this way; the return
						// keeps the CPF step showing, and finally still clears IsBusy.
						CPFDestino.ErrorMsg.Text = "Cliente não encontrado.";
						CPFDestino.ErrorMsg.IsVisible = true;
						return;
					}
					finally
					{
						IsBusy = false;
					}

					// Panels switch only after a successful lookup, so NomeClienteDestino is set
					// whenever the points step is visible.
					CPFDestino.Panel.IsVisible = false;
					Pontos.Panel.IsVisible = !CPFDestino.Panel.IsVisible;
					TextoBotao = "ENVIAR";
				}
				else if (Pontos.Panel.IsVisible && ValidarPontos())
				{
					await Compartilhar();
				}

			});

		/// <summary>
		/// Checks run in order and stop at the first failure, each leaving its text in the error
		/// label; with a balance of 100, an empty entry fails as required, 'abc' as not an integer,
		/// '0' as not above zero, '150' as insufficient, and '40' passes.
		/// </summary>
		private bool ValidarPontos()
		{
			Pontos.ErrorMsg.IsVisible = false;

			var valor = Pontos?.Entry?.Text;

			if (string.IsNullOrWhiteSpace(valor))
			{
				Pontos.ErrorMsg.Text = "Preenchimento obrigatório!";
				Pontos.ErrorMsg.IsVisible = true;
				return false;
			}

			if (!int.TryParse(valor, out var valorConvertido))
			{
				Pontos.ErrorMsg.Text = "Informe um valor inteiro.";
				Pontos.ErrorMsg.IsVisible = true;
				return false;
			}

			if (valorConvertido <= 0)
			{
				Pontos.ErrorMsg.Text = $"Informe um valor maior que zero.";
				Pontos.ErrorMsg.IsVisible = true;
				return false;
			}

			if (valorConvertido > QtSaldo)
			{
				Pontos.ErrorMsg.Text = $"Saldo insuficiente!";
				Pontos.ErrorMsg.IsVisible = true;
				return false;
			}

			return true;
		}

		
		/// <summary>
		/// Non-digits are stripped first, so formatted input is judged by its digits alone; a CPF
		/// rejected by Rotinas.CpfValido or equal to the user's own CPF fails.
		/// </summary>
		private bool ValidaCPFDestino()
		{
			CPFDestino.ErrorMsg.IsVisible = false;

			var cpf = Rotinas.RetiraCaracteresNaoNumericos(CPFDestino?.Entry?.Text);

			if (!Rotinas.CpfValido(cpf))
			{
				CPFDestino.ErrorMsg.Text = "CPF inválido!";
				CPFDestino.ErrorMsg.IsVisible = true;
				return false;
			}
			
			if (cpf == Global.UsuarioGlobal.Cpf)
			{
				CPFDestino.ErrorMsg.Text = "O destinatário não pode ser você!";
				CPFDestino.ErrorMsg.IsVisible = true;
				return false;
			}

			return true;
		}
		#endregion

		#region EXECUTAR

		private async Task Compartilhar()
		{
			if (IsBusy)
				return;

			IsBusy = true;

			try
			{
				var cpfDestino = Rotinas.RetiraCaracteresNaoNumericos(CPFDestino?.Entry?.Text);
				var valor = Pontos?.Entry?.Text;
				var valorConvertido = Convert.ToInt32(valor);
				
				// The balance is replaced with the value the share call returns, so later
				// validations use the new balance.
				QtSaldo = await Api.Cliente.CompartilhaPontosGetAsync(valorConvertido, cpfDestino);

				await Global.MessageService.ShowMessageAsync($"Você compartilhou {valorConvertido} {TxtPontos.ToLower()} com {NomeClienteDestino}", "Compartilhar");

				//limpa campos da tela atual
				ResetaPropertsCompartilhar();
			}
			catch (Exception e)
			{
				await Global.MessageService.ShowMessageAsync($"Não foi possível compartilhar.\n{e.Message}", "Erro");
			}
			finally
			{
				IsBusy = false;
			}
		}

		private async Task QrCode()
		{
			// The scanned text is taken as the recipient CPF; a null result empties the entry.
			string cpfClienteDestino = await Xamarin.Forms.DependencyService.Get<IQrCode>().ScanAsync($"Faça leitura do QR CODE do destinatário",
				$"Para apresentar o QR CODE, selecione\nMais > MEU QR\nno aplicativo do destinatário");
			CPFDestino.Entry.Text = cpfClienteDestino ?? "";
		}

		private async Task ExecuteLoadCommand()
		{
			if (IsBusy)
				return;

			IsBusy = true;

			try
			{
				//OBTENDO O SALDO DE PONTOS
				QtSaldo = await Api.Usuario.UsuarioSaldoGetAsync();

				//CARREGA INFORMAÇÕES DE GRUPOS DE BRINDES
				var grupos = await Api.Brindes.ListaBrindesGruposGetAsync(Global.CdEmpresa);
				ListaGruposBrindes = new ObservableCollection<BrindeGrupo>(grupos);

				// The CPF is fetched only when absent, because ValidaCPFDestino compares the
				// recipient against it.
				if (Global.UsuarioGlobal.Cpf == null)
				{
					var cliente = await Api.Cliente.ClienteGetAsync();
					Global.UsuarioGlobal.Cpf = cliente.Cpf;
				}
			}
			catch (Exception ex)
			{
				await Global.MessageService.ShowMessageAsync($"Não foi possível buscar os dados. \n{ex.Message}", "Erro");
			}
			finally
			{
				IsBusy = false;
			}
		}
		#endregion
	}
}
