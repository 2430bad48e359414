/*
 * Carries an integer Id and a TipoFuncionalidade; the constructor sets neither.
 */
namespace Faturacao.ExternalServices.Domain
{
    public class Funcionalidade
    {
        public int Id { get; set; }
        public TipoFuncionalidade TipoFuncionalidade { get; set; }
         

        public Funcionalidade()
        {
        }
    }
}
