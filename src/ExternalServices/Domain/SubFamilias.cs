/*
 * A sub-family record that carries its family code, with every field starting at zero or an empty
 * string.
 */
namespace Faturacao.ExternalServices.Domain
{
    public class SubFamilias
    {
        public int Id { get; set; }
        public string Familia { get; set; }
        public string SubFamilia { get; set; }
        public string Descricao { get; set; }

        public SubFamilias()
        {
            Id = 0;
            Familia = "";
            SubFamilia = "";
            Descricao = "";
        }

    }
}
