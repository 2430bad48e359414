using System;
using System.Collections.Generic;
using System.Linq;
using Faturacao.DBASE.Models;
using ServiceStack.OrmLite;

namespace Faturacao.DBASE
{
    /// <summary>
    /// Registos de ações (tabela LogFat). As datas de pesquisa são as de gravação (CreatedOn).
    /// </summary>
    public class LogDBService : BaseService
    {
        public LogFat Save(LogFat Log, string Utilizador)
        {
            return Save<LogFat>(Log, Utilizador);
        }

        /// <summary>
        /// Utilizadores distintos com registos destas classes entre as duas datas (inclusive).
        /// </summary>
        public IEnumerable<string> Users(string[] ClassNames, DateTime Inicio, DateTime Fim)
        {
            var Nomes = ClassNames.ToList();
            return Ler(x => Nomes.Contains(x.ClassName) && x.CreatedOn >= Inicio && x.CreatedOn <= Fim).Select(x => x.IDUtilizador).Distinct().ToList();
        }

        public IEnumerable<LogFat> ReadAll(string[] ClassNames, string IdUser)
        {
            var Nomes = ClassNames.ToList();
            return Ler(x => Nomes.Contains(x.ClassName) && x.IDUtilizador == IdUser);
        }

        public IEnumerable<LogFat> ReadAll(string[] ClassNames)
        {
            var Nomes = ClassNames.ToList();
            return Ler(x => Nomes.Contains(x.ClassName));
        }

        /// <summary>
        /// Só os registos gravados depois de Desde (estritamente), para leituras incrementais.
        /// </summary>
        public IEnumerable<LogFat> ReadAll(string[] ClassNames, DateTime Desde)
        {
            var Nomes = ClassNames.ToList();
            return Ler(x => Nomes.Contains(x.ClassName) && x.CreatedOn > Desde);
        }

        /// <summary>
        /// Registos de todas as classes gravados entre as duas datas (inclusive).
        /// </summary>
        public IEnumerable<LogFat> ReadAll(DateTime Inicio, DateTime Fim)
        {
            return Ler(x => x.CreatedOn >= Inicio && x.CreatedOn <= Fim);
        }

        List<LogFat> Ler(System.Linq.Expressions.Expression<Func<LogFat, bool>> Filtro)
        {
            using (var db = DBFactory.Open())
            {
                return db.Select<LogFat>(Filtro).OrderBy(x => x.CreatedOn).ToList();
            }
        }
    }
}
