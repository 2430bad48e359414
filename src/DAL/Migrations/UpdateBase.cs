using Faturacao.DBASE;
using Faturacao.DBASE.Models;
using Faturacao.DBASE.Models.Agenda;
using Faturacao.DBASE.Models.Cliente;
using Faturacao.DBASE.Models.Documentos;
using InovarMais.Core.Shared;
using ServiceStack.OrmLite;

namespace Faturacao.DAL.Migrations
{
    /// <summary>
    /// Cria as tabelas OrmLite do programa que ainda não existem.
    /// </summary>
    public static class UpdateBase
    {
        /// <summary>
        /// As tabelas ficam na base de dados principal, a menos que BaseService.CheckConnection já
        /// tenha sido chamado com outra ligação (só a primeira chamada conta).
        /// </summary>
        public static void RunMigrations()
        {
            BaseService.CheckConnection(InovarMais.Core.SQL.GetConnectionString(BdItem.Principal));

            using (var db = BaseService.DBFactory.Open())
            {
                db.CreateTableIfNotExists<Agenda>();
                db.CreateTableIfNotExists<LinhaAgenda>();
                db.CreateTableIfNotExists<AlunoCliente>();
                db.CreateTableIfNotExists<DocumentoDeLiquidacao>();
                db.CreateTableIfNotExists<LinhaDocumentoDeLiquidacao>();
                db.CreateTableIfNotExists<DocumentoDeVenda>();
                db.CreateTableIfNotExists<DocumentoPendenteCC>();
                db.CreateTableIfNotExists<ReferenciaGeradaDocumento>();
                db.CreateTableIfNotExists<ReferenciaGeradaDocFat>();
                db.CreateTableIfNotExists<LogFat>();
            }
        }
    }
}
