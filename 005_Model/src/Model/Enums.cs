namespace Model
{
    public enum FiltrosTipo
    {
        Tipos = 1,
        Categorias = 2,
        Restricoes = 3,
        Pais = 4,
        Marca = 5
    }

    public enum FiltrosTipoItens
    {
        JaComprei = 1,
        Promocao = 2,
        Favorito = 3
    }

    public enum Ordenacao
    {
        Alfabetica = 1,
        Relevancia = 2,
        MenorPreco = 3,
        MaiorPreco = 4
    }

}
