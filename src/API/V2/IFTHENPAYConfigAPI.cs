using Faturacao.ExternalServices.Domain;

namespace Faturacao.API.V2
{
    /// <summary>
    /// Lê a configuração IFTHENPAY (referências Multibanco).
    /// </summary>
    public class IFTHENPAYConfigAPI : API
    {
        public IFTHENPAYConfigAPI(string identCnn) : base(identCnn)
        {
        }

        /// <summary>
        /// A configuração guardada; sem nenhuma guardada, uma inativa (não se geram referências)
        /// </summary>
        public IFTHENPAYConfig Get()
        {
            using (var session = DAL.DB.GetSession())
            {
                return session.Query<IFTHENPAYConfig>().FirstOrDefault() ?? new IFTHENPAYConfig();
            }
        }
    }
}
