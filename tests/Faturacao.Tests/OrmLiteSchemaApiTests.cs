/*
 * Checks the OrmLite schema helpers on the test database: reading the column names of existing
 * tables, and adding a model's missing column only once even when asked twice.
 */
using System.Linq;
using Faturacao.DBASE;
using Faturacao.DBASE.Models.Documentos;
using ServiceStack.DataAnnotations;
using ServiceStack.OrmLite;
using Xunit;

namespace Faturacao.Tests
{
    public class OrmLiteSchemaApiTests
    {
        /// <summary>
        /// Its table is created below with only the ID column, so the Nome property has no column
        /// yet.
        /// </summary>
        [Alias("TESTE_EsquemaEmFalta")]
        public class EsquemaEmFalta
        {
            [AutoIncrement]
            [PrimaryKey]
            public int ID { get; set; }
            public string Nome { get; set; }
        }

        [Fact]
        public void ColunasDasTabelasEColunaAcrescentadaUmaVez()
        {
            Ambiente.Acesso("");
            Ambiente.Sql("CREATE TABLE IF NOT EXISTS TESTE_EsquemaEmFalta (ID INTEGER PRIMARY KEY)");
            // The Nome field definition comes from OrmLite's model metadata so that it can be
            // passed to AddColumnIfNotExists.
            var nome = ModelDefinition<EsquemaEmFalta>.Definition.FieldDefinitions.Single(x => x.FieldName == "Nome");
            using (var db = BaseService.DBFactory.Open())
            {
                Assert.Contains("ExternalIDRecibo", db.GetColumnNames("FATURACAO_DocumentoDeLiquidacao"));
                Assert.True(db.TableHasColumn("FATURACAO_DocumentoDeVenda", "Turma"));
                Assert.True(db.ColumnExists<DocumentoDeLiquidacao>("Estorno"));
                Assert.False(db.ColumnExists<EsquemaEmFalta>("Nome"));

                db.AddColumnIfNotExists<EsquemaEmFalta>(nome);
                // The second call finds the column already there and adds nothing, which keeps the
                // column list at exactly ID and Nome.
                db.AddColumnIfNotExists<EsquemaEmFalta>(nome);

                Assert.Equal(new[] { "ID", "Nome" }, db.GetColumnNames("TESTE_EsquemaEmFalta"));
            }
        }
    }
}
