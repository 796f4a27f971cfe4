using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Common;
using ModernHttpClient;
using Newtonsoft.Json;
using Refit;
using Vernacular;

namespace VelvoVia.Api
{
    /// <summary>
    /// Base of the REST services: an HttpClient over the phone's network that carries the user's token,
    /// and the calls that read the responses.
    /// </summary>
    public abstract class CommonRestApiService<T>
    {
        protected CommonRestApiService(string apiBaseAddress, Func<Task<string>> getTokenAsync)
        {
            HttpClient = new HttpClient(new AuthenticatedHttpClientHandler(getTokenAsync)) { BaseAddress = new Uri(apiBaseAddress) };
        }

        protected HttpClient HttpClient { get; private set; }

        // the DTOs name their fields with Json.NET's attributes
        protected RefitSettings RefitSettings { get; } = new RefitSettings(new NewtonsoftJsonContentSerializer());

        protected abstract Lazy<T> ApiImpl { get; set; }

        protected abstract string ParseApiStatusMessage(string statusMessage, string methodName);

        protected abstract string ParseApiErrorMessage(string errorMessage, string methodName);

        /// <returns>The status code and body of a successful call; null when it failed (the service's error text is shown).</returns>
        public async Task<Tuple<int, string>> CallAsync(Func<T, Task<HttpResponseMessage>> call, [CallerMemberName] string methodName = null)
        {
            try
            {
                using (var response = await call(ApiImpl.Value))
                {
                    var body = await response.Content.ReadAsStringAsync();
                    if (response.IsSuccessStatusCode)
                        return Tuple.Create((int)response.StatusCode, body);

                    var error = ParseApiErrorMessage(body, methodName);
                    Logger.Log(LogLevel.Warning, $"API call '{methodName}' failed with {(int)response.StatusCode}: {error}");
                    if (error != null)
                        App.DisplayApiErrorMessage(this, Catalog.GetString("Error"), error);
                }
            }
            catch (Exception e)
            {
                Logger.Log(LogLevel.Error, $"API call '{methodName}' failed: {e.Message}");
            }
            return null;
        }

        /// <returns>The body of a successful call as TResult, else default.</returns>
        public async Task<TResult> GetAsync<TResult>(Func<T, Task<HttpResponseMessage>> call, [CallerMemberName] string methodName = null)
        {
            var result = await CallAsync(call, methodName);
            return result == null ? default(TResult) : JsonConvert.DeserializeObject<TResult>(result.Item2);
        }

        /// <returns>Whether the call succeeded; its status text is logged.</returns>
        public async Task<bool> SendAsync(Func<T, Task<HttpResponseMessage>> call, [CallerMemberName] string methodName = null)
        {
            var result = await CallAsync(call, methodName);
            if (result != null && result.Item2.StartsWith("{"))
                Logger.Log(LogLevel.Info, $"API call '{methodName}': {ParseApiStatusMessage(result.Item2, methodName)}");
            return result != null;
        }

        /// <summary>
        /// Fills the "Authorization: Token" header of the calls with the user's token.
        /// </summary>
        class AuthenticatedHttpClientHandler : NativeMessageHandler
        {
            readonly Func<Task<string>> getTokenAsync;

            public AuthenticatedHttpClientHandler(Func<Task<string>> getTokenAsync)
            {
                this.getTokenAsync = getTokenAsync;
            }

            protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                var auth = request.Headers.Authorization;
                if (auth != null && auth.Scheme == "Token")
                    request.Headers.Authorization = new AuthenticationHeaderValue("Token", await getTokenAsync());

                return await base.SendAsync(request, cancellationToken);
            }
        }
    }
}
