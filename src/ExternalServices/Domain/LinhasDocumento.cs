namespace Faturacao.ExternalServices.Domain
{
    /// <summary>
    /// One line of a document, with the schedule line it came from.
    /// </summary>
    public class LinhasDocumento
    {
        public string Referencia { get; set; }
        public string Descricao { get; set; }
        public double Quantidade { get; set; }
        public bool QuantVariavel { get; set; }
        public double PrecoUnitario { get; set; }
        public double Valor { get; set; }
        public int Iva { get; set; }
        public string CodigoIva { get; set; }
        public Faturacao.DBASE.Models.Agenda.LinhaAgenda RefLinhaAgenda { get; set; }

        public LinhasDocumento()
        {
        }

        /// <summary>
        /// Copy of the line; the copy points to the same schedule line.
        /// </summary>
        public LinhasDocumento Clone()
        {
            return (LinhasDocumento)MemberwiseClone();
        }
    }
}
