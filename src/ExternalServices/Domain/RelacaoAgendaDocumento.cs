/*
 * Links an agenda entry to a historical document for one school year. It also holds the student's
 * name, entity and process number, the responsible person's name, and a comment.
 */
namespace Faturacao.ExternalServices.Domain
{
    public class RelacaoAgendaDocumento
    {
        public int IdAgenda { get; set; }
        public int AnoLetivo { get; set; }
        public string NomeAluno { get; set; }
        public  string EntAluno { get;set; }
        public int NumProcesso { get; set; }
        public string NomeResponsavel { get; set; }
        public DocumentosHistorico Doc { get; set; }
        public string Comentario { get; set; }
        /// <summary>
        /// This is the only constructor, so every value must be supplied. EntAluno comes last in
        /// the argument list although it is declared fourth.
        /// </summary>
        public RelacaoAgendaDocumento(
            int IdAgenda, 
            int AnoLetivo, 
            string NomeAluno, 
            int NumProcesso, 
            string NomeResponsavel, 
            DocumentosHistorico Doc,
            string Comentario,
            string EntAluno
            )
        {
            this.IdAgenda = IdAgenda;
            this.AnoLetivo = AnoLetivo;
            this.NomeAluno = NomeAluno;
            this.NumProcesso = NumProcesso;
            this.NomeResponsavel = NomeResponsavel;
            this.Doc = Doc;
            this.Comentario = Comentario;
            this.EntAluno = EntAluno;
        }
    }
}
