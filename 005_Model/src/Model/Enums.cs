/*
 * Three enums in which each alias takes its base member's number. Any alias name therefore parses
 * to the same value, and a switch can hold only one case label per number.
 */
namespace Model
{
    // Um conceito, um valor: os outros nomes com que as telas leem o mesmo filtro são sinônimos.
    public enum FiltrosTipo
    {
        /// <summary>
        /// No member is 0, so default(FiltrosTipo) and a zeroed field hold a value that has no
        /// name.
        /// </summary>
        Tipos = 1,
        Categorias = 2,
        Restricoes = 3,
        Pais = 4,
        Marca = 5,

        /// <summary>
        /// ToString on a value with aliases may return any of its names, so compare values and not
        /// strings.
        /// </summary>
        Tipo = Tipos, Listas = Tipos, StatusProduto = Tipos, COMPRADOSUTILIZADOS = Tipos, Especial = Tipos,
        Categoria = Categorias, CATEGORIA = Categorias,
        Restricao = Restricoes, RESTRICAO = Restricoes,
        PaisOrigem = Pais, PAIS = Pais, Paises = Pais,
        Marcas = Marca, MARCAS = Marca
    }

    public enum FiltrosTipoItens
    {
        JaComprei = 1,
        Promocao = 2,
        Favorito = 3,

        MinhasCompras = JaComprei, Comprei = JaComprei, JACOMPRADOS = JaComprei, MaisComprados = JaComprei,
        OFERTAS = Promocao, Promocoes = Promocao,
        Favoritos = Favorito, MeusFavoritos = Favorito, FAVORITOS = Favorito
    }

    public enum Ordenacao
    {
        /// <summary>
        /// Padrao is 0, so an Ordenacao that was never set falls back to it.
        /// </summary>
        Padrao = 0,
        Alfabetica = 1,
        Relevancia = 2,
        MenorPreco = 3,
        MaiorPreco = 4,

        ApenasFiltros = Padrao, NOTHING = Padrao,
        OrdemAlfabetica = Alfabetica, AZ = Alfabetica,
        ClassificacaoABC = Relevancia, MaisVendidos = Relevancia, CURVA_ABC = Relevancia, CurvaABC = Relevancia,
        MENOR_PRECO = MenorPreco,
        MAIOR_PRECO = MaiorPreco
    }

}
