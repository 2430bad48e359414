/*
 * Builds a ContaCorrente list by merging sales, settlement and pending CC documents from three
 * services. Each document becomes a row with received, to-pay and pending amounts, and the rows
 * are sorted by modification date. GetContaCorrente takes all documents, while
 * GetContaCorrenteAgenda limits every source to one agenda id. The three CriaLinhasContaCorrente
 * overloads each supply their own debit and credit type lists to one shared row builder, which
 * handles classification, sign and rounding. GetDicIdDocumentoVenda separately indexes sales
 * documents by external id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Faturacao.DBASE.Models.Documentos;
using Faturacao.ExternalServices.Domain;

namespace Faturacao.DBASE.Services.Documentos
{
    public class DocumentosGeralService : BaseService
    {
        public List<ContaCorrente> GetContaCorrente(AcessoServico DadosAcesso)
        {
            var Res = new List<ContaCorrente>();
            var ServicoVenda = new DocumentosVendaService();
            //Documentos de Venda
            var ltDv = ServicoVenda.GetDocumentos();
            Res.AddRange(CriaLinhasContaCorrente(ltDv));

            //Documentos de liquidação
            var ServicoLiquidacao = new DocumentosLiquidacaoService();
            var ltLiq = ServicoLiquidacao.GetDocumentos();
            Res.AddRange(CriaLinhasContaCorrente(ltLiq));

            //Movimentos da CC
            var ServicoPendentesCC = new DocumentosPendentesCCService();
            var ltPendCC = ServicoPendentesCC.GetDocumentos();
            Res.AddRange(CriaLinhasContaCorrente(ltPendCC, DadosAcesso));

            // OrderBy is stable, so rows with equal DataModificacao keep the order sales,
            // settlement, pending CC.
            return Res.OrderBy(x => x.DataModificacao).ToList();
        }

        public List<ContaCorrente> GetContaCorrenteAgenda(int IdAgenda, AcessoServico DadosAcesso)
        {
            var Res = new List<ContaCorrente>();
            var ServicoVenda = new DocumentosVendaService();
            //Documentos de Venda
            var ltDv = ServicoVenda.GetDocumentosAgenda(IdAgenda);
            Res.AddRange(CriaLinhasContaCorrente(ltDv));

            //Documentos de liquidação
            var ServicoLiquidacao = new DocumentosLiquidacaoService();
            var ltLiq = ServicoLiquidacao.GetDocumentosAgenda(IdAgenda);
            Res.AddRange(CriaLinhasContaCorrente(ltLiq));

            //Movimentos da CC
            var ServicoPendentesCC = new DocumentosPendentesCCService();
            var ltPendCC = ServicoPendentesCC.GetDocumentosAgenda(IdAgenda);
            Res.AddRange(CriaLinhasContaCorrente(ltPendCC, DadosAcesso));

            return Res.OrderBy(x => x.DataModificacao).ToList();
        }

        /// <summary>
        /// A type in the debit list puts Valor into ValRecebido, and a type in the credit list puts
        /// it into ValAPagar. Any other type leaves both at zero. Pending is received minus to-pay.
        /// The Anulado parameter is not read here.
        /// </summary>
        static ContaCorrente CriaLinhaContaCorrente(IdentDocumento IdentDoc, List<string> TiposDocDebito, List<string> TiposDocCredito, DateTime? DataDocumento, 
            string CodEntidade, string NIFEntidade, string NomeEntidade, double Valor, DateTime? ModifiedOnExternal, bool Anulado, bool ValorNegativo)
        {
                double ValRecebido = 0;
                double ValPendente = 0;
                double ValAPagar = 0;
                // Debit is checked first, so a type listed as both debit and credit counts only as
                // debit.
                if (TiposDocDebito.Contains(IdentDoc.TipoDoc))
                    ValRecebido = Valor;
                else
                {
                    if (TiposDocCredito.Contains(IdentDoc.TipoDoc))
                        ValAPagar = Valor;
                }
                // Unless ValorNegativo is set, both amounts are made positive, so an NC stored as
                // -50 gives ValAPagar 50 and ValPendente -50. When it is set, the sign is kept: an
                // RGC of -30 gives ValRecebido -30 and pending -30.
                if (!ValorNegativo)
                {
                    ValAPagar      = Math.Abs(ValAPagar);
                    ValRecebido = Math.Abs(ValRecebido);
                }
                ValPendente     = ValRecebido - ValAPagar;
                // Pending is computed from the unrounded values, then each amount is rounded to 2
                // decimals with midpoints away from zero, e.g. 0.125 becomes 0.13.
                return new ContaCorrente(IdentDoc, DataDocumento, Math.Round(ValRecebido, 2, MidpointRounding.AwayFromZero), Math.Round(ValAPagar, 2, MidpointRounding.AwayFromZero), CodEntidade, NIFEntidade, NomeEntidade, Math.Round(ValPendente, 2, MidpointRounding.AwayFromZero), ModifiedOnExternal);
        }



        public static List<ContaCorrente> CriaLinhasContaCorrente(List<DocumentoDeVenda> LstDocs)
        {
            var Lst = new List<ContaCorrente>();
            // Sales types: FA, FR and ND count as received, NC as to pay; any other sales type
            // yields a zero row.
            var TiposDocDebito = new List<string>() { "FA", "FR", "ND" };
            var TiposDocCredito = new List<string>() { "NC" };
            foreach (var D in LstDocs)
            {
                var IdentDoc = new IdentDocumento(D.ExternalIDdoc, D.TipoDoc, D.TipoDocExternal, D.Serie, D.Numero);
                var Valor = D.ValorTotal;
                // A cancelled document still produces a row, with all amounts zero.
                if (D.Anulado)
                    Valor = 0;
                var Linha = CriaLinhaContaCorrente(IdentDoc, TiposDocDebito, TiposDocCredito, D.DataDocumento, D.CodEntidade, D.NIFEntidade, D.NomeEntidade, Valor, D.ModifiedOnExternal, D.Anulado, false);
                Lst.Add(Linha);
            }
            return Lst;
        }

        public static List<ContaCorrente> CriaLinhasContaCorrente(List<DocumentoDeLiquidacao> LstDocs)
        {
            var Lst = new List<ContaCorrente>();
            var TiposDocDebito = new List<string>() { "NPC" };
            var TiposDocCredito = new List<string>() { "REC", "RE", "AUL" };
            foreach (var D in LstDocs)
            {
                var IdentDoc = new IdentDocumento(D.ExternalIDRecibo, D.TipoDoc, D.TipoDocExternal, D.Serie, D.NumDoc);
                // Settlement documents are never zeroed: Anulado is passed as false and Valor is
                // used as stored.
                Lst.Add(CriaLinhaContaCorrente(IdentDoc, TiposDocDebito, TiposDocCredito, D.DataDoc, D.CodEntidade, D.NIF, D.NomeCliente, D.Valor, D.ModifiedOnExternal, false, false));
            }
            return Lst;
        }

        public static List<ContaCorrente> CriaLinhasContaCorrente(List<DocumentoPendenteCC> LstDocs, AcessoServico DadosAcesso)
        {
            var Lst = new List<ContaCorrente>();
            // RGC is also listed in TiposDocDebitoComponenteVE below, which is what lets its sign
            // pass through unchanged.
            var TiposDocDebito = new List<string>() { "RGC", "FAC" };
            var TiposDocCredito = new List<string>() { "RAD" , "VEC"};
            var TiposDocDebitoComponenteVE = new List<string>() { "RGC" };
            // Extra types from DadosAcesso.TipoDocsCC are appended by Natureza "D" or "C", and any
            // other Natureza is ignored. A null or empty list keeps only the base types.
            // DadosAcesso itself must not be null.
            if (DadosAcesso.TipoDocsCC != null && DadosAcesso.TipoDocsCC.Count > 0)
            {
                TiposDocDebito.AddRange(DadosAcesso.TipoDocsCC.FindAll(x => x.Natureza == "D").Select(y => y.Documento));
                TiposDocCredito.AddRange(DadosAcesso.TipoDocsCC.FindAll(x => x.Natureza == "C").Select(y => y.Documento));
            }

            foreach (var D in LstDocs)
            {
                if (D.TipoDoc != "VEC")//A Venda a crédito não é para considerar na CC, porque o respectivo recibo também aparece na CC, logo na prática estaria duplicado
                {
                    // Lifts the modification date to the creation date when it is earlier, so the
                    // sort never places the row before the document was created.
                    if (D.ModifiedOnExternal < D.CreatedOnExternal)
                        D.ModifiedOnExternal = D.CreatedOnExternal;

                    // True only for RGC, so only that type keeps a negative ValorTotal; e.g. RGC
                    // with -20 gives received -20.
                    bool NegativoComponenteVE = TiposDocDebitoComponenteVE.Contains(D.TipoDoc);
                    var IdentDoc = new IdentDocumento(D.ExternalIDdoc, D.TipoDoc, D.TipoDocExternal, D.Serie, D.Numero);
                    var Valor = D.ValorTotal;
                    if (D.Anulado)
                        Valor = 0;

                    var Linha = CriaLinhaContaCorrente(IdentDoc, TiposDocDebito, TiposDocCredito, D.DataDocumento, D.CodEntidade, D.NIFEntidade, D.NomeEntidade, Valor, D.ModifiedOnExternal, D.Anulado, NegativoComponenteVE);
                    Lst.Add(Linha);
                }
            }
            return Lst;
        }


        public Dictionary<string, DocumentoDeVenda> GetDicIdDocumentoVenda(List<string> LstIdsDoc)
        {
            var Dc = new Dictionary<string, DocumentoDeVenda>();
            // Empty input returns an empty dictionary without creating the sales service.
            if (LstIdsDoc.Count == 0)
                return Dc;
            var Service = new DocumentosVendaService();
            var LstDocs = Service.GetDocumentosIds(LstIdsDoc);
            foreach (var D in LstDocs)
            {
                // The first document for each ExternalIDdoc wins; later duplicates are skipped
                // instead of throwing.
                if (!Dc.ContainsKey(D.ExternalIDdoc))
                    Dc.Add(D.ExternalIDdoc, D);
            }
            return Dc;
        }

    }
}
