/*
 * Holds one e-commerce order as a data object: identifiers, status, customer and delivery fields,
 * payment choice, items, and progress toward points and free shipping. It computes display and
 * total values on each read from the current field values. VlTotal, AtendeuValorMinimoDoPedido and
 * the formatted properties are never stored. Properties marked JsonIgnore are left out when
 * Newtonsoft.Json serializes the order, so only stored fields travel. The constructor gives Itens
 * an empty list, so callers can add items right away.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Model
{
    public class EcomPedido
    {
        private DateTime? dtPedido;

        public EcomPedido()
        {
            Itens = new List<EcomProduto>();
        }

        public int CdEmpresa { get; set; }
        public int CdFilialEcom { get; set; }
        public int CdPedido { get; set; }
        public string CdCliente { get; set; }
        public DateTime? DtIntegradoDorsal { get; set; }
        public DateTime? DtCancelado { get; set; }
        public string Loja { get; set; }
        public string Obs { get; set; }
        public byte CdStatus { get; set; }
        public string Status { get; set; }
        public DateTime? DtSeparado { get; set; }
        public DateTime? DtPedido
        {
            // Returns the stored value unchanged, and a null backing field stays null.
            get => dtPedido == null ? null : Convert.ToDateTime(dtPedido);
            set => dtPedido = value;
        }
        public decimal Valor { get; set; }
        public List<EcomProduto> Itens { get; set; }
        public decimal VlFrete { get; set; }
        public int QtPontos { get; set; }
        public decimal VlTotal
        {
            get
            {
                // Adds freight, subtracts all discounts, then floors a negative result at zero.
                // For example, Valor 50, VlFrete 10 and VlTotalDescontos 70 give -10, so the
                // property returns 0.
                var vlTotal = Valor + VlFrete - VlTotalDescontos;
                return (vlTotal < 0) ? 0 : vlTotal;
            }
        }
        public decimal? PrReserva { get; set; }
        public decimal VlReserva { get; set; }
        public bool AceitaTroca { get; set; }
        public decimal ValorParaTroco { get; set; }
        public string FormaPagamento { get; set; }
        public int cdFormaPagamento { get; set; }
        public EcomPgto Pagamento { get; set; }
        public EcomEntrega Entrega { get; set; }
        public DateTime? HrCombinada { get; set; }
        public DateTime? HrCombinadaFim { get; set; }

        public decimal? VlFaltaFreteGratis { get; set; }
        public decimal VlTotalDescontos { get; set; }
        public decimal PrParaFreteGratis { get; set; }
        public bool FreteGratis { get; set; }

        public decimal VlFaltaProximoPonto { get; set; }
        public decimal PrParaProximoPonto { get; set; }
        public int QtPontosProximo
        {
            get
            {
                // Always one more than the current QtPontos, with no upper bound.
                return QtPontos + 1;
            }
        }

        public string LojaWhatsApp { get; set; }
        public string LojaTelefone { get; set; }
        public string LojaEmail { get; set; }

        #region                     Informações do Cliente
        public long CPF { get; set; }
        public string Nome { get; set; }
        public string NomeCompleto { get; set; }
        #endregion

        #region                     Endereço de Entrega
        public bool RetiraNaLoja { get; set; }

        public string Estado { get; set; }
        public string Cidade { get; set; }
        public string Bairro { get; set; }

        public string Logradouro { get; set; }
        public string Numero { get; set; }
        public string Complemento { get; set; }
        #endregion

        public string CEP { get; set; }
        public string CupomPromocao { get; set; }
        public string CupomPromocaoResposta { get; set; }
        public decimal VlPedidoMinimo { get; set; }
        public bool inEntregaExpressa { get; set; }

        public bool AtendeuValorMinimoDoPedido
        {
            get
            {
                // Only Valor counts here, without freight or discounts, floored at zero. With
                // Valor 80 and VlPedidoMinimo 100 the minimum is not met, and a minimum of 0 is
                // met by any order.
                var valorSemFrete = Valor;
                valorSemFrete = valorSemFrete < 0 ? 0 : valorSemFrete;
                return valorSemFrete >= VlPedidoMinimo;
            }
        }

        #region Formatações
        [JsonIgnore]
        public string CpfExtenso
        {
            get
            {
                // CPF must be non-negative for the unsigned conversion. The digits are zero-padded
                // to eleven and punctuated, so 12345678901 becomes 123.456.789-01.
                return Convert.ToUInt64(CPF).ToString(@"000\.000\.000\-00");
            }
        }

        [JsonIgnore]
        public string CepExtenso
        {
            get
            {
                // CEP must hold only digits. A null CEP converts to 0 and prints as 00000-000, and
                // 1234567 prints as 01234-567.
                return Convert.ToUInt64(CEP).ToString(@"00000\-000");
            }
        }

        [JsonIgnore]
        public string Agendamento
        {
            get
            {
                // Compares only the calendar date of HrCombinada with the machine's local date, so
                // the same slot reads as today or tomorrow depending on when it is shown.
                var data = Convert.ToDateTime(HrCombinada).Date;
                var hoje = DateTime.Now.Date;
                if (data == hoje)
                    return string.Format("Hoje entre {0:HH:mm} e {1:HH:mm}", HrCombinada, HrCombinadaFim);
                if (data == hoje.AddDays(1))
                    return string.Format("Amanhã entre {0:HH:mm} e {1:HH:mm}", HrCombinada, HrCombinadaFim);

                //chama a cultura pt-br
                var ci = new System.Globalization.CultureInfo("pt-BR");
                //obtem o DateTimeFormatInfo associado a cultura
                var dfi = ci.DateTimeFormat;

                //formata o nome do dia
                var diaSemana = ci.TextInfo.ToTitleCase(dfi.GetDayName(data.DayOfWeek));
                // Keeps the weekday name only up to its first hyphen, so a title-cased
                // Segunda-Feira becomes Segunda. Names without a hyphen stay whole.
                int ind = diaSemana.IndexOf("-");
                if (ind > 0)
                    diaSemana = diaSemana.Substring(0, ind);
                // Any other date shows the short weekday, the day and month as dd/MM, and the same
                // HH:mm window.
                return string.Format("{0} {1:dd/MM} entre {2:HH:mm} e {3:HH:mm}", diaSemana, data, HrCombinada, HrCombinadaFim);
            }
        }

        [JsonIgnore]
        public bool ExibeGeraPagamentoCancelaPedido
        {
            get
            {
                // True only for payment code 70 together with status 2; every other pairing
                // returns false.
                if (this.cdFormaPagamento == 70
                    && this.CdStatus == 2)
                    return true;
                return false;
            }
        }
        #endregion
    }
}
