/*
 * REST client contract. Init takes an optional token. GET and POST come in blocking and
 * Task-returning forms, and each wraps its response in RestApiRequestResult<T>, with param and
 * urlSegment given as string dictionaries. PostFormAsync instead takes its URL segment as a plain
 * string, along with a list of form items and a cancellation token.
 */
using System.Threading;
using Com.Ixnotec.SmartDialog.Student.Models;

namespace Com.Ixnotec.SmartDialog.Student.Core
{
    public interface IRestApiService
    {
        void Init(string? token = null);

        RestApiRequestResult<T> Get<T>(string apiUrl, Dictionary<string, string> param = null, Dictionary<string, string>? urlSegment = null);

        RestApiRequestResult<T> Post<T>(string apiUrl, Dictionary<string, string> param = null, Dictionary<string, string>? urlSegment = null);

        Task<RestApiRequestResult<T>> GetAsync<T>(string apiUrl, Dictionary<string, string> param = null, Dictionary<string, string>? urlSegment = null);

        Task<RestApiRequestResult<T>> PostAsync<T>(string apiUrl, Dictionary<string, string> param = null, Dictionary<string, string>? urlSegment = null);

        Task<RestApiRequestResult<T>> PostFormAsync<T>(string urlSegment, List<HttpFormItem> param, CancellationToken cancellation = default);
    }
}
