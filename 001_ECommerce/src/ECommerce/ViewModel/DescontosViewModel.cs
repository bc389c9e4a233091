/*
 * Loads the customer's discounts for display and returns a code describing which kinds exist.
 * ExecuteLoadCommand reads the fixed percentage from the customer record. From the open discounts
 * it takes the first one with only a percentage and the first with only a monetary value, and
 * fills the bound properties of each. For the monetary discount it also works out the remaining
 * balance and lists the uses that fall inside its validity period.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Util;
using Command = Xamarin.Forms.Command;
using Api;
using Model;
using Util.Enum;

namespace eCommerce.ViewModel
{
	public class DescontosViewModel : ViewModelBase
	{
		#region CONSTRUTOR
		public DescontosViewModel()
		{
			Lista = new ObservableCollection<DescontosUsados>();
		}
		#endregion

		#region PROPERTIES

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

		private decimal descontoFixo;
		public decimal DescontoFixo
		{
			get => descontoFixo;
			set
			{
				descontoFixo = value;
				Notify(nameof(DescontoFixo));
			}
		}

		private ObservableCollection<DescontosUsados> lista;
		public ObservableCollection<DescontosUsados> Lista
		{
			get => lista;
			set
			{
				lista = value;
				Notify(nameof(Lista));
			}
		}

		private decimal? percentualDescontoAberto;
		public decimal? PercentualDescontoAberto
		{
			get => percentualDescontoAberto;
			set
			{
				percentualDescontoAberto = value;
				Notify(nameof(PercentualDescontoAberto));
			}
		}

		private DateTime? percentualDescontoAbertoVencimento;
		public DateTime? PercentualDescontoAbertoVencimento
		{
			get => percentualDescontoAbertoVencimento;
			set
			{
				percentualDescontoAbertoVencimento = value;
				Notify(nameof(PercentualDescontoAbertoVencimento));
			}
		}

		private string percentualDescontoAbertoHistorico;

		public string PercentualDescontoAbertoHistorico
		{
			get => percentualDescontoAbertoHistorico;
			set
			{
				percentualDescontoAbertoHistorico = value;
				Notify(nameof(PercentualDescontoAbertoHistorico));
			}
		}

		private decimal? valorDescontoAberto;
		public decimal? ValorDescontoAberto
		{
			get => valorDescontoAberto;
			set
			{
				valorDescontoAberto = value;
				Notify(nameof(ValorDescontoAberto));
			}
		}

		private decimal? valorDescontoAbertoSaldo;
		public decimal? ValorDescontoAbertoSaldo
		{
			get => valorDescontoAbertoSaldo;
			set
			{
				valorDescontoAbertoSaldo = value;
				Notify(nameof(ValorDescontoAbertoSaldo));
			}
		}

		private DateTime? valorDescontoAbertoVencimento;
		public DateTime? ValorDescontoAbertoVencimento
		{
			get => valorDescontoAbertoVencimento;
			set
			{
				valorDescontoAbertoVencimento = value;
				Notify(nameof(ValorDescontoAbertoVencimento));
			}
		}

		private string valorDescontoAbertoHistorico;
		public string ValorDescontoAbertoHistorico
		{
			get => valorDescontoAbertoHistorico;
			set
			{
				valorDescontoAbertoHistorico = value;
				Notify(nameof(ValorDescontoAbertoHistorico));
			}
		}
		#endregion

		#region EXECUTAR

		/// <summary>
		/// Returns the sum of the SituacaoDesconto values of the kinds found; a fixed discount
		/// above zero plus an open percentage discount gives fixo + percentual. It returns 0 when
		/// already busy or when nothing is found, and after an exception it returns whatever was
		/// summed before it.
		/// </summary>
		public async Task<int> ExecuteLoadCommand()
		{
			var resultado = 0;

			if (IsBusy)
				return resultado;

			IsBusy = true;
			try
			{
				//obtendo cliente
				var cliente = await Api.Cliente.ClienteGetAsync();
				var Id = cliente.CdCliente.ToString();
				DescontoFixo = cliente.pDesconto;
				if (DescontoFixo > 0)
					resultado += (int)Model.Descontos.SituacaoDesconto.fixo;

				var descontosEmAberto = await Api.Descontos.GetDescontoEmAberto(Id);

				// An entry with both or neither of Percentual and Valor set matches neither search
				// and is ignored; only the first match of each kind is used.
				var descAbertoPercentual = descontosEmAberto.FirstOrDefault(p => p.Percentual != null && p.Valor == null);
				if (descAbertoPercentual != null)
				{
					resultado += (int)Model.Descontos.SituacaoDesconto.percentual;
					PercentualDescontoAberto = descAbertoPercentual.Percentual;
					PercentualDescontoAbertoVencimento = descAbertoPercentual.Vencimento;
					// Non-empty history gets a leading line break; null or empty history becomes
					// an empty string.
					PercentualDescontoAbertoHistorico = string.IsNullOrEmpty(descAbertoPercentual.Historico) ? string.Empty : "\n" + descAbertoPercentual.Historico;
				}
				
				var descAbertoValorReal = descontosEmAberto.FirstOrDefault(p => p.Percentual == null && p.Valor != null);
				if (descAbertoValorReal != null)
				{
					resultado += (int)Model.Descontos.SituacaoDesconto.valor;
					ValorDescontoAberto = descAbertoValorReal.Valor;
					ValorDescontoAbertoVencimento = descAbertoValorReal.Vencimento;
					ValorDescontoAbertoHistorico = string.IsNullOrEmpty(descAbertoValorReal.Historico) ? string.Empty : "\n" + descAbertoValorReal.Historico;

					if (ValorDescontoAberto != null)
					{
						// The balance is the value minus what was used, so Valor 50 and
						// ValorUtilizado 20 give 30; with no usage recorded the full value
						// remains.
						if (descAbertoValorReal.ValorUtilizado == null)
						{
							ValorDescontoAbertoSaldo = descAbertoValorReal.Valor;
						}
						else
						{
							ValorDescontoAbertoSaldo = descAbertoValorReal.Valor - descAbertoValorReal.ValorUtilizado;
						}
					}

					// Descontos Usados
					var descontosUsados = await Api.Descontos.ListaDescontosUsadosGetAsync(Id);

					if (descontosUsados != null)
					{
						// Keeps only uses dated from DataInicio through Vencimento, both ends
						// included. Lista is replaced only when a monetary discount and a usage
						// list exist; otherwise it keeps its previous content, which is empty
						// after construction.
						descAbertoValorReal.descontosUsados = descontosUsados.FindAll
						(
							d =>
								(
									d.DataUtilizacao >= descAbertoValorReal.DataInicio
									&&
									d.DataUtilizacao <= descAbertoValorReal.Vencimento
								)
						);
						
						Lista = new ObservableCollection<DescontosUsados>(descAbertoValorReal?.descontosUsados);
					}
				}
			}
			catch (Exception ex)
			{
				await Global.MessageService.ShowMessageAsync($"{ex.Message}", "Erro");
			}
			finally
			{
				IsBusy = false;
			}

			return resultado;
		}
		#endregion
	}
}
