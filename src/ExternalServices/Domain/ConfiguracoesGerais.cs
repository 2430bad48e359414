/*
 * General settings record whose only option, PermitirAnularFASoNoMes, defaults to false, with Id
 * at zero.
 */
namespace Faturacao.ExternalServices.Domain
{
   public class ConfiguracoesGerais
    {
        public int Id { get; set; }
        public bool PermitirAnularFASoNoMes { get; set; }

        public ConfiguracoesGerais()
        {
            Id = 0;
            PermitirAnularFASoNoMes = false;
        }
    }
}
