/*
 * Finds outstanding documents past their due date, works out a late-payment penalty for each, and
 * can issue one invoice per penalty. The constructor loads the access record with id 1 for the
 * connection identifier, and both public methods pass it to WsFaturacaoDocumentosV2.
 * GetDocumentosPendentesComMulta reads the penalty bands and articles, trims and filters the
 * pending documents, and asks GetMulta for the days late and the band that applies. CriarMultas
 * takes DocumentoComMulta items, such as those it returns, creates an invoice with one line for
 * each, and collects a result per document.
 */
using Faturacao.API.V1;
using Faturacao.ExternalServices;
using Faturacao.ExternalServices.Domain;
using Faturacao.ExternalServices.WebServiceFaturacao;
using Faturacao.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Faturacao.Services
{
    public class DocumentosPendentesParaMultaService
    {
        private string CnnIdent;
        private AcessoServico DadosAcesso;
        private int AnoLetivo;
        private AcessoAoServico ApiAcesso;
        /// <summary>
        /// The access record is fetched once here and shared by every later call on this instance.
        /// </summary>
        public DocumentosPendentesParaMultaService(string cnnIdent, int anoLetivo)
        {
            CnnIdent = cnnIdent;
            AnoLetivo = anoLetivo;
            ApiAcesso = new AcessoAoServico(CnnIdent);
            DadosAcesso = ApiAcesso.Get(1);
        }
        public List<DocumentoComMulta> GetDocumentosPendentesComMulta()
        {
            MultasServices SerMulta = new MultasServices(CnnIdent);
            List<Multa> Multas = SerMulta.GetMultas();
            ArtigosServicos ServicoArtigos = new ArtigosServicos(CnnIdent);
            // Articles come back as a dictionary keyed by reference; lines whose reference is not
            // a key are dropped below.
            var Artigos = ServicoArtigos.GetDcArtigosReferencia(false);
            WsFaturacaoDocumentosV2 WsFaturacaoDocumentos2 = new WsFaturacaoDocumentosV2(DadosAcesso);
            List<DocumentosPendentes> DocsPendentes = WsFaturacaoDocumentos2.GetDocumentosPendentesParaMultas();
            List<DocumentoComMulta> DocsComMultas = new List<DocumentoComMulta>();
            foreach (DocumentosPendentes doc in DocsPendentes)
            {
                // Documents of type NCR are never charged.
                if (doc.TipoDoc == "NCR") continue;
                // Removes lines from the document's own list, and that trimmed list is later
                // handed on as LinhasPendentes.
                doc.LinhasPendentes.RemoveAll(x => !Artigos.ContainsKey(x.Referencia));
                if (doc.LinhasPendentes.Count == 0) continue;
                // Credit-note totals count only when the line has a credit note and its header is
                // active. They are added to the pending amount, so Pendente 100 with 20 in such
                // lines gives a debt of 120.
                var NotasDeCreditoAssociar = doc.LinhasPendentes.Where(x => x.TemNotaDeCreditoAssociada && x.CabecalhoNotaDeCreditoAtiva);
                double TotalNC = 0;
                if (NotasDeCreditoAssociar.Any())
                {
                    TotalNC = NotasDeCreditoAssociar.Select(x => x.TotalLinhaNotaDeCredito).Sum();
                }
                double TotalDiv = doc.Pendente;

                double Divida = TotalDiv + TotalNC;
                // The due date must split on dashes into exactly three parts, read as day, month
                // and year; otherwise the document is skipped.
                var PartesData = doc.DataVencStr.Split(new char[] { '-' });

                if (PartesData.Length == 3)
                {
                    int dia, mes, ano = 0;
                    int.TryParse(PartesData[0], out dia);
                    int.TryParse(PartesData[1], out mes);
                    int.TryParse(PartesData[2], out ano);
                    DateTime Dataaux = new DateTime(ano, mes, dia);
                    var Dias = GetMulta(Dataaux, Multas);
                    int DiasAtraso = Dias.Item1;
                    var dado = Dias.Item2;


                    // A zero from GetMulta means no band matched, so no penalty is charged.
                    if (dado.Multa == 0) continue;
                    
                    double Multa = 0;
                    if (dado.ByMontante)
                    {
                        Multa = (double)dado.Multa;
                    }
                    else
                    {
                        // Percentage bands hold a fraction, so a debt of 120 at 0.05 gives 6.00.
                        // The result is rounded to two places, with halves rounded away from zero.
                        Multa = Math.Round(Divida * (double)dado.Multa, 2, MidpointRounding.AwayFromZero);
                    }


                        if (Multa != 0)
                    {
                        // The fraction is multiplied back by 100, so 0.05 is shown as the
                        // configured 5 percent.
                        string DescricaoParaRecibo = dado.ByMontante ? $"Multa por falta de pagamento {dado.Multa}€" : $"Multa por falta de pagamento em {dado.Multa * 100}%";
                        DocumentoComMulta Doc = new DocumentoComMulta()
                        {
                            DataDoc = Dataaux,
                            DiasAtraso = DiasAtraso,
                            IdDoc = doc.IdDoc,
                            Nif = doc.Nif,
                            Nome = doc.NomeCliente,
                            ValorEmDivida = Divida,
                            ValorMulta = Multa,
                            ValorTotalDivida = doc.Total,
                            LinhasPendentes = doc.LinhasPendentes,
                            DescricaoParaRecibo = DescricaoParaRecibo,
                            Doc = doc.Documento,
                            PerMulta = dado.Multa,
                            TemMultaPendente = doc.TemMultaPendente,
                            TipoMulta = dado.ByMontante ? "€" : "%"

                        };
                        DocsComMultas.Add(Doc);
                    }
                }
               
               
                
            }
            return DocsComMultas;

        }
        /// <summary>
        /// Creates one invoice per entry in the given series and returns one ResultadoOperacao for
        /// each, in the same order. A failed document is reported and the loop moves on.
        /// </summary>
        public List<ResultadoOperacao> CriarMultas(string Serie, List<DocumentoComMulta> documentosAMultar, string utilizador)
        {

            MultasServices SerMulta = new MultasServices(CnnIdent);
            List<Multa> Multas = SerMulta.GetMultas();
            // Without configured bands, nothing is created and a single failure result is
            // returned.
            if (Multas == null || !Multas.Any())
            {
                return new List<ResultadoOperacao>() { new ResultadoOperacao() { Mensagem = "Falta configurar as multas", Sucesso = false } };
            }
            string  TipoDoc = Utils.GetEnumDescription(TipoDocumento.Fatura);
            WsFaturacaoDocumentosV2 WsFaturacaoDocumentos2 = new WsFaturacaoDocumentosV2(DadosAcesso);
            List<ResultadoOperacao> Resultado = new List<ResultadoOperacao>();
            foreach (var doc in documentosAMultar)
            {
                DadosCliente cliente = new DadosCliente()
                {
                    Nome = doc.Nome,
                    Nif = doc.Nif,
                    NumProcesso = doc.NumProcesso,
                    Country = "MZ"
                };
                // Each penalty invoice has a single line with a fixed article reference and
                // quantity 1, so both its line value and the document total equal ValorMulta.
                var LinhasDoc = new LinhasDocumento()
                {
                    Descricao = "Multa referente ao documento " + doc.Doc,
                    Referencia = "PR0006",
                    Quantidade = 1,
                    Valor = doc.ValorMulta

                };
                var Documento = new Documento(cliente, new List<LinhasDocumento>() { LinhasDoc })
                {
                    Serie =  Serie,
                    CDU_ANO = doc.AnoCurricular,
                    CDU_TURMA = doc.Turma,
                    TipoDocumento =TipoDoc,
                    TotalDocumento =LinhasDoc.Valor,
                    DocGuid  =Guid.NewGuid().ToString(),
                    NifResponsavel = doc.Nif
                 
                };

                var Result = WsFaturacaoDocumentos2.CriaDocumento(Documento, CnnIdent, utilizador);
                // Success needs both the flag and returned data; otherwise the service's message
                // becomes the failure text.
                if (Result.Success && Result.Dados != null)
                {
                    // Builds a label in the form type, series slash number, for the success
                    // message.
                    var DocGerado = Result.Dados.TipoDocumento + " " + Result.Dados.Serie + "/" + Result.Dados.Numero;
                    Result.Dados.NifResponsavel = doc.Nif;
                    Result.Dados.DocGuid = Documento.DocGuid;
                    Resultado.Add(new ResultadoOperacao()
                    {
                        Mensagem = $" Multa referente ao documento {doc.Doc} gerada com sucesso {DocGerado}",
                        Sucesso = true
                        
                    });
                    
                }
                else
                {
                    Resultado.Add(new ResultadoOperacao()
                    {
                        Mensagem = Result.Message,
                        Sucesso = false
                    });
                }
            }
            return Resultado;
            


        }
        private Tuple<int, decimal> GetPercentagemMulta(DateTime dataDoc, List<Multa> confMultas)
        {
            // Counts whole days from the due date to today's midnight, rounded up. A due date ten
            // days back gives 10, and a future one gives a negative count.
            int dias = (int)Math.Ceiling((DateTime.Now.Date - dataDoc).TotalDays);
            // Takes the first band, in list order, whose inclusive DiaDe to DiaAte range holds the
            // day count.
            var Taxa = confMultas.FirstOrDefault(x => dias >= x.DiaDe && dias <= x.DiaAte);
            if (Taxa != null)
            {
                return Tuple.Create(dias, Taxa.Taxa / 100);
            }

            // As a fallback, a band with DiaAte 0 is read as having no upper limit.
            Taxa = confMultas.FirstOrDefault(x => dias >= x.DiaDe && x.DiaAte == 0);
            if (Taxa != null)
            {

                return Tuple.Create(dias, Taxa.Taxa / 100);
            }

            return Tuple.Create(dias, 0.0m);
        }
        /// <summary>
        /// Runs the same band search as GetPercentagemMulta, but returns either a fixed amount or a
        /// fraction, with a flag saying which. With bands 1 to 30 and 31 to 0, a count of 45 misses
        /// the first lookup and matches the second.
        /// </summary>
        private Tuple<int, MultaCobrar> GetMulta(DateTime dataDoc, List<Multa> confMultas)
        {
            int dias = (int)Math.Ceiling((DateTime.Now.Date - dataDoc).TotalDays);
            var Taxa = confMultas.FirstOrDefault(x => dias >= x.DiaDe && dias <= x.DiaAte);
            MultaCobrar multa = new MultaCobrar();

            if (Taxa != null)
            {
                if (Taxa.ByMontante)
                {
                    multa.Multa = Taxa.Montante;
                    multa.ByMontante = true;
                }
                else
                {
                    // A rate of 5 becomes 0.05 here.
                    multa.Multa = Taxa.Taxa / 100;
                    multa.ByMontante = false;
                }

                return Tuple.Create(dias, multa);
            }
            Taxa = confMultas.FirstOrDefault(x => dias >= x.DiaDe && x.DiaAte == 0);
            if (Taxa != null)
            {
                if (Taxa.ByMontante)
                {
                    multa.Multa = Taxa.Montante;
                    multa.ByMontante = true;
                }
                else
                {
                    multa.Multa = Taxa.Taxa / 100;
                    multa.ByMontante = false;
                }
                return Tuple.Create(dias, multa);
            }
            // With no band, returns zero with the percentage flag, which the caller skips.
            multa.Multa = 0;
            multa.ByMontante = false;
            return Tuple.Create(dias, multa);

        }
        /// <summary>
        /// Multa holds an amount when ByMontante is true and a fraction otherwise.
        /// </summary>
        private class MultaCobrar
        {
            public decimal Multa { get; set; }
            public bool ByMontante { get; set; }
        }
    }
}
