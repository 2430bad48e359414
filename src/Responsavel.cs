/*
 * Person financially responsible for a student. It holds identity, address, currency, contact and
 * billing data, whether to bill in the student's name, and the percentage of contribution.
 */
namespace Faturacao
{
    /// <summary>
    /// Responsável financeiro de um aluno, com a sua percentagem de contribuição.
    /// </summary>
    public class Responsavel
    {
        public int Id { get; set; }
        public int IdAluno { get; set; }
        public string Nif { get; set; }
        public string NomeResponsavel { get; set; }
        public string Morada { get; set; }
        public string CodPostal { get; set; }
        public string Localidade { get; set; }
        public string Country { get; set; }
        public string Moeda { get; set; }
        public string NIFfaturacao { get; set; }
        public string CodEntidade { get; set; }
        public string Parentesco { get; set; }
        public string Telefone { get; set; }
        public bool FaturarEmNomeAluno { get; set; }
        public double ContribuicaoPerc { get; set; }

        public Responsavel()
        {
            // Every text field starts empty instead of null, so values can be concatenated or
            // compared without null checks. FaturarEmNomeAluno starts false and ContribuicaoPerc
            // starts at 0 until they are set.
            this.Nif = "";
            this.NomeResponsavel = "";
            this.Morada = "";
            this.CodPostal = "";
            this.Localidade = "";
            this.Country = "";
            this.Moeda = "";
            this.NIFfaturacao = "";
            this.CodEntidade = "";
            this.Parentesco = "";
            this.Telefone = "";
        }
    }
}
