/*
 * Passes reads, saves and deletes of Multa records through to the APIMultas data layer for one
 * connection, turning null reads into empty results. The constructor also loads access settings
 * record 1 and substitutes defaults when that record or its URL is missing.
 */
using System.Collections.Generic;
using System.Web;

using Faturacao;

using System.Data.Sql;
using System.Data.SqlClient;

using Faturacao.API.V2;
using Faturacao.ExternalServices.Domain;
using Faturacao.ExternalServices.WebServiceFaturacao;

namespace Faturacao.Services
{
    public class MultasServices
    {

        private APIMultas APIMultas;
        private Faturacao.API.V1.AcessoAoServico ApiAcesso;
        private AcessoServico DadosAcesso;
        private string CnnIdent;

        public MultasServices(string cnnIdent)
        {
            CnnIdent = cnnIdent;
            APIMultas = new APIMultas(CnnIdent);

            ApiAcesso = new Faturacao.API.V1.AcessoAoServico(CnnIdent);
            DadosAcesso = ApiAcesso.Get(1);
            if (DadosAcesso == null)
                DadosAcesso = new AcessoServico(0, "", "", "", false, false);
            if (DadosAcesso.WsUrl == null)
                DadosAcesso.WsUrl = "";
        }

        public List<Multa> GetMultas()
        {
            var multas = APIMultas.GetAll();
            if (multas == null)
                return new List<Multa>();
            return multas;
        }

        public Multa GetMulta(int id)
        {
            // A missing id returns a new default Multa rather than null, so a caller cannot detect
            // "not found" from a null check.
            var mult = APIMultas.Get(id);
            if (mult == null)
                return new Multa();
            return mult;
        }

        public Multa SaveMulta(Multa multa)
        {
            return APIMultas.Save(multa);
        }

        public void DeleteMulta(Multa multa)
        {
            // Only the Id is passed on; a null multa throws before the delete call.
            APIMultas.Delete(multa.Id);
        }
    }
}
