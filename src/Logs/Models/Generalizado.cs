/*
 * Free-form log whose title is fixed at construction and whose description is set later. It is
 * described as "Titulo: Descricao".
 */
namespace Faturacao.Logs.Models
{
    /// <summary>
    /// Registo genérico com título e descrição.
    /// </summary>
    public class Generalizado : IDesc
    {
        public string IDUser { get; set; }
        public string Titulo { get; set; }
        public string Descricao { get; set; }

        /// <summary>
        /// The title is required by the single constructor. A null Descricao gives a text ending in
        /// ": ".
        /// </summary>
        public Generalizado(string titulo)
        {
            this.Titulo = titulo;
        }

        public string GetDescricaoParaLog()
        {
            return Titulo + ": " + Descricao;
        }
    }
}
