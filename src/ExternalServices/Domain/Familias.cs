/*
 * A family record whose fields all start at zero or an empty string.
 */
namespace Faturacao.ExternalServices.Domain
{
    public class Familias
    {
        public int Id { get; set; }
        public string Familia { get; set; }
        public string Descricao { get; set; }

        public Familias()
        {
            Id = 0;
            Familia = "";
            Descricao = "";
        }
    }
}
