/*
 * Groups the data of one payment record: client name and tax number, the document and its id,
 * amount and reference as text, DataPagamento as text beside a DateTime Data, and a linked
 * Documento.
 */
namespace Faturacao.Services
{
    using Faturacao.ExternalServices.Domain;
    using System;

    public class DadosMB
    {
        public string Processo { get; set; }

        public string NomeCliente { get; set; }
        public string NIF { get; set; }
        public string Documento { get; set; }
        public string Valor { get; set; }
        public string Referencia { get; set; }
        public string IDDocumento { get; set; }
        public string DataPagamento { get; set; }
        public DateTime Data { get; set; }
        public Documento DocumentoPrimavera { get; set; }
    }
}
