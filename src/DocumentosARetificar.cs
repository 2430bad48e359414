/*
 * Describes a document to rectify by type, series and number, with customer, date and receipt
 * lines, and formats its label.
 */
using System;
using System.Collections.Generic;
using Faturacao.ExternalServices;
using Faturacao.Helpers;
using Faturacao.DAL;
using InovarMais.Core;
using InovarMais.Core.Shared;
using Faturacao.API.V1;
using Faturacao.API;

namespace Faturacao
{
    public class DocumentosARetificar
    {
        public int NumDoc { get; set; }
        public string Serie { get; set; }
        public TipoDocumento TipoDoc { get; set; }
        public string NIF { get; set; }
        public string Nome { get; set; }
        public DateTime Data { get; set; }
        public string idCabLiq { get; set; }
        public float ValorDoRecibo { get; set; }

        public List<LinhasLiq> lstLinhasRecibosPrimavera;

        /// <summary>
        /// Defaults to an invoice with number 0 and an empty line list; NIF, Nome and idCabLiq stay
        /// null.
        /// </summary>
        public DocumentosARetificar()
        {
            NumDoc = 0;
            Serie = "";
            TipoDoc = TipoDocumento.Fatura;
            lstLinhasRecibosPrimavera = new List<LinhasLiq>();
        }

        public string DescDocumento()
        {
            // Serie "A" and NumDoc 12 give the type's description followed by " A/12".
            return Utils.GetEnumDescription(TipoDoc) + " " + Serie + "/" + this.NumDoc.ToString();
        }
    }
}
