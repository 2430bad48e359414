/*
 * Tests PermissoesService against a small users schema that Utilizadores.Cria builds in the test
 * database. It covers the staff permission matrix and the id-to-name and id-to-login lookups. Cria
 * deletes and reinserts its fixed ids so that it can run before each test. The permission test
 * also clears stored permissions first, so its results depend only on the seeded users.
 */
using System.Collections.Generic;
using System.Linq;
using Faturacao.ExternalServices.Domain;
using Faturacao.Services;
using Xunit;

namespace Faturacao.Tests
{
    /// <summary>
    /// Users database of the larger program (kept in the test file): 9101 Ana and 9102 Bruno are staff of
    /// application 3, 9103 Carla is a teacher, 9104 Dora has a teachers' profile, 5 is the system user.
    /// </summary>
    public static class Utilizadores
    {
        public static void Cria()
        {
            // CREATE TABLE IF NOT EXISTS and INSERT OR IGNORE keep the tables and lookup rows
            // idempotent, while the user rows are deleted and inserted again on every run.
            Ambiente.Sql(@"CREATE TABLE IF NOT EXISTS utilizador (PK_Utilizador INTEGER PRIMARY KEY, Login TEXT);
                CREATE TABLE IF NOT EXISTS NomesUtilizadores (FK_Utilizador INTEGER, Nome TEXT);
                CREATE TABLE IF NOT EXISTS UtilizadorNoPerfil (FK_Utilizador INTEGER, FK_PerfilDaAplicacao INTEGER);
                CREATE TABLE IF NOT EXISTS PerfilDaAplicacao (PK_PerfilDaAplicacao INTEGER PRIMARY KEY, FK_Aplicacao INTEGER, Nome TEXT);
                CREATE TABLE IF NOT EXISTS Aplicacao (PK_Aplicacao INTEGER PRIMARY KEY);
                CREATE TABLE IF NOT EXISTS D_Professor (PK_Professor INTEGER PRIMARY KEY);
                CREATE TABLE IF NOT EXISTS D_LigacaoUtilizadorProfessor (FK_Utilizador INTEGER, FK_Professor INTEGER);
                INSERT OR IGNORE INTO Aplicacao VALUES (3);
                INSERT OR IGNORE INTO PerfilDaAplicacao VALUES (91, 3, 'Secretaria'), (92, 3, 'Docentes');
                INSERT OR IGNORE INTO D_Professor VALUES (93);
                DELETE FROM utilizador WHERE PK_Utilizador IN (5, 9101, 9102, 9103, 9104);
                DELETE FROM NomesUtilizadores WHERE FK_Utilizador IN (5, 9101, 9102, 9103, 9104);
                DELETE FROM UtilizadorNoPerfil WHERE FK_Utilizador IN (5, 9101, 9102, 9103, 9104);
                DELETE FROM D_LigacaoUtilizadorProfessor WHERE FK_Utilizador = 9103;
                INSERT INTO utilizador VALUES (5, 'sistema'), (9101, 'ana.s'), (9102, 'bruno.m'), (9103, 'carla.p'), (9104, 'dora.f');
                INSERT INTO NomesUtilizadores VALUES (5, 'Sistema'), (9101, 'Ana Silva'), (9102, 'Bruno Matos'), (9103, 'Carla Pinto'), (9104, 'Dora Faria');
                INSERT INTO UtilizadorNoPerfil VALUES (5, 91), (9101, 91), (9102, 91), (9103, 91), (9104, 92);
                INSERT INTO D_LigacaoUtilizadorProfessor VALUES (9103, 93);");
        }
    }

    public class PermissoesTests
    {
        [Fact]
        public void MatrizDePermissoesDoPessoalGuardaELe()
        {
            Utilizadores.Cria();
            var servico = new PermissoesService(Ambiente.Cnn, Ambiente.Cnn);
            servico.DeleteAll();
            Assert.False(servico.TemPermisssoesConfiguradas());

            // Only seeded ids above 9100 are kept, to ignore other users. The test expects just
            // 9101 and 9102: 9103 is in the staff profile but linked to a teacher, 9104 is in the
            // other profile, and user 5 is left out as well.
            var pessoal = servico.GetAllPessoalConfiguracoes().FindAll(x => x.FK_Funcionario > 9100);
            Assert.Equal(new[] { "Ana Silva", "Bruno Matos" }, pessoal.Select(x => x.Nome));
            Assert.DoesNotContain(servico.GetAllPessoalConfiguracoes(), x => x.FK_Funcionario == 5);
            // Each staff member starts with one permission per TipoFuncionalidade value, in enum
            // order, all denied.
            Assert.All(pessoal, p => Assert.Equal(System.Enum.GetValues(typeof(TipoFuncionalidade)).Cast<TipoFuncionalidade>(), p.Permissoes.Select(x => x.Funcionalidade)));
            Assert.All(pessoal.SelectMany(p => p.Permissoes), x => Assert.False(x.Permite));

            // Worked sequence: 9101 is first saved with EmitirRecibos allowed. Every flag is then
            // inverted and only 9101 is saved again, leaving EmitirRecibos denied and the rest
            // allowed. With four functions and EmitirRecibos second, that reads true, false, true,
            // true.
            pessoal[0].Permissoes.Find(x => x.Funcionalidade == TipoFuncionalidade.EmitirRecibos).Permite = true;
            servico.SetFuncionariosConfiguracoes(pessoal);
            pessoal[0].Permissoes.ForEach(x => x.Permite = !x.Permite);
            // Saving a subset leaves the other staff member's stored flags untouched, so 9102
            // stays all denied.
            servico.SetFuncionariosConfiguracoes(pessoal.Take(1).ToList());

            Assert.True(servico.TemPermisssoesConfiguradas());
            var ana = servico.GetFuncionarioConfiguracoes(9101);
            Assert.Equal("Ana Silva", ana.Nome);
            Assert.Equal(new[] { true, false, true, true }, ana.Permissoes.Select(x => x.Permite));
            Assert.All(servico.GetFuncionarioConfiguracoes(9102).Permissoes, x => Assert.False(x.Permite));
            // An unknown id yields an object with FK_Funcionario 0 rather than null.
            Assert.Equal(0, servico.GetFuncionarioConfiguracoes(9999).FK_Funcionario);
        }

        [Fact]
        public void NomesELoginsDosUtilizadoresSoParaIdsNumericos()
        {
            Utilizadores.Cria();
            // The third id is not numeric and is expected to be dropped rather than looked up.
            var ids = new List<string> { "9101", "9103", "1 or 1=1" };

            Assert.Equal(new Dictionary<string, string> { { "9101", "Ana Silva" }, { "9103", "Carla Pinto" } }, PermissoesService.GetUtilizadores(ids, Ambiente.Cnn));
            Assert.Equal(new Dictionary<string, string> { { "9101", "ana.s" }, { "9103", "carla.p" } }, PermissoesService.GetLogin(ids, Ambiente.Cnn));
            Assert.Empty(PermissoesService.GetLogin(new List<string>(), Ambiente.Cnn));
            // An empty id list and an empty connection string both give an empty dictionary rather
            // than an exception.
            Assert.Empty(PermissoesService.GetLogin(ids, ""));
        }
    }
}
