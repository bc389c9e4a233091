/*
 * Plain data for a store category and its subcategories, each with a name and image URLs.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Model
{
    public class Categoria
    {
        public int cdEcomCategoria { get; set; }
        public string nmCategoria { get; set; }
        public string urlFoto { get; set; }
        public string urlFotoSite { get; set; }
        public string urlIcone { get; set; }
        /// <summary>
        /// Not set by a constructor, so this list stays null until it is assigned.
        /// </summary>
        public List<SubCategoria> SubCategorias { get; set; }
    }

    public class SubCategoria
    {
        public int cdEcomSubCategoria { get; set; }  
        public string nmSubCategoria { get; set; }
        public string urlFoto { get; set; }
    }

}
