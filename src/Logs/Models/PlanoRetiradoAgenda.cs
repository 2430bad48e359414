/*
 * Log of a plan removed from an agenda, e.g. plan 3 named "Mensal" on agenda 12 gives "Plano 3 -
 * Mensal retirado da agenda 12".
 */
namespace Faturacao.Logs.Models
{
    public class PlanoRetiradoAgenda : IDesc
    {
        public string IDUser { get; set; }
        public int IDPlano { get; set; }
        public int IdAgenda { get; set; }
        public string NomePlano { get; set; }

        public string GetDescricaoParaLog()
        {
            return "Plano " + IDPlano + " - " + NomePlano + " retirado da agenda " + IdAgenda;
        }
    }
}
