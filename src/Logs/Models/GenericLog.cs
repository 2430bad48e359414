using System;

namespace Faturacao.Logs.Models
{
    /// <summary>
    /// Registo de uma ação: o modelo e quem, quando e de que menu a fez.
    /// </summary>
    public class GenericLog<T> where T : IDesc
    {
        public T Model { get; set; }
        public DateTime Data { get; set; }
        public string IDUtilizador { get; set; }
        public string FromMenu { get; set; }

        public string ClassName
        {
            get { return typeof(T).Name; }
        }

        public string ActionDetailsDescription
        {
            get { return Model.GetDescricaoParaLog(); }
        }

        public GenericLog()
        {
        }
    }
}
