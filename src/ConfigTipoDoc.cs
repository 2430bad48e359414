namespace Faturacao
{
    /// <summary>
    /// Maps a document type code stored in the database to its type, description and default
    /// series. The parameterless constructor leaves every field as an empty string.
    /// </summary>
    public class ConfigTipoDoc
    {
        public string CodTipoDoc { get; set; }
        public string Tipo { get; set; }
        public string Descr { get; set; }
        public string SeriePorDefeito { get; set; }

        public ConfigTipoDoc()
        {
            CodTipoDoc = "";
            Tipo = "";
            Descr = "";
            SeriePorDefeito = "";
        }

        /// <summary>
        /// Definir Tipo de Documento
        /// </summary>
        /// <param name="Codigo">Codigo do Tipo de Documento na Base de Dados</param>
        /// <param name="TipoDoc">Tiop de Documento</param>
        /// <param name="Descricao">Descrição do Tipo de Docuemnto</param>
        /// <param name="SeriePorDefeito">Código da série por Defeito</param>
        public ConfigTipoDoc(string Codigo, string TipoDoc, string Descricao, string SeriePorDefeito)
        {
            this.CodTipoDoc = Codigo;
            this.Tipo = TipoDoc;
            this.Descr = Descricao;
            this.SeriePorDefeito = SeriePorDefeito;
        }

    }
}
