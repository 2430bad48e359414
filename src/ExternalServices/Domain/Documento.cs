/*
 * Holds a document as exchanged with the external billing service: header data, the customer, its
 * lines, totals and a settlement sub-object. It can be built empty, from a DocumentosHistorico
 * record, or from a customer and a line list. After saving, SetDadosGravacao and SetTotaisGravacao
 * write back the generated number, ID, dates, signature and totals. The copy constructor and Clone
 * both deep-copy the customer and every line through their own Clone methods, so a copy's lines
 * can change without touching the source. They copy different sets of fields.
 */
using System;
using System.Collections.Generic;

namespace Faturacao.ExternalServices.Domain
{
    public class Documento
    {
        public string TipoDocumento { get; set; }
        public string Exercicio { get; set; }
        public string Serie { get; set; }
        public int Numero { get; set; }
        public string TipoEntidade { get; set; }

        public DadosCliente Cliente { get; set; } //Dados do cliente fisicamente

        public List<LinhasDocumento> LinhasDoc { get; set; }

        public string PaisFaturacao { get; set; }
        public string NumDocOriginal { get; set; }
        public string CondicoesPag { get; set; }
        public DateTime DataDoc { get; set; }
        public string IDdoc { get; set; }
        public string DescricaoDoc { get; set; }
        public DateTime DataGravacao { get; set; }
        public String Assinatura { get; set; }

        public double TotalDocumento { get; set; }
        public double TotalIva { get; set; }
        public double ValorPendente { get; set; }
        public DateTime DataVencimento { get; set; }

        /// <summary>
        /// Clone copies RefIdAgenda; the copy constructor does not.
        /// </summary>
        public int RefIdAgenda { get; set; }

        public string NifResponsavel { get; set; }
        public string Obs { get; set; }
        public string DocGuid { get; set; }
        public string AnoEconomico { get; set; }

        //Liquidação
        public DocumentoLiquidacao DocLiquidacao { get; set; }

        public string ModoPag { get; set; }
        public int IdCobrancaBancaria { get; set; }
        public int RefIdResponsavel { get; set; }
        public string CDU_ENTFINANCEIRA { get; set; }
        public bool EmitirNC { get; set; }
        public double PercDescNC { get; set; }

        public string CAE { get; set; }
        public bool Anulado { get; set; }

        public string CDU_ANO { get; set; }
        public string CDU_TURMA { get; set; }

        public string ContaBanc { get; set; }

        public string TipoDocExterno { get; set; }

        public DateTime DataAtualizacao { get; set; }

        public string NumeroOrdem { get; set; }

        public double ValorExcesso { get; set; }

        /// <summary>
        /// Creates Cliente, LinhasDoc and DocLiquidacao so callers can add lines and read the
        /// customer without null checks. String fields stay null.
        /// </summary>
        public Documento()
        {
            Cliente = new DadosCliente();
            LinhasDoc = new List<LinhasDocumento>();

            DocLiquidacao = new DocumentoLiquidacao();
        }
        /// <summary>
        /// Only the customer's name and NIF come from the history record, and the description comes
        /// from d.GetNomeDoc(). Exercicio, TipoEntidade and Obs stay null.
        /// </summary>
        public Documento(DocumentosHistorico d)
        {
            this.TipoDocumento = d.TipoDoc;
            Serie = d.Serie;
            Cliente = new DadosCliente() { Nome = d.NomeEnt, Nif = d.NIF };
            CondicoesPag = d.CondPag;
            Numero = d.NumDoc;
            IDdoc = d.Iddoc;
            DescricaoDoc = d.GetNomeDoc();
            DataDoc = d.DataDoc;
            TotalDocumento = d.ValorTotal;
            TotalIva = d.TotalIva;
            ValorPendente = d.ValorPendente;

            DocLiquidacao = new DocumentoLiquidacao();

            ModoPag = d.ModoPag;

            // No initializer sets LinhasDoc, so in this constructor the check always succeeds and
            // the document starts with no lines.
            if (LinhasDoc == null)
                LinhasDoc = new List<LinhasDocumento>();

            CAE = "";
            Anulado = d.Anulado;

            DataVencimento = d.DataVenc;
        }
        /// <summary>
        /// Every string header field starts empty rather than null. The customer and the line list
        /// are stored by reference, not copied, and a null list is replaced by an empty one. Numero
        /// and the totals stay zero.
        /// </summary>
        public Documento(DadosCliente Cliente, List<LinhasDocumento> LinhasDoc)
        {
            TipoDocumento = "";
            Exercicio = "";
            Serie = "";
            TipoEntidade = "";

            this.Cliente = Cliente;
            this.LinhasDoc = LinhasDoc;

            PaisFaturacao = "";
            CondicoesPag = "";
            NumDocOriginal = "";

            IDdoc = "";
            DescricaoDoc = "";

            Assinatura = "";
            Obs = "";

            NifResponsavel = "";

            DocGuid = "";
            AnoEconomico = "";


            //Liquidação
            DocLiquidacao = new DocumentoLiquidacao();

            ModoPag = "";

            if (this.LinhasDoc == null)
                this.LinhasDoc = new List<LinhasDocumento>();

            CAE = "";
        }
        /// <summary>
        /// Atribui os dados que foram gerados na gravação do documento
        /// </summary>
        /// <param name="IDDoc"></param>
        /// <param name="Numero"></param>
        /// <param name="DescricaoDoc"></param>
        /// <param name="DataDoc"></param>
        /// <param name="DataGravacao"></param>
        public void SetDadosGravacao(string IDDoc, int Numero, string DescricaoDoc, DateTime DataDoc, DateTime DataGravacao, string Assinatura)
        {
            this.IDdoc = IDDoc;
            this.DescricaoDoc = DescricaoDoc;
            this.DataGravacao = DataGravacao;
            this.Assinatura = Assinatura;
            this.Numero = Numero;
            this.DataDoc = DataDoc;
        }
        /// <summary>
        /// Overwrites only the two totals computed at save time; ValorPendente keeps its earlier
        /// value.
        /// </summary>
        public void SetTotaisGravacao(double TotalDocumento, double TotalIva)
        {
            this.TotalDocumento = TotalDocumento;
            this.TotalIva = TotalIva;
        }
        /// <summary>
        /// A null source returns at once and leaves every field unset, including Cliente and
        /// LinhasDoc. Doc.Cliente must not be null. This constructor does not copy the totals,
        /// ModoPag, RefIdAgenda, EmitirNC, PercDescNC or the CDU_ fields, and DocLiquidacao stays
        /// null.
        /// </summary>
        public Documento(Documento Doc)
        {
            if (Doc == null)
                return;

            this.TipoDocumento = Doc.TipoDocumento;
            Exercicio = Doc.Exercicio;
            Serie = Doc.Serie;
            Numero = Doc.Numero;
            TipoEntidade = Doc.TipoEntidade;

            DataDoc = Doc.DataDoc;
            IDdoc = Doc.IDdoc;
            DescricaoDoc = Doc.DescricaoDoc;
            DataGravacao = Doc.DataGravacao;
            Assinatura = Doc.Assinatura;
            PaisFaturacao = Doc.PaisFaturacao;
            NumDocOriginal = Doc.NumDocOriginal;
            CondicoesPag = Doc.CondicoesPag;
            DataVencimento = Doc.DataVencimento;
            Obs = Doc.Obs;
            NifResponsavel = Doc.NifResponsavel;
            Anulado = Doc.Anulado;
            CAE = Doc.CAE;

            Cliente = Doc.Cliente.Clone();
            LinhasDoc = new List<LinhasDocumento>();

            // A source with no line list still gives the copy an empty list.
            if (Doc.LinhasDoc == null)
                return;

            foreach (LinhasDocumento Linha in Doc.LinhasDoc)
            {
                LinhasDoc.Add(Linha.Clone());
            }
        }
        /// <summary>
        /// Generates a new GUID and writes it into every line's RefLinhaAgenda.LinhaGuid, so the
        /// document and its lines share one value. Each line must have a RefLinhaAgenda. Calling
        /// this again replaces the GUID on all lines.
        /// </summary>
        public void AtribuiDadosDocumentoParaVerificacao()
        {
            this.DocGuid = Guid.NewGuid().ToString();
            foreach (LinhasDocumento LinhaDoc in LinhasDoc)
            {
                LinhaDoc.RefLinhaAgenda.LinhaGuid = DocGuid;
            }
        }
        /// <summary>
        /// Starts from the parameterless constructor, so the copy gets a new empty DocLiquidacao
        /// rather than the source's. Cliente must not be null. TotalIva, ValorPendente, ModoPag,
        /// DocGuid, TipoDocExterno and DataAtualizacao are not copied.
        /// </summary>
        public Documento Clone()
        {
            Documento Doc = new Documento();
            Doc.TipoDocumento = this.TipoDocumento;
            Doc.Exercicio = Exercicio;
            Doc.Serie = Serie;
            Doc.Numero = Numero;
            Doc.TipoEntidade = TipoEntidade;

            Doc.DataDoc = DataDoc;
            Doc.IDdoc = IDdoc;
            Doc.DescricaoDoc = DescricaoDoc;
            Doc.DataGravacao = DataGravacao;
            Doc.Assinatura = Assinatura;
            Doc.PaisFaturacao = PaisFaturacao;
            Doc.NumDocOriginal = NumDocOriginal;
            Doc.CondicoesPag = CondicoesPag;
            Doc.DataVencimento = DataVencimento;
            Doc.Obs = Obs;
            Doc.NifResponsavel = NifResponsavel;
            Doc.Anulado = Anulado;
            Doc.Cliente = Cliente.Clone();
            Doc.LinhasDoc = new List<LinhasDocumento>();

            Doc.RefIdAgenda = RefIdAgenda;
            Doc.CDU_ENTFINANCEIRA = CDU_ENTFINANCEIRA;
            Doc.CDU_ANO = CDU_ANO;
            Doc.CDU_TURMA = CDU_TURMA;

            Doc.EmitirNC = EmitirNC;
            Doc.PercDescNC = PercDescNC;

            Doc.TotalDocumento = TotalDocumento;

            Doc.CAE = CAE;
            foreach (LinhasDocumento Linha in LinhasDoc)
            {
                Doc.LinhasDoc.Add(Linha.Clone());
            }
            return Doc;
        }
    }
}
