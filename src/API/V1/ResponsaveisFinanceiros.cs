using Faturacao.DAL;
using Faturacao.DBASE.Services.Agendas;
using Faturacao.Helpers;
using InovarMais.Core;
using SisoDb;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Faturacao.API.V1
{
    /// <summary>
    /// Adults responsible for a student's fees, each holding a percentage share in
    /// ContribuicaoPerc.
    /// </summary>
    public class ResponsaveisFinanceiros : API
    {
        string CnnStr;

        public ResponsaveisFinanceiros(string identCnn) : base(identCnn)
        {
            CnnStr = identCnn;
        }

        public int Save(Responsavel Resp)
        {
            using (var db = DB.GetSession())
            {
                if (db.Exists<Responsavel>(Resp.Id))
                {
                    db.Update(Resp);
                }
                else
                {
                    db.Insert(Resp);
                }

                return Resp.Id;
            }
        }

        public List<Responsavel> Get()
        {
            using (var db = DB.GetSession())
            {
                return db.Query<Responsavel>().ToList().ToList();
            }
        }

        /// <summary>
        /// ToDictionary throws if two records share the same Id.
        /// </summary>
        public Dictionary<int, Responsavel> GetDc()
        {
            using (var db = DB.GetSession())
            {
                return db.Query<Responsavel>().ToList().ToDictionary(x => x.Id);
            }
        }

        /// <summary>
        /// Keyed by NIF alone; when one NIF pays for several students, only the first record read
        /// is kept.
        /// </summary>
        public Dictionary<string, Responsavel> GetDcNifResp()
        {
            Dictionary<string, Responsavel> Dc = new Dictionary<string, Responsavel>();
            var Lst = Get();
            foreach (var Resp in Lst)
            {
                if (!Dc.ContainsKey(Resp.Nif))
                    Dc.Add(Resp.Nif, Resp);
            }

            return Dc;
        }

        /// <summary>
        /// Retorna a soma da contribuiçao dos Responsaveis de um aluno
        /// </summary>
        /// <param name="IdAluno"></param>
        /// <returns></returns>
        public double GetTotalContribuicaoResponsaveis(int IdAluno)
        {
            List<Responsavel> Lst = GetResponsaveisAluno(IdAluno);

            return Lst.Sum(x => x.ContribuicaoPerc);
        }

        /// <summary>
        /// Valid when the shares total exactly 100 or when no share is set, giving a total of 0.
        /// Diferenca is always set to the distance from 100, for example shares of 60 and 30 give
        /// 10. The test uses exact float equality, so rounding such as 33.33 times three fails.
        /// </summary>
        public bool TotalContribuicaoResponsaveisValido(int IdAluno, ref double Diferenca)
        {
            double soma = GetTotalContribuicaoResponsaveis(IdAluno);
            Diferenca = Math.Abs(100 - soma);
            if (soma != 100 && soma != 0)
                return false;

            return true;
        }

        /// <summary>
        /// Each record is saved in its own session, so a failure partway leaves the earlier ones
        /// saved.
        /// </summary>
        public void SaveAll(List<Responsavel> LstResp)
        {
            foreach (var resp in LstResp)
            {
                Save(resp);
            }
        }

        public Responsavel Get(int IdResponsavel)
        {
            using (var db = DB.GetSession())
            {
                return db.GetById<Responsavel>(IdResponsavel);
            }
        }

        /// <summary>
        /// Método que retorna a lista de responsaveis de um aluno
        /// </summary>
        /// <param name="IdAluno"></param>
        public List<Responsavel> GetResponsaveisAluno(int IdAluno)
        {
            using (var session = DB.GetSession())
            {
                return session.Query<Responsavel>().Where(x => x.IdAluno == IdAluno).ToList().ToList();
            }
        }

        public void Delete(int IdResponsavel)
        {
            using (var db = DB.GetSession())
            {
                db.DeleteById<Responsavel>(IdResponsavel);
            }
        }

        public void Delete(Responsavel Resp)
        {
            using (var db = DB.GetSession())
            {
                db.DeleteById<Responsavel>(Resp.Id);
            }
        }

        /// <summary>
        /// Método que verifica se já existe um responsavel no bd tendo em conta o nif e idaluno do mesmo
        /// </summary>
        /// <issue>INOVAR_C - 1458 - Correccao ao caso de encontrar mais do que um responsavel com o mesmo Id
        ///         É feita a pequisa por IdAluno e Nif e da ordem de Id</issue>
        /// <param name="IdResp"></param>
        /// <param name="Nif"></param>
        /// <param name="IdAluno"></param>
        /// <returns></returns>
        public bool ExisteResponsavelAluno(int IdResp, string Nif, int IdAluno)
        {
            using (var session = DB.GetSession())
            {
                // Excludes IdResp so that a record being edited does not match itself when
                // duplicates are checked.
                return session.Query<Responsavel>().Where(x => x.Nif == Nif && x.IdAluno == IdAluno && x.Id != IdResp).Count() > 0;
            }
        }

        /// <summary>
        /// Método que retorna o objecto Responsavel segundo o nif e idaluno do mesmo
        /// </summary>
        /// <issue>INOVAR_C - 1458 - Correccao ao caso de encontrar mais do que um responsavel com o mesmo Id
        ///         É feita a pequisa por IdAluno e Nif e da ordem de Id</issue>
        /// <param name="Nif"></param>
        /// <param name="IdAluno"></param>
        /// <returns></returns>
        public Responsavel GetResponsavelAluno(string Nif, int IdAluno)
        {
            using (var session = DB.GetSession())
            {
                // If duplicate NIF and student pairs exist, the one returned is whichever the
                // query yields first.
                return session.Query<Responsavel>().Where(x => x.Nif == Nif && x.IdAluno == IdAluno).FirstOrDefault();
            }
        }

        /// <summary>
        /// Método que verifica se existem responsaveis na lista recebida. Caso já existam na bd é actualizado caso não, é criado um novo registo
        /// </summary>
        /// <param name="LstResp"></param>
        public void CriarResponsaveisAluno(List<Responsavel> LstResp, int IdAluno)
        {
            // Matches by NIF and student. An existing record gets only its contact fields and
            // relationship updated; its share and other fields keep their stored values. A new
            // record is saved as received, so it needs its IdAluno already set.
            foreach (Responsavel resp in LstResp)
            {
                Responsavel BdResp = GetResponsavelAluno(resp.Nif, IdAluno);

                if (BdResp != null)
                {
                    BdResp.Localidade = resp.Localidade;
                    BdResp.Morada = resp.Morada;
                    BdResp.NomeResponsavel = resp.NomeResponsavel;
                    BdResp.Parentesco = resp.Parentesco;
                    BdResp.Telefone = resp.Telefone;
                    Save(BdResp);
                }
                else
                {
                    Save(resp);
                }
            }
        }

        /// <summary>
        /// A responsible adult cannot be deleted while any schedule refers to them; this check is
        /// not run by Delete itself.
        /// </summary>
        public bool PodeApagar(int IdResponsavel)
        {
            AgendaService ag_serv = new AgendaService();
            if (ag_serv.ExisteResponsavelAgendas(IdResponsavel))
                return false;

            return true;
        }

        /// <summary>
        /// Removes every responsible adult for all students.
        /// </summary>
        public void ClearAll()
        {
            using (var db = DB.GetSession())
            {
                db.Clear<Responsavel>();
            }
        }
    }
}
