using System;
using System.Collections.Generic;

namespace Faturacao.ExternalServices.Domain
{
    /// <summary>
    /// Search filter sent to the back office for document history and current account.
    /// </summary>
    public class DadosFiltro
    {
        /// <summary>
        /// The enum's only member is DataDoc, and as its first member it is also the default of
        /// TipoData, so the range always applies to the document date.
        /// </summary>
        public enum DataPesquisa
        {
            DataDoc
        }

        public List<string> Entidades { get; set; }
        /// <summary>
        /// With the parameterless constructor both dates stay DateTime.MinValue until set.
        /// </summary>
        public DateTime DataInicio { get; set; }
        public DateTime DataFim { get; set; }
        /// <summary>
        /// Nothing here keeps TodasEntidades consistent with the Entidades list.
        /// </summary>
        public bool TodasEntidades { get; set; }
        public List<string> TiposDoc { get; set; }
        public List<string> IdsDocs { get; set; }
        public DataPesquisa TipoData { get; set; }

        public DadosFiltro()
        {
        }

        public DadosFiltro(List<string> Entidades, DateTime DataInicio, DateTime DataFim, bool TodasEntidades, List<string> TiposDoc, List<string> IdsDocs, DataPesquisa TipoData)
        {
            // Lists are stored by reference, not copied.
            this.Entidades = Entidades;
            this.DataInicio = DataInicio;
            this.DataFim = DataFim;
            this.TodasEntidades = TodasEntidades;
            this.TiposDoc = TiposDoc;
            this.IdsDocs = IdsDocs;
            this.TipoData = TipoData;
        }
    }
}
