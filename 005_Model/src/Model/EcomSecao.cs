/*
 * Forms a tree of catalog sections. Each section keeps its children in Secoes, which the
 * constructor starts empty, and a null CdSecaoPai marks a top-level section. Only top-level
 * sections get an arrow icon, toggled by Expandida, and a child count beside their name.
 */
using System;
using System.Collections.Generic;

namespace Model
{
    public class EcomSecao
    {
        public EcomSecao()
        {
            Secoes = new List<EcomSecao>();
        }
        public int CdEmpresa { get; set; }
        public int CdSecao { get; set; }
        public string NmSecao { get; set; }
        public int? CdSecaoPai { get; set; }
        public List<EcomSecao> Secoes { get; set; }

        public bool Expandida { get; set; }

        public string ImgSecao
        {
            get
            {
                if (CdSecaoPai == null)
                {
                    if (Expandida)
                        return "setaBaixo";
                    return "setaDireita";
                }
                return "";
            }
        }

        public string NomeComQtd
        {
            get
            {
                // Counts direct children only, so a section with three children reads Name (3).
                // Child sections show just their name.
                if (CdSecaoPai == null && Secoes != null)
                    return string.Format("{0} ({1})", NmSecao, Secoes.Count);
                return NmSecao;
            }
        }
    }
}
