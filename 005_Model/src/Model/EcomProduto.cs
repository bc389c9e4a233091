/*
 * Represents a catalog or cart product and derives prices, totals, whole-unit quantities and
 * display text from its stored fields. Fracionamento is the factor that ties these together. A
 * value of 0 or 1 leaves prices and quantities as they are, while any other value scales displayed
 * prices and converts quantities to and from whole units. A promotion applies only when
 * PrecoPromocao is positive and below Preco, and the price text properties all test that same
 * condition so their pieces agree. JsonIgnore members stay out of serialized output.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace Model
{
    public class EcomProduto
    {
        public string UrlSemFoto
        {
            // Builds the placeholder image address from CdEmpresa on every read.
            get { return $"https://ecommidia.example/{CdEmpresa}/Produto_Sem_Foto.png"; }
        }

        public int CdEmpresa { get; set; }
        public int CdFilialEcom { get; set; }
        public int NrItem { get; set; }
        public long CdProduto { get; set; }
        public string NmProduto { get; set; }
        public int CdSecao { get; set; }
        public decimal Preco { get; set; }
        public decimal Desconto { get; set; }
        public decimal? PrecoPromocao { get; set; }
        public decimal? MenorPrecoDasFiliais { get; set; }
        public string Obs { get; set; }

        public decimal PrecoComFator
        {
            get
            {
                // Both 0 and 1 mean no scaling. Otherwise Preco 29.90 with Fracionamento 0.5 gives
                // 14.95, rounded to two places using Math.Round's default round-half-to-even.
                if (Fracionamento == 0 || Fracionamento == 1)
                    return Preco;

                return Math.Round(Preco * Fracionamento, 2);
            }
        }

        public decimal MenorPrecoDasFiliaisComFator
        {
            get
            {
                // A missing lowest price counts as 0 before scaling.
                var valor = (MenorPrecoDasFiliais ?? 0);

                if (Fracionamento == 0 || Fracionamento == 1)
                    return valor;

                return Math.Round(valor * Fracionamento, 2);
            }
        }

        public bool Comprado { get; set; }

        public DateTime ValidadeOferta { get; set; }

        public decimal PrecoPromocaoComFator
        {
            get
            {
                // A missing promotional price counts as 0, so with no promotion this returns 0
                // rather than Preco.
                var valor = (PrecoPromocao ?? 0);

                if (Fracionamento == 0 || Fracionamento == 1)
                    return valor;

                return Math.Round(valor * Fracionamento, 2);
            }
        }

        public bool Favorito { get; set; }

        public decimal? prDesconto { get; set; }

        public string TxtprecoPromocao
        {
            get
            {
                if (PrecoPromocao == null)
                    return "";

                return string.Format("{0:C2}", PrecoPromocao);
            }
        }

        public IEnumerable<string> Restricoes { get; set; }

        /// <summary>
        /// Counts the sequence to split it. Six items give four here and two in UltimasRestricoes.
        /// Fewer than four are returned whole, and a null list stays null.
        /// </summary>
        public IEnumerable<string> PrimeirasRestricoes => Restricoes?.Count() >= 4 ? Restricoes?.Take(4) : Restricoes;

        /// <summary>
        /// Gives everything after the first four, or an empty sequence when there are fewer than
        /// four or Restricoes is null. Exactly four leaves this empty.
        /// </summary>
        public IEnumerable<string> UltimasRestricoes => Restricoes?.Count() >= 4 ? Restricoes?.Skip(4) : Enumerable.Empty<string>();

        public decimal QtPedido { get; set; }
        public decimal QtAtendida { get; set; }
        public decimal VlTotal
        {
            get
            {
                // Uses PrecoPromocao only when it is positive, then subtracts Desconto once for
                // the whole line. Promo 8, QtPedido 3 and Desconto 2 give 22. No fraction factor
                // is applied and the result is not floored.
                if (PrecoPromocao == null || PrecoPromocao <= 0)
                    return (Preco * QtPedido) - Desconto;
                else
                    return (Convert.ToDecimal(PrecoPromocao) * QtPedido) - Desconto;
            }
        }
        public decimal VlTotalAtendido
        {
            get
            {
                // Follows the same rule as VlTotal but uses the quantity actually served, so a
                // line served short is charged only for QtAtendida.
                if (PrecoPromocao == null || PrecoPromocao <= 0)
                    return (Preco * QtAtendida) - Desconto;
                else
                    return (Convert.ToDecimal(PrecoPromocao) * QtAtendida) - Desconto;
            }
        }
        public int QtdInteira
        {
            get
            {
                // Turns the stored quantity into whole units of Fracionamento, so QtPedido 1.5
                // with factor 0.5 gives 3. Convert.ToInt32 rounds halves to even, so 1.25 / 0.5 =
                // 2.5 becomes 2.
                if (Fracionamento != 1 && Fracionamento != 0)
                    return Convert.ToInt32(QtPedido / Fracionamento);
                return Convert.ToInt32(QtPedido);
            }
            set
            {
                // Does the reverse: setting 3 units with factor 0.5 stores QtPedido 1.5, so
                // reading it back returns 3.
                if (Fracionamento != 1 && Fracionamento != 0)
                    QtPedido = value * Fracionamento;
                else
                    QtPedido = value;
            }
        }

        public int QtdInteiraAtendida
        {
            get
            {
                // Applies the same whole-unit conversion to QtAtendida.
                if (Fracionamento != 1 && Fracionamento != 0)
                    return Convert.ToInt32(QtAtendida / Fracionamento);
                return Convert.ToInt32(QtAtendida);
            }
            set
            {
                if (Fracionamento != 1 && Fracionamento != 0)
                    QtAtendida = value * Fracionamento;
                else
                    QtAtendida = value;
            }
        }

        public decimal Fracionamento { get; set; }
        public string TxtFracionamento { get; set; }
        public string UrlFoto { get; set; }
        public string Pais { get; set; }
        public string Marca { get; set; }

        public decimal PrOferta { get; set; }
        public decimal QtOferta { get; set; }
        public int CdOferta { get; set; }

        public int? cdCategoria { get; set; }

        public int? cdSubCategoria { get; set; }

        public string Categoria { get; set; }

        public bool OfertaAtivada { get; set; }
        public bool InFracionado { get; set; }

        [JsonIgnore]
        public bool InPromocao
        {
            // True only when PrecoPromocao is set and below Preco. A null promotion falls back to
            // Preco and compares false.
            get { return (PrecoPromocao ?? Preco) < Preco; }
        }

        [JsonIgnore]
        public string TxtPreco
        {
            get { return string.Format("\n{0:C2}", PrecoComFator); }
        }

        [JsonIgnore]
        public string TxtDePor
        {
            get
            {
                // When the promotion applies, the old and new prices are both scaled by the
                // factor. Both branches start the text with a line break.
                var valor = PrecoPromocao ?? Preco;
                if (valor > 0 && valor < Preco)
                {
                    var preco = Preco;
                    if (Fracionamento != 0 && Fracionamento != 1)
                        preco = Math.Round(Preco * Fracionamento, 2);
                    return string.Format("\nDe {0:C2}   Por {1:C2}", preco, PrecoPromocaoComFator);
                }
                return string.Format("\n{0:C2}", PrecoComFator);
            }
        }

        [JsonIgnore]
        public string TxtValorDe
        {
            get
            {
                // Empty unless the promotion applies, matching TxtLabelDe so the old price and its
                // label appear together or not at all.
                var valor = PrecoPromocao ?? Preco;
                if (valor > 0 && valor < Preco)
                {
                    var preco = Preco;
                    if (Fracionamento != 0 && Fracionamento != 1)
                        preco = Math.Round(Preco * Fracionamento, 2);
                    return string.Format("{0:C2}", preco);
                }
                return "";
            }
        }

        [JsonIgnore]
        public string TxtValorPor
        {
            get
            {
                var valor = PrecoPromocao ?? Preco;
                if (valor > 0 && valor < Preco)
                {
                    return string.Format("{0:C2}", PrecoPromocaoComFator);
                }
                // Without a promotion this falls back to the regular scaled price, prefixed with a
                // line break as TxtPreco is.
                return string.Format("\n{0:C2}", PrecoComFator);
            }
        }

        [JsonIgnore]
        public string TxtLabelDe
        {
            get
            {
                var valor = PrecoPromocao ?? Preco;
                if (valor > 0 && valor < Preco)
                {
                    return "\nDe ";
                }
                return "";
            }
        }

        [JsonIgnore]
        public string TxtLabelPor
        {
            get
            {
                var valor = PrecoPromocao ?? Preco;
                if (valor > 0 && valor < Preco)
                {
                    return "   Por ";
                }
                return "";
            }
        }

        [JsonIgnore]
        public bool ExibeMenorPrecoDasFiliais
        {
            get
            {
                // Shows the lowest branch price only if all of these hold: it is positive, and it
                // is above the scaled promotional price (when that is positive) or else above the
                // scaled regular price. PrOferta must also be 0 or less. A null value fails the
                // check. For example, 12 against a regular price of 10 is shown unless PrOferta is
                // above 0.
                if (MenorPrecoDasFiliais > 0 && MenorPrecoDasFiliais > (PrecoPromocao > 0 ? PrecoPromocaoComFator : PrecoComFator))
                {
                    if (PrOferta > 0)
                        return false;
                    return true;
                }
                return false;
            }
        }

        [JsonIgnore]
        public string TxtLabelPreco
        {
            get { return "\nPreço: "; }
        }

        [JsonIgnore]
        public string TxtLabelTotal
        {
            get { return "\t\t\tTotal: "; }
        }

        [JsonIgnore]
        public string ObsCarrinho
        {
            get
            {
                // Empty notes show an editing hint instead of the Obs prefix.
                if (String.IsNullOrEmpty(Obs))
                    return "Selecione o produto para editar";
                return "Obs.: " + Obs;
            }
        }

        public decimal QtCarrinho { get; set; }

        [JsonIgnore]
        public int QtCarrinhoInteira
        {
            get
            {
                // Applies the same whole-unit conversion as QtdInteira to QtCarrinho; this
                // property is read-only.
                if (Fracionamento != 1 && Fracionamento != 0)
                    return Convert.ToInt32(QtCarrinho / Fracionamento);
                return Convert.ToInt32(QtCarrinho);
            }
        }

        public bool Alterado { get; set; }
        public int CurvaABCPosicao { get; set; }
        public string Descricao { get; set; }
        public decimal qtDisponivel { get; set; }

        public bool inEntregaExpressa { get; set; }
        public int? cdBanner { get; set; }

        public int QtDisponivelInteiro
        {
            get
            {
                // Floors stock to whole units, so 2.7 gives 2. Convert.ToInt32 throws if the
                // floored value is outside the int range.
                return Convert.ToInt32(Math.Floor(qtDisponivel));
            }
        }

        [JsonIgnore]
        public bool inExibeFrameIndisponivel
        {
            get
            {
                // Shows the unavailable frame when no whole unit is in stock or when adding and
                // removing is turned off.
                if ((QtDisponivelInteiro == 0) || (inPermiteAdicionarRemoverProduto == false))
                    return true;
                return false;
            }
        }

        [JsonIgnore]
        public string CorBotaoMais
        {
            get
            {
                // Returns the first color while whole units in stock exceed whole units already
                // ordered, and the second otherwise. Stock 5 with QtdInteira 5 gives the second.
                if ((QtDisponivelInteiro - QtdInteira) > 0)
                    return "#008000";
                return "#808080";
            }
        }

        [JsonIgnore]
        public string nmProdutoURL
        {
            get
            {
                // Replaces spaces, slashes, question marks and backslashes with hyphens, then
                // lowercases, so Arroz 5kg/Tipo 1 becomes arroz-5kg-tipo-1. A null NmProduto
                // throws.
                return NmProduto.Replace(" ", "-").Replace("/", "-").Replace("?", "-").Replace("\\", "-").ToLower();
            }
        }

        /// <summary>
        /// Not serialized, so after deserialization it stays false until set, which makes
        /// inExibeFrameIndisponivel true.
        /// </summary>
        [JsonIgnore]
        public bool inPermiteAdicionarRemoverProduto { get; set; }
    }
}
