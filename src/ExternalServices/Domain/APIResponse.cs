using System.Net;

namespace Faturacao.ExternalServices.Domain
{
    /// <summary>
    /// Result of a back-office call as handed to callers, with the HTTP status.
    /// </summary>
    public class APIResponse<T>
    {
        public T Dados { get; set; }
        public bool Success { get; set; }
        public string Message { get; set; }
        public string Details { get; set; }
        public HttpStatusCode StatusCode { get; set; }

        public APIResponse()
        {
        }

        public APIResponse(T Dados, bool Success, string Message, string Details, HttpStatusCode StatusCode)
        {
            this.Dados = Dados;
            this.Success = Success;
            this.Message = Message;
            this.Details = Details;
            this.StatusCode = StatusCode;
        }
    }
}
