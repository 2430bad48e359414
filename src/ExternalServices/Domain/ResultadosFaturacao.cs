/*
 * Carries the outcome of issuing one document through the web service: a success flag and message,
 * the entity and its tax number, and the document's id, type, series and number, mostly filled
 * through the constructor.
 */
namespace Faturacao.ExternalServices.Domain
{
    /// <summary>
    /// Classe para o resultado da emissão do documento na classe Domain/BusinessToCWin.
    /// Devolve a resposta do ws ao acesso Document(DadosDocumento dados)
    /// </summary>
    public class ResultadosFaturacao
    {

        public string IdDoc { get; set; }
        public string Produto { get; set; }
        public string DescricaoProd { get; set; }
        public bool Sucesso { get; set; }
        public string Mensagem { get; set; }
        public string Entidade { get; set; }
        public string Nif { get; set; }
        public string Documento { get; set; }
        public string TipoDoc { get; set; }
        public string Serie { get; set; }
        public int Numero { get; set; }
        /// <summary>
        /// Valor, NumeroProcesso and TaxaIVA are not constructor parameters, so they stay 0 until
        /// set through their properties.
        /// </summary>
        public double Valor { get; set; }
        public int NumeroProcesso { get; set; }
        public double TaxaIVA { get; set; }
        public string CodEntidade { get; set; }
        public string TipoDocExtenal { get; set; }

        /// <param name="CodEntidade">Apenas preenchido quando o Documento é de Crédito com o código do Cliente para registar na tabela HistoricoPagamentos</param>
        public ResultadosFaturacao(string Prod,
                                    string DescricaoProd,
                                    bool Sucesso,
                                    string Mensagem,
                                    string Entidade,
                                    string Nif,
                                    string Documento,
                                    string IdDoc,
                                    string TipoDoc,
                                    int Numero,
                                    string Serie,
                                    string CodEntidade,
                                    string TipoDocExtenal)
        {
            // The Prod argument lands in Produto; every other argument is copied unchanged into
            // the property of the same name, with no checks, so null strings stay null.
            this.Produto = Prod;
            this.DescricaoProd = DescricaoProd;
            this.Sucesso = Sucesso;
            this.Mensagem = Mensagem;
            this.Entidade = Entidade;
            this.Nif = Nif;
            this.Documento = Documento;
            this.IdDoc = IdDoc;
            this.TipoDoc = TipoDoc;
            // Numero comes before Serie in the parameter list although the properties declare
            // Serie first, so positional callers must follow the parameter order.
            this.Numero = Numero;
            this.Serie = Serie;
            this.CodEntidade = CodEntidade;
            this.TipoDocExtenal = TipoDocExtenal;
        }
    }
}
