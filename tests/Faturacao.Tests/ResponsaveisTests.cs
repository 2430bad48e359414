/*
 * Tests ResponsaveisFinanceiros, which stores the financial guardians of each student with their
 * contribution shares. It covers saving, lookups by student and NIF, bulk upsert, the delete guard
 * and the rule that shares add to 100. Each test calls ClearAll first, since the rows live in the
 * shared database.
 */
using System.Collections.Generic;
using Faturacao.API.V1;
using Faturacao.DBASE;
using Faturacao.DBASE.Models.Agenda;
using Xunit;

namespace Faturacao.Tests
{
    public class ResponsaveisTests
    {
        [Fact]
        public void ResponsaveisDoAlunoGuardamAtualizamEApagam()
        {
            var api = new ResponsaveisFinanceiros(Ambiente.Cnn);
            api.ClearAll();
            var mae = new Responsavel { IdAluno = 7001, Nif = "211111111", NomeResponsavel = "Mãe", ContribuicaoPerc = 60 };
            var pai = new Responsavel { IdAluno = 7001, Nif = "222222222", NomeResponsavel = "Pai", ContribuicaoPerc = 40 };
            // Same NIF as the first guardian but another student, so lookups by NIF alone and by
            // NIF plus student can be told apart.
            var outro = new Responsavel { IdAluno = 7002, Nif = "211111111", NomeResponsavel = "Mãe", ContribuicaoPerc = 100 };
            api.SaveAll(new List<Responsavel> { mae, pai, outro });

            Assert.Equal(3, api.GetDc().Count);
            // With two rows for NIF 211111111, the NIF dictionary is expected to hold the first
            // one saved.
            Assert.Equal(mae.Id, api.GetDcNifResp()["211111111"].Id);
            Assert.Equal(2, api.GetResponsaveisAluno(7001).Count);
            Assert.Equal(outro.Id, api.GetResponsavelAluno("211111111", 7002).Id);
            // The first argument is an id to exclude: with 0 the row of pai is found, with pai's
            // own id it is not, so an edited row does not collide with itself.
            Assert.True(api.ExisteResponsavelAluno(0, "222222222", 7001));
            Assert.False(api.ExisteResponsavelAluno(pai.Id, "222222222", 7001));
            Assert.Equal(100, api.GetTotalContribuicaoResponsaveis(7001));

            // For student 7001, a NIF that already exists updates name, address and phone but
            // keeps the stored share of 60 instead of 5. An unknown NIF is added, which raises the
            // count to three.
            api.CriarResponsaveisAluno(new List<Responsavel>
            {
                new Responsavel { IdAluno = 7001, Nif = "211111111", NomeResponsavel = "Maria", Morada = "Rua Nova", Telefone = "910000000", ContribuicaoPerc = 5 },
                new Responsavel { IdAluno = 7001, Nif = "233333333", NomeResponsavel = "Avó" }
            }, 7001);
            var maeLida = api.Get(mae.Id);
            Assert.Equal("Maria", maeLida.NomeResponsavel);
            Assert.Equal("Rua Nova", maeLida.Morada);
            Assert.Equal(60, maeLida.ContribuicaoPerc);
            Assert.Equal(3, api.GetResponsaveisAluno(7001).Count);

            // An agenda line referring to a guardian blocks deleting that guardian until the line
            // is marked Deleted.
            var linha = new LinhaAgenda { AgendaID = 7001, IdResponsavel = pai.Id };
            using (var db = BaseService.DBFactory.Open())
            {
                db.Save(linha, "testes");
                Assert.False(api.PodeApagar(pai.Id));
                Assert.True(api.PodeApagar(mae.Id));
                linha.Deleted = true;
                db.Save(linha, "testes");
            }
            Assert.True(api.PodeApagar(pai.Id));
            api.Delete(mae);
            api.Delete(outro.Id);
            Assert.Null(api.Get(mae.Id));
            // What remains is pai and the guardian added by CriarResponsaveisAluno.
            Assert.Equal(2, api.Get().Count);
            api.ClearAll();
            Assert.Empty(api.Get());
        }

        /// <summary>
        /// Valid only when the shares add to exactly 100 or are all 0. The difference is the
        /// distance from 100: 60+30 gives 10, 70+40 also gives 10, and 0+0 is valid with 100.
        /// </summary>
        [Theory]
        [InlineData(new double[] { 60, 40 }, true, 0)]
        [InlineData(new double[] { 0, 0 }, true, 100)]
        [InlineData(new double[] { 60, 30 }, false, 10)]
        [InlineData(new double[] { 70, 40 }, false, 10)]
        public void ContribuicaoValidaSoCom100Ou0EDaADiferenca(double[] Partes, bool Valido, double Diferenca)
        {
            var api = new ResponsaveisFinanceiros(Ambiente.Cnn);
            api.ClearAll();
            foreach (var p in Partes)
                api.Save(new Responsavel { IdAluno = 7100, Nif = "2" + p, ContribuicaoPerc = p });

            double dif = -1;
            Assert.Equal(Valido, api.TotalContribuicaoResponsaveisValido(7100, ref dif));
            // Compared to six decimal places because the shares are doubles.
            Assert.Equal(Diferenca, dif, 6);
        }
    }
}
