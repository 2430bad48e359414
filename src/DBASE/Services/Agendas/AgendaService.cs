using System;
using System.Collections.Generic;
using System.Linq;
using Faturacao.DBASE.Models.Agenda;
using Faturacao.DBASE.Models.Documentos;
using Faturacao.ExternalServices.Domain;
using ServiceStack.OrmLite;

namespace Faturacao.DBASE.Services.Agendas
{
    /// <summary>
    /// Leitura das agendas de faturação e das suas linhas; as apagadas (Deleted) ficam de fora.
    /// </summary>
    public class AgendaService : BaseService
    {
        public List<Agenda> GetAgendasAnoLetivo(int AnoLetivo)
        {
            using (var db = DBFactory.Open())
            {
                return db.Select<Agenda>(x => x.AnoLetivo == AnoLetivo && !x.Deleted);
            }
        }

        public List<LinhaAgenda> GetLinhasAgendas(int IdAgenda)
        {
            using (var db = DBFactory.Open())
            {
                return db.Select<LinhaAgenda>(x => x.AgendaID == IdAgenda && !x.Deleted);
            }
        }

        /// <summary>
        /// Linhas por agenda; uma agenda sem linhas não tem entrada.
        /// </summary>
        public Dictionary<int, List<LinhaAgenda>> GetDicIdAgendaLinhasAgenda(List<int> IdsAgenda)
        {
            return GetLinhasAgendas(IdsAgenda).GroupBy(x => x.AgendaID).ToDictionary(x => x.Key, y => y.ToList());
        }

        /// <summary>
        /// Planos distintos usados nas linhas destas agendas.
        /// </summary>
        public List<int> GetIdsPlanoEmAgendas(List<int> IdsAgenda)
        {
            return GetLinhasAgendas(IdsAgenda).Select(x => x.IdPlano).Distinct().ToList();
        }

        /// <summary>
        /// Verdadeiro quando alguma linha de agenda está atribuída ao responsável.
        /// </summary>
        public bool ExisteResponsavelAgendas(int IdResponsavel)
        {
            using (var db = DBFactory.Open())
            {
                return db.Select<LinhaAgenda>(x => x.IdResponsavel == IdResponsavel && !x.Deleted).Count > 0;
            }
        }

        /// <summary>
        /// Notas de crédito a emitir (Moçambique) para as linhas com NC, ainda sem nota, cuja fatura está anulada ou terminada.
        /// Uma nota por fatura e série (a do plano para NC, senão Serie), ao cliente da fatura, com o ValorNC de cada linha.
        /// </summary>
        public IEnumerable<Documento> GeraNotasCreditoProcessar(AcessoServico DadosAcesso, Dictionary<int, PlanoPagamento> Planos, DateTime DataDoc,
            Dictionary<string, EstadoDocumento> Cancelados, Dictionary<string, DocumentoDeVenda> Historico, Agenda Agenda, List<LinhaAgenda> Linhas, string Serie)
        {
            var TipoNC = Faturacao.Helpers.Utils.GetEnumDescription(Faturacao.ExternalServices.TipoDocumento.NotaDeCredito);
            var Documentos = new List<Documento>();

            foreach (var Linha in Linhas.FindAll(x => x.NC && string.IsNullOrWhiteSpace(x.IdDocNC) && !string.IsNullOrWhiteSpace(x.IDdoc)))
            {
                if (!Cancelados.ContainsKey(Linha.IDdoc) || !Historico.ContainsKey(Linha.IDdoc))
                {
                    continue;
                }

                var Fatura = Historico[Linha.IDdoc];
                var SerieNC = Planos.ContainsKey(Linha.IdPlano) ? Planos[Linha.IdPlano].EscolheSeriePlano(TipoNC, Serie) : Serie;
                var Doc = Documentos.Find(x => x.NumDocOriginal == Fatura.GetDescricaoDoc() && x.Serie == SerieNC);

                if (Doc == null)
                {
                    var Cliente = new DadosCliente() { CodEntidade = Fatura.CodEntidade, Nome = Fatura.NomeEntidade, Nif = Fatura.NIFEntidade, IdAluno = Agenda.IdAluno, IdResponsavel = Linha.IdResponsavel };
                    Doc = new Documento(Cliente, new List<LinhasDocumento>());
                    Doc.TipoDocumento = TipoNC;
                    Doc.Serie = SerieNC;
                    Doc.DataDoc = DataDoc;
                    Doc.DataVencimento = DataDoc;
                    Doc.RefIdAgenda = Agenda.ID;
                    Doc.RefIdResponsavel = Linha.IdResponsavel;
                    Doc.AnoEconomico = Agenda.AnoLetivo.ToString();
                    Doc.NumDocOriginal = Fatura.GetDescricaoDoc();
                    Documentos.Add(Doc);
                }

                var LinhaDoc = Linha.ConvertLinhaDocumento(Linha.Referencia);
                LinhaDoc.Valor = Math.Abs(Linha.ValorNC);
                LinhaDoc.PrecoUnitario = LinhaDoc.Valor;
                LinhaDoc.Quantidade = 1;
                Doc.LinhasDoc.Add(LinhaDoc);
                Doc.TotalDocumento = Doc.LinhasDoc.Sum(x => x.Valor);
            }

            return Documentos;
        }

        List<LinhaAgenda> GetLinhasAgendas(List<int> IdsAgenda)
        {
            using (var db = DBFactory.Open())
            {
                return db.Select<LinhaAgenda>(x => IdsAgenda.Contains(x.AgendaID) && !x.Deleted);
            }
        }
    }
}
