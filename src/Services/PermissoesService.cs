/*
 * Builds and stores per-employee permission settings. Employee names come from SQL queries on the
 * users database, teacher links from the CnnIdent database, and saved permissions from
 * APIPermissoes; PermissoesFuncionario merges them so each employee gets one entry per
 * TipoFuncionalidade value, with unsaved ones denied. The static GetUtilizadores and GetLogin map
 * user ids to names or logins without needing an instance.
 */
namespace Faturacao.Services
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using Faturacao;
    using Faturacao.API.V2;
    using Faturacao.ExternalServices.Domain;
    using Faturacao.Helpers;
    using InovarMais.Core.Extensions.Data;
    using InovarMais.Core;
    using Faturacao.API.V1;

    public class PermissoesService
    {
        private API.V2.APIPermissoes APIPermissoes;
        private API.V1.AcessoAoServico ApiAcesso;

        private AcessoServico DadosAcesso;
        private string CnnUtilizadores;
        private string CnnIdent;

        /// <summary>
        /// Loads access record 1 through AcessoAoServico and replaces a missing record or a null
        /// WsUrl with empty values, so neither DadosAcesso nor its WsUrl is null after
        /// construction.
        /// </summary>
        public PermissoesService(string cnnIdent, string cnnUtilizadores)
        {

            this.CnnUtilizadores = cnnUtilizadores;
            this.CnnIdent = cnnIdent;
            this.APIPermissoes = new APIPermissoes(CnnIdent);
            this.ApiAcesso = new AcessoAoServico(CnnIdent);
            this.DadosAcesso = ApiAcesso.Get(1);

            if (DadosAcesso == null)
            {
                DadosAcesso = new AcessoServico(0, "", "", "", false, false);
            }
            if (DadosAcesso.WsUrl == null)
            {
                DadosAcesso.WsUrl = "";
            }
        }

        public List<FuncionarioPermissoes> GetAllPessoalConfiguracoes()
        {
            // Permissions for all employees are fetched once and then split per employee with
            // FindAll, instead of one query per person.
            var permissoes = APIPermissoes.Get();
            var pessoal = GetFuncionarios();

            var resultado = new List<FuncionarioPermissoes>();
            foreach (var funcionario in pessoal)
            {
                var conf = new FuncionarioPermissoes();
                conf.FK_Funcionario = funcionario.PK_Funcionario;

                var permissoesEncontradas = permissoes.FindAll(x => x.FK_Func == funcionario.PK_Funcionario);

                conf.Permissoes = this.PermissoesFuncionario(funcionario, permissoesEncontradas);
                conf.Nome = funcionario.Nome;
                resultado.Add(conf);
            }

            // Sorting by Nome happens after the merge, so the result order does not rely on the
            // SQL ordering.
            return resultado.OrderBy(x => x.Nome).ToList();
        }

        public FuncionarioPermissoes GetFuncionarioConfiguracoes(int fkFuncionario)
        {

            var permissoes = APIPermissoes.Get(fkFuncionario);
            // If no matching user exists, GetFuncionario returns an empty Funcionario, and the
            // result still gets a full denied-by-default permission list for its default id.
            var funcionario = GetFuncionario(fkFuncionario);

            var conf = new FuncionarioPermissoes();
            conf.Nome = funcionario.Nome;
            conf.FK_Funcionario = funcionario.PK_Funcionario;

            conf.Permissoes = PermissoesFuncionario(funcionario, permissoes);

            return conf;
        }

        public List<FuncionarioPermissoes> SetFuncionariosConfiguracoes(List<FuncionarioPermissoes> conf)
        {
            foreach (var item in conf)
            {
                // Each item's list is replaced by what SaveAll returns, so the caller's objects
                // are updated in place and the same list is returned.
                item.Permissoes = APIPermissoes.SaveAll(item.Permissoes); //Escreve na BD de Configurações
            }

            return conf;
        }

        public void DeleteAll()
        {
            APIPermissoes.DeleteAll();
        }

        /// <summary>
        /// Obter permissões de um funcionario para todas as funcionalidades da enum
        /// </summary>
        private List<PermissaoFuncionario> PermissoesFuncionario(Funcionario funcionario, List<PermissaoFuncionario> permissoesGuardadas)
        {
            // Example: with three enum values and a saved list holding only the second one with
            // Permite true, the result has three entries in enum order and only the second allows
            // access.
            var permissoes = new List<PermissaoFuncionario>();

            foreach (var funcionalidade in Enum.GetValues(typeof(TipoFuncionalidade)))
            {
                PermissaoFuncionario permissao;
                var tipo = (TipoFuncionalidade)funcionalidade;

                if (permissoesGuardadas == null)
                {
                    permissao = new PermissaoFuncionario()
                    {
                        FK_Func = funcionario.PK_Funcionario,
                        Funcionalidade = tipo,
                        Permite = false
                    };
                }
                else
                {
                    // Find returns the first match, so if several saved rows share a
                    // functionality, the later ones are ignored.
                    permissao = permissoesGuardadas.Find(x => x.FK_Func == funcionario.PK_Funcionario && x.Funcionalidade == tipo);

                    if (permissao == null)
                    {
                        permissao = new PermissaoFuncionario()
                        {
                            FK_Func = funcionario.PK_Funcionario,
                            Funcionalidade = tipo,
                            Permite = false
                        };
                    }
                }

                permissoes.Add(permissao);
            }

            return permissoes;
        }

        /// <summary>
        /// Obter Nomes dos Utilizadores
        /// </summary>
        public static Dictionary<string, string> GetUtilizadores(IEnumerable<string> idsUtilizadores, string conUsers)
        {
            var resultado = new Dictionary<string, string>();

            // A blank connection string gives an empty dictionary without querying.
            if (string.IsNullOrWhiteSpace(conUsers))
                return resultado;
            // Ids are reduced to integer strings before Utils.BuildIn places them in the IN list.
            string sql = string.Format(@"select distinct u.PK_Utilizador , nu.Nome
                         from utilizador u 
	                        inner join NomesUtilizadores nu on nu.FK_Utilizador = u.PK_Utilizador
	                        inner join UtilizadorNoPerfil unp on unp.FK_Utilizador = u.PK_Utilizador
	                        inner join PerfilDaAplicacao pda on pda.PK_PerfilDaAplicacao = unp.FK_PerfilDaAplicacao
	                        inner join Aplicacao app on app.PK_Aplicacao = pda.FK_Aplicacao
                        where PK_Utilizador  in {0}
                        order by nu.Nome"
                        , Utils.BuildIn(FiltrarIdsNumericos(idsUtilizadores)));

            var dt = SQL.Q(conUsers, sql);

            foreach (DataRow row in dt.Rows)
            {
                // Indexer assignment means a user returned with several names keeps the last one
                // in name order instead of throwing on a duplicate key.
                resultado[DataRows.Try<string>(row, "PK_Utilizador")] = DataRows.Try<string>(row, "Nome");
            }

            return resultado;
        }

        /// <summary>
        /// Same flow as GetUtilizadores, but reads Login from the utilizador table alone, with no
        /// profile or application joins, so any existing user id gets an entry.
        /// </summary>
        public static Dictionary<string, string> GetLogin(IEnumerable<string> idsUtilizadores, string conUsers)
        {
            var resultado = new Dictionary<string, string>();

            if (string.IsNullOrWhiteSpace(conUsers))
                return resultado;
            string sql = string.Format(@"select distinct u.PK_Utilizador , Login
                         from utilizador u 
	                         where PK_Utilizador  in {0}"
                        , Utils.BuildIn(FiltrarIdsNumericos(idsUtilizadores)));

            var dt = SQL.Q(conUsers, sql);

            foreach (DataRow row in dt.Rows)
            {
                resultado[DataRows.Try<string>(row, "PK_Utilizador")] = DataRows.Try<string>(row, "Login");
            }

            return resultado;
        }

        private static IEnumerable<string> FiltrarIdsNumericos(IEnumerable<string> ids)
        {
            // A null sequence is passed on unchanged to the IN builder.
            if (ids == null)
                return ids;

            int valor;
            // Keeps only strings that int.TryParse accepts, so "12" and "-3" stay and "abc" is
            // dropped; ToList runs the filter once.
            return ids.Where(id => int.TryParse(id, out valor)).ToList();
        }

        private List<Funcionario> GetFuncionarios()
        {
            // Teacher ids are read from the CnnIdent database before the blank-connection check,
            // so that query runs even when the method then returns an empty list.
            var docentes = GetDocentes();

            if (string.IsNullOrWhiteSpace(CnnUtilizadores))
                return new List<Funcionario>();

            // The id column is aliased to PK_Funcionario to match the Funcionario property; rows
            // are limited to one fixed application id, exclude one fixed user id and profiles
            // whose name contains docente, and drop users linked to a teacher.
            string sql = string.Format(@"select distinct u.PK_Utilizador AS 'PK_Funcionario', nu.Nome
                         from utilizador u 
	                        inner join NomesUtilizadores nu on nu.FK_Utilizador = u.PK_Utilizador
	                        inner join UtilizadorNoPerfil unp on unp.FK_Utilizador = u.PK_Utilizador
	                        inner join PerfilDaAplicacao pda on pda.PK_PerfilDaAplicacao = unp.FK_PerfilDaAplicacao
	                        inner join Aplicacao app on app.PK_Aplicacao = pda.FK_Aplicacao
                            where app.PK_Aplicacao = 3 and PK_Utilizador <> 5 and not pda.Nome like '%docente%'
                        and PK_Utilizador not in {0}
                        order by nu.Nome"
                        , Utils.BuildIN(docentes, ""));

            var funcionarios = SQL.Q(CnnUtilizadores, sql);

            return DataTables.ToTypedList<Funcionario>(funcionarios);
        }

        private Funcionario GetFuncionario(int FK_Funcionario)
        {
            // The id is formatted as an int, so only a number enters the SQL; the filters match
            // GetFuncionarios except that teacher links are not checked here.
            string sql = string.Format(@"select distinct u.PK_Utilizador, nu.Nome
                    from utilizador u 
	                inner join NomesUtilizadores nu on nu.FK_Utilizador = u.PK_Utilizador
	                inner join UtilizadorNoPerfil unp on unp.FK_Utilizador = u.PK_Utilizador
	                inner join PerfilDaAplicacao pda on pda.PK_PerfilDaAplicacao = unp.FK_PerfilDaAplicacao
	                inner join Aplicacao app on app.PK_Aplicacao = pda.FK_Aplicacao
                    where app.PK_Aplicacao = 3 and PK_Utilizador <> 5 and not pda.Nome like '%docente%'
                        AND u.PK_Utilizador = {0}
                order by nu.Nome"
            , FK_Funcionario);

            DataTable funcionarios = SQL.Q(CnnUtilizadores, sql);

            // Only the first row is used, and DataRows.Try is given 0 and an empty string as
            // fallbacks.
            if (funcionarios.Rows.Count == 0)
                return new Funcionario();
            else
                return new Funcionario
                {
                    PK_Funcionario = DataRows.Try(funcionarios.Rows[0], "PK_Utilizador", 0),
                    Nome = DataRows.Try<string>(funcionarios.Rows[0], "Nome", "")
                };
        }

        private List<int> GetDocentes()
        {
            // Collects every user linked to a professor record; GetFuncionarios excludes these
            // ids.
            string sql = @" select distinct FK_Utilizador
	                      from D_LigacaoUtilizadorProfessor up 
		                    inner join D_Professor p on p.PK_Professor = up.FK_Professor";
            var docentes = SQL.Q(CnnIdent, sql);

            return DataTables.Distinct(docentes, "FK_Utilizador").ToList();
        }

        public bool TemPermisssoesConfiguradas()
        {
            // Delegates to APIPermissoes to report whether any permission configuration has been
            // saved.
            return APIPermissoes.HaConfiguracoesGuardadas();
        }
    }
}
