/*
 * Holds one settlement line: the document it belongs to (TipoDoc, Serie, NumDoc, DataDoc), the
 * original document it settles (TipoDocOrig, SerieOrig, NumDocOrig) and the amounts involved, plus
 * string ids id, idCabLiq and IdHistorico. Both constructors only assign fields; no amount is
 * derived from another.
 */
namespace Faturacao
{
    using System;

    public class LinhasLiq
    {
        public string Entidade { get; set; }
        public string TipoDoc { get; set; }
        public int NumDoc { get; set; }
        public DateTime DataDoc { get; set; }
        /// <summary>
        /// Amounts are single-precision floats, and nothing in this class ties ValorOrig, ValorRec,
        /// ValorPend, ValorDesconto and valorDoRecibo to one another.
        /// </summary>
        public float ValorOrig { get; set; }
        public float ValorRec { get; set; }
        public float ValorPend { get; set; }
        public float ValorDesconto { get; set; }
        public string TipoDocOrig { get; set; }
        public int NumDocOrig { get; set; }
        public string Serie { get; set; }
        public string id { get; set; }
        public string idCabLiq { get; set; }
        public string SerieOrig { get; set; }
        public float valorDoRecibo { get; set; }
        public string IdHistorico { get; set; }


        /// <summary>
        /// Every string starts empty and every number at 0, so a fresh line never holds null text.
        /// </summary>
        public LinhasLiq()
        {
            this.Entidade = "";
            this.TipoDoc = "";
            this.NumDoc = 0;
            // DataDoc gets a fixed early placeholder instead of DateTime's default, so an unset
            // date is recognisable by that value.
            this.DataDoc = new DateTime(1900, 01, 01);
            this.ValorOrig = 0;
            this.ValorRec = 0;
            this.ValorPend = 0;
            this.ValorDesconto = 0;
            this.TipoDocOrig = "";
            this.NumDocOrig = 0;
            this.Serie = "";
            this.id = "";
            this.idCabLiq = "";
            this.SerieOrig = "";
            this.valorDoRecibo = 0;
            this.IdHistorico = "";
        }

        public LinhasLiq(string _Entidade,
                            string _TipoDoc,
                            int _NumDoc,
                            DateTime _DataDoc,
                            float _ValorOrig,
                            float _ValorRec,
                            float _ValorPend,
                            float _ValorDesconto,
                            string _TipoDocOrig,
                            int _NumDocOrig,
                            string _Serie,
                            string _id,
                            string _idCabLiq,
                            string _SerieOrig,
                            float _valorDoRecibo,
                            string _IdHistorico)
        {
            // Each argument is copied into the property of the same name without its leading
            // underscore, with no validation or defaults.
            this.Entidade = _Entidade;
            this.TipoDoc = _TipoDoc;
            this.NumDoc = _NumDoc;
            this.DataDoc = _DataDoc;
            this.ValorOrig = _ValorOrig;
            this.ValorRec = _ValorRec;
            this.ValorPend = _ValorPend;
            this.ValorDesconto = _ValorDesconto;
            this.TipoDocOrig = _TipoDocOrig;
            this.NumDocOrig = _NumDocOrig;
            this.Serie = _Serie;
            this.id = _id;
            this.idCabLiq = _idCabLiq;
            this.SerieOrig = _SerieOrig;
            this.valorDoRecibo = _valorDoRecibo;
            this.IdHistorico = _IdHistorico;
        }
    }
}
