/*
 * Product search filter whose section codes, flags and product text go into JSON, while section
 * names, filter type lists and sort order stay on the client through [JsonIgnore]. Two counters
 * give the number of active filters. One counts section, promotion, bought and a product text of
 * at least three characters. The other counts only the promotion and bought flags, for display.
 * FiltrosSecao builds a section label from whichever of the parent and child names are present.
 * The constructors create the nested lists, so new filters start with empty collections.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Model
{
    public class EcomFiltro
    {
        public int? SecaoCodigo { get; set; }
        [JsonIgnore]
        public string NomeSecao { get; set; }
        public int? SecaoPaiCodigo { get; set; }
        [JsonIgnore]
        public string NomeSecaoPai { get; set; }
        public bool Promocao { get; set; }
        public bool Comprado { get; set; }
        public string Produto { get; set; }
        public bool Favorito { get; set; }

        [JsonIgnore]
        public IList<TiposDeFiltro> Tipos { get; set; }

        [JsonIgnore]
        public Ordenacao Ordenacao { get; set; }

        [JsonIgnore]
        public int QtFiltros
        {
            get
            {
                // Favorito and SecaoPaiCodigo are not counted. Product text counts only from three
                // characters, so "ab" adds nothing and "abc" adds one.
                int result = 0;
                if (this.SecaoCodigo.HasValue) result++;
                if (this.Promocao) result++;
                if (this.Comprado) result++;
                if (!String.IsNullOrEmpty(this.Produto) && this.Produto.Length >= 3) result++;

                return result;
            }
        }

        [JsonIgnore]
        public int QtFiltrosExibicao
        {
            get
            {
                // For example, with Promocao true, a section chosen and a product text set, this
                // returns 1 while QtFiltros returns 3.
                int result = 0;
                if (this.Promocao) result++;
                if (this.Comprado) result++;

                return result;
            }
        }


        [JsonIgnore]
        public string FiltrosSecao
        {
            get
            {
                // Both names blank gives empty text, and one blank name gives the other. With both
                // present, for example "Bebidas" and "Sucos", the result is "Bebidas - Sucos".
                if (String.IsNullOrWhiteSpace(this.NomeSecaoPai) && String.IsNullOrWhiteSpace(this.NomeSecao))
                    return String.Empty;

                if (String.IsNullOrWhiteSpace(this.NomeSecao))
                    return this.NomeSecaoPai;

                if (String.IsNullOrWhiteSpace(this.NomeSecaoPai))
                    return this.NomeSecao;

                return this.NomeSecaoPai + " - " + NomeSecao;
            }
        }


        public EcomFiltro()
        {
            // Creating the list here avoids a null Tipos, which JSON never fills because it is
            // ignored.
            this.Tipos = new List<TiposDeFiltro>();
        }
    }


    public class TiposDeFiltro
    {
        public FiltrosTipo Codigo { get; set; }
        public string Titulo { get; set; }
        public IList<TiposDeFiltroItens> FiltrosItens { get; set; }


        /// <summary>
        /// Creates the item list so callers can add to it at once.
        /// </summary>
        public TiposDeFiltro()
        {
            this.FiltrosItens = new List<TiposDeFiltroItens>();
        }
    }

    public class TiposDeFiltroItens
    {
        public FiltrosTipoItens Codigo { get; set; }
        public string Nome { get; set; }
        public bool Checked { get; set; }
    }


}
