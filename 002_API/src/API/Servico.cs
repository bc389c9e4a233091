/*
 * Sends authenticated JSON requests (GET, POST, PUT, DELETE) to a REST server and turns the
 * responses into objects with Newtonsoft.Json. Every method runs the same loop: build a fresh
 * HttpClient on the static UrlBase, add the bearer header through RequestHeader, send, and on a
 * 401 await Usuario.BuscarTokenPostAsync and resend once, then branch on the status code. Success
 * codes deserialize the body. A 404, 408, 208, any 5xx or a timeout counts an attempt and may call
 * AlteraUrl, while any other status throws with the server's Message. UrlBase is static, so every
 * instance and call shares it, and a switch made by one call affects the next.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Util;

namespace Api
{
    public class Servico
    {
        /// <summary>
        /// _urlBase1 and _urlBase2 are the two addresses AlteraUrl alternates between. The
        /// constructor gives both the same value: the ECOM_API_URL environment variable, or a fixed
        /// default when that variable is unset.
        /// </summary>
        private readonly string _urlBase1;
        private readonly string _urlBase2;
        /// <summary>
        /// Applied to each HttpClient. A request taking longer than 40 seconds is cancelled and
        /// surfaces as TaskCanceledException, which the loops treat as a retryable failure.
        /// </summary>
        private readonly TimeSpan _timeout = TimeSpan.FromSeconds(40);
        /// <summary>
        /// Every loop starts contador at 1 and runs while contador &lt;= maximoTentativas. With the
        /// value 1, any retry path raises contador to 2 and ends the loop. Each call therefore
        /// makes one attempt, plus the single resend after a 401, before throwing the
        /// exhausted-attempts exception.
        /// </summary>
        private const int maximoTentativas = 1; //Condição para não realizar tentativas

        /// <summary>
        /// Reads the addresses on every construction, but sets UrlBase only while it is still null
        /// or empty. The first instance therefore fixes the shared address, and later instances
        /// leave any switch made by AlteraUrl in place.
        /// </summary>
        public Servico()
        {
            // The ?? operator only covers an unset variable. An empty string set in the
            // environment passes through, and new Uri(UrlBase) then throws UriFormatException at
            // the start of each request.
            _urlBase1 = Environment.GetEnvironmentVariable("ECOM_API_URL") ?? "https://ecom.servidor.example/api/";
            _urlBase2 = _urlBase1;

            if (string.IsNullOrEmpty(UrlBase))
            {
                UrlBase = _urlBase2;
            }
        }

        /// <summary>
        /// Shared by all instances and concurrent calls. Each attempt reads it both for BaseAddress
        /// and for the absolute request URI.
        /// </summary>
        private static string UrlBase { get; set; }


        /// <summary>
        /// Flips UrlBase to the other configured address, and sets it to _urlBase1 when it holds
        /// neither. The constructor assigns both fields the same string, so the address after the
        /// switch equals the one before.
        /// </summary>
        private void AlteraUrl()
        {
            if (UrlBase == _urlBase1)
            {
                UrlBase = _urlBase2;
                return;
            }

            UrlBase = _urlBase1;
        }

        /// <summary>
        /// Posts json to UrlBase + url and deserializes a 200 or 201 body into T. For a status
        /// outside the retry set it throws the server's error message. When contador passes
        /// maximoTentativas it throws the exhausted-attempts exception.
        /// </summary>
        public async Task<T> PostAsync<T>(string url, string json)
        {
            int contador = 1;

            HttpResponseMessage response;

            do
            {
                try
                {
                    // A new client per attempt picks up the current UrlBase. It is disposed when
                    // the block exits, including through continue or throw.
                    using (HttpClient client = new HttpClient())
                    {
                        // BaseAddress only matters for the resend after a 401, which passes url as
                        // a relative address. The first send uses the absolute UrlBase + url.
                        client.BaseAddress = new Uri(UrlBase);

                        RequestHeader(client);

                        client.Timeout = _timeout;

                        // The body is sent as UTF-8 with Content-Type application/json, and the
                        // string is not checked to be valid JSON.
                        var content = new StringContent(json, Encoding.UTF8, "application/json");

                        // Plain string concatenation with no separator added. Example: base 'X/'
                        // and url 'a/b' give 'X/a/b'.
                        response = await client.PostAsync(UrlBase + url, content);

                        // A 401 gets exactly one resend after the token call. A second 401 is not
                        // retried and falls through to the error-message path below.
                        if (response.StatusCode == HttpStatusCode.Unauthorized)
                        {
                            //Renova o token
                            await Usuario.BuscarTokenPostAsync();

                            // The client's Authorization header still holds the token read before
                            // renewal, so the headers are rebuilt to pick up the current
                            // Global.UsuarioGlobal token.
                            RequestHeader(client);

                            // This resend passes url relative to BaseAddress instead of the
                            // concatenated string. Resolution follows System.Uri rules, so a url
                            // starting with '/' replaces the base path.
                            response = await client.PostAsync(url, content);
                        }

                        // The body is read for every status: it is deserialized on success and
                        // used as the error text otherwise.
                        string resultado = await response.Content.ReadAsStringAsync();


                        if (response.StatusCode == HttpStatusCode.OK || response.StatusCode == HttpStatusCode.Created)
                        {
                            // A body that does not fit T throws a JsonException. That happens
                            // outside the inner try, so it reaches the outer catch (Exception) and
                            // is rethrown unchanged.
                            return JsonConvert.DeserializeObject<T>(resultado);
                        }
                        // Sofreu time-out e nao pode  mudar de site
                        if (response.StatusCode == HttpStatusCode.NotFound ||
                            response.StatusCode == HttpStatusCode.RequestTimeout ||
                            response.StatusCode == HttpStatusCode.AlreadyReported ||
                            ((int)response.StatusCode >= 500 &&
                            (int)response.StatusCode <= 599))
                        {
                            // Retryable statuses are 404, 408, 208 AlreadyReported and any
                            // 500–599, and each one counts an attempt. A 208 retries on the same
                            // address; the others switch it first. Example: a 503 with contador 1
                            // makes contador 2 and calls AlteraUrl. Continue then jumps to the
                            // while test, 2 <= 1 fails, and the method throws the
                            // exhausted-attempts exception.
                            contador++;
                            if (response.StatusCode == HttpStatusCode.AlreadyReported)
                            {
                                continue;
                            }
                            AlteraUrl();
                            continue;
                        }

                        // Any other status, for example 400, 403 or 409, becomes an Exception
                        // whose message is the Message field of the JSON error body.
                        try
                        {
                            throw new Exception(JsonConvert.DeserializeObject<MessageError>(resultado).Message);
                        }
                        catch (JsonException)
                        {
                            // A body that is not valid JSON, such as an HTML error page, is used
                            // verbatim as the exception message.
                            throw new Exception(resultado);
                        }
                        catch (Exception)
                        {
                            // Rethrows the exception built above. The outer catch (Exception)
                            // rethrows it again, so server errors leave the method without another
                            // attempt.
                            throw;
                        }
                    }
                }
                catch (WebException ex)
                {
                    // A WebException counts an attempt. The address is switched only when the
                    // exception carries an HTTP response whose status is not 208.
                    contador++;

                    if (ex.Response is HttpWebResponse && ((HttpWebResponse)ex.Response).StatusCode != HttpStatusCode.AlreadyReported)
                    {
                        AlteraUrl();
                    }
                }
                catch (HttpRequestException ex)
                {
                    // Transport failures such as name resolution or a refused connection are not
                    // retried. The message gets a connection hint, and the original exception
                    // survives only as text inside it.
                    throw new Exception($"Verifique sua conexão com a internet: {ex.Message}");
                }
                catch (TaskCanceledException)
                {
                    // HttpClient reports its Timeout as TaskCanceledException. This counts an
                    // attempt and switches the address.
                    contador++;
                    AlteraUrl();
                }
                catch (OperationCanceledException)
                {
                    // TaskCanceledException derives from OperationCanceledException, so the
                    // narrower catch must stay above this one or the code will not compile.
                    contador++;
                    AlteraUrl();
                }
                catch (Exception)
                {
                    throw;
                }
            } while (contador <= maximoTentativas);

            // Reached only when a retry path pushed contador past maximoTentativas. With the
            // current limit, that happens after the first retryable failure.
            throw new Exception("Quantidade máximas de tentativas esgotadas, verifique sua conexão com a internet.");
        }

        /// <summary>
        /// Same flow as the overload with a body, but posts no content. A 200 or 201 with an empty
        /// body returns default(T), which is null for reference types, instead of deserializing.
        /// </summary>
        public async Task<T> PostAsync<T>(string url)
        {
            int contador = 1;

            HttpResponseMessage response;
            do
            {
                try
                {
                    using (HttpClient client = new HttpClient())
                    {
                        client.BaseAddress = new Uri(UrlBase);

                        RequestHeader(client);
                        client.Timeout = _timeout;

                        // Null content sends the POST with no body and no Content-Type.
                        response = await client.PostAsync(UrlBase + url, null);

                        if (response.StatusCode == HttpStatusCode.Unauthorized)
                        {
                            //Renova o token
                            await Usuario.BuscarTokenPostAsync();

                            RequestHeader(client);

                            response = await client.PostAsync(url, null);
                        }

                        string resultado = await response.Content.ReadAsStringAsync();

                        if (response.StatusCode == HttpStatusCode.OK || response.StatusCode == HttpStatusCode.Created)
                        {
                            if (string.IsNullOrEmpty(resultado))
                            {
                                return default;
                            }

                            return JsonConvert.DeserializeObject<T>(resultado);
                        }
                        // Sofreu time-out e nao pode  mudar de site
                        if (response.StatusCode == HttpStatusCode.NotFound ||
                            response.StatusCode == HttpStatusCode.RequestTimeout ||
                            response.StatusCode == HttpStatusCode.AlreadyReported ||
                            ((int)response.StatusCode >= 500 &&
                            (int)response.StatusCode <= 599))
                        {
                            contador++;
                            if (response.StatusCode == HttpStatusCode.AlreadyReported)
                            {
                                continue;
                            }
                            AlteraUrl();
                            continue;
                        }

                        try
                        {
                            Exception ex = new Exception(JsonConvert.DeserializeObject<MessageError>(resultado).Message);

                            // A 400 gets Source set to a fixed label, so a caller can tell this
                            // server rejection from other failures by checking Exception.Source.
                            // Other statuses keep the default Source.
                            if (response.StatusCode == HttpStatusCode.BadRequest)
                            {
                                ex.Source = "Lormetia_API";
                            }
                            throw ex;
                        }
                        catch (JsonException)
                        {
                            throw new Exception(resultado);
                        }
                        catch (Exception)
                        {
                            // Rethrows the labelled exception. It is not a JsonException, so the
                            // catch above does not intercept it.
                            throw;
                        }
                    }
                }
                catch (WebException ex)
                {
                    contador++;

                    if (ex.Response is HttpWebResponse && ((HttpWebResponse)ex.Response).StatusCode != HttpStatusCode.AlreadyReported)
                    {
                        AlteraUrl();
                    }
                }
                catch (HttpRequestException ex)
                {
                    throw new Exception($"Verifique sua conexão com a internet: {ex.Message}");
                }
                catch (TaskCanceledException)
                {
                    contador++;
                    AlteraUrl();
                }
                catch (OperationCanceledException)
                {
                    contador++;
                    AlteraUrl();
                }
                catch (Exception)
                {
                    throw;
                }
            } while (contador <= maximoTentativas);

            throw new Exception("Quantidade máximas de tentativas esgotadas, verifique sua conexão com a internet.");
        }

        /// <summary>
        /// Sends json with PUT and also accepts 204 NoContent as success. Unlike
        /// PostAsync&lt;T&gt;(url), an empty success body goes straight to
        /// JsonConvert.DeserializeObject&lt;T&gt;.
        /// </summary>
        public async Task<T> PutAsync<T>(string url, string json)
        {
            int contador = 1;

            HttpResponseMessage response;
            do
            {
                try
                {
                    using (HttpClient client = new HttpClient())
                    {
                        client.BaseAddress = new Uri(UrlBase);

                        RequestHeader(client);

                        client.Timeout = _timeout;

                        var content = new StringContent(json, Encoding.UTF8, "application/json");

                        // PUT uses the same addressing as POST: absolute on the first send,
                        // relative to BaseAddress on the resend after a 401.
                        response = await client.PutAsync(UrlBase + url, content);

                        if (response.StatusCode == HttpStatusCode.Unauthorized)
                        {
                            //Renova o token
                            await Usuario.BuscarTokenPostAsync();

                            RequestHeader(client);

                            // The resend reuses this client, whose headers RequestHeader has just
                            // rebuilt.
                            response = await client.PutAsync(url, content);
                        }

                        string resultado = await response.Content.ReadAsStringAsync();

                        if (response.StatusCode == HttpStatusCode.OK || response.StatusCode == HttpStatusCode.Created || response.StatusCode == HttpStatusCode.NoContent)
                        {
                            return JsonConvert.DeserializeObject<T>(resultado);
                        }
                        // Sofreu time-out e nao pode  mudar de site
                        if (response.StatusCode == HttpStatusCode.NotFound ||
                            response.StatusCode == HttpStatusCode.RequestTimeout ||
                            response.StatusCode == HttpStatusCode.AlreadyReported ||
                            ((int)response.StatusCode >= 500 &&
                            (int)response.StatusCode <= 599))
                        {
                            contador++;
                            if (response.StatusCode == HttpStatusCode.AlreadyReported)
                            {
                                continue;
                            }
                            AlteraUrl();
                            continue;
                        }

                        try
                        {
                            throw new Exception(JsonConvert.DeserializeObject<MessageError>(resultado).Message);
                        }
                        catch (JsonException)
                        {
                            throw new Exception(resultado);
                        }
                        catch (Exception)
                        {
                            throw;
                        }
                    }
                }
                catch (WebException ex)
                {
                    contador++;

                    if (ex.Response is HttpWebResponse && ((HttpWebResponse)ex.Response).StatusCode != HttpStatusCode.AlreadyReported)
                    {
                        AlteraUrl();
                    }
                }
                catch (HttpRequestException ex)
                {
                    throw new Exception($"Verifique sua conexão com a internet: {ex.Message}");
                }
                catch (TaskCanceledException)
                {
                    contador++;
                    AlteraUrl();
                }
                catch (OperationCanceledException)
                {
                    contador++;
                    AlteraUrl();
                }
                catch (Exception)
                {
                    throw;
                }
            } while (contador <= maximoTentativas);

            throw new Exception("Quantidade máximas de tentativas esgotadas, verifique sua conexão com a internet.");
        }

        /// <summary>
        /// Deletes the resource at UrlBase + url and deserializes any returned body into T. A 200,
        /// 201 or 204 counts as success, and an empty body gives default(T).
        /// </summary>
        public async Task<T> DeleteAsync<T>(string url)
        {
            int contador = 1;

            HttpResponseMessage response;

            do
            {
                try
                {
                    using (HttpClient client = new HttpClient())
                    {
                        client.BaseAddress = new Uri(UrlBase);

                        RequestHeader(client);

                        client.Timeout = _timeout;

                        // This DELETE carries no body, only the headers set by RequestHeader.
                        response = await client.DeleteAsync(UrlBase + url);

                        if (response.StatusCode == HttpStatusCode.Unauthorized)
                        {
                            //Renova o token
                            await Usuario.BuscarTokenPostAsync();

                            RequestHeader(client);

                            response = await client.DeleteAsync(url);
                        }

                        string resultado = await response.Content.ReadAsStringAsync();

                        if (response.StatusCode == HttpStatusCode.OK || response.StatusCode == HttpStatusCode.Created || response.StatusCode == HttpStatusCode.NoContent)
                        {
                            // A 204 normally has no body, so for NoContent this branch is the
                            // usual outcome.
                            if (string.IsNullOrEmpty(resultado))
                            {
                                return default;
                            }

                            return JsonConvert.DeserializeObject<T>(resultado);
                        }
                        // Sofreu time-out e nao pode  mudar de site
                        if (response.StatusCode == HttpStatusCode.NotFound ||
                            response.StatusCode == HttpStatusCode.RequestTimeout ||
                            response.StatusCode == HttpStatusCode.AlreadyReported ||
                            ((int)response.StatusCode >= 500 &&
                            (int)response.StatusCode <= 599))
                        {
                            contador++;
                            if (response.StatusCode == HttpStatusCode.AlreadyReported)
                            {
                                continue;
                            }
                            AlteraUrl();
                            continue;
                        }

                        try
                        {
                            throw new Exception(JsonConvert.DeserializeObject<MessageError>(resultado).Message);
                        }
                        catch (JsonException)
                        {
                            throw new Exception(resultado);
                        }
                        catch (Exception)
                        {
                            throw;
                        }
                    }
                }
                catch (WebException ex)
                {
                    contador++;

                    if (ex.Response is HttpWebResponse && ((HttpWebResponse)ex.Response).StatusCode != HttpStatusCode.AlreadyReported)
                    {
                        AlteraUrl();
                    }
                }
                catch (HttpRequestException ex)
                {
                    throw new Exception($"Verifique sua conexão com a internet: {ex.Message}");
                }
                catch (TaskCanceledException)
                {
                    contador++;
                    AlteraUrl();
                }
                catch (OperationCanceledException)
                {
                    contador++;
                    AlteraUrl();
                }
                catch (Exception)
                {
                    throw;
                }
            } while (contador <= maximoTentativas);

            throw new Exception("Quantidade máximas de tentativas esgotadas, verifique sua conexão com a internet.");
        }

        /// <summary>
        /// Sends a DELETE with a JSON body and returns nothing on 200, 201 or 204.
        /// HttpClient.DeleteAsync takes no content, so the request is built as an
        /// HttpRequestMessage and sent with SendAsync. Its catch blocks differ from those of the
        /// other methods: the final general catch swallows errors into exTentativas instead of
        /// rethrowing them.
        /// </summary>
        public async Task DeleteAsync<T>(string url, string json)
        {
            int contador = 1;

            // Holds the last exception caught by the retry catches, so the final throw can report
            // it instead of the generic message.
            Exception exTentativas = null;

            HttpResponseMessage response;

            do
            {
                try
                {
                    using (HttpClient client = new HttpClient())
                    {
                        client.BaseAddress = new Uri(UrlBase);

                        RequestHeader(client);

                        client.Timeout = _timeout;

                        // The absolute URI UrlBase + url is set on the message, so BaseAddress is
                        // not used for this first send.
                        HttpRequestMessage requestMessage = new HttpRequestMessage(HttpMethod.Delete, UrlBase + url);

                        requestMessage.Content = new StringContent(json, Encoding.UTF8, "application/json");

                        // SendAsync also applies the DefaultRequestHeaders set by RequestHeader.
                        response = await client.SendAsync(requestMessage);

                        if (response.StatusCode == HttpStatusCode.Unauthorized)
                        {
                            //Renova o token
                            await Usuario.BuscarTokenPostAsync();

                            RequestHeader(client);

                            // A fresh HttpRequestMessage is built because HttpClient will not send
                            // the same request message twice. This one carries the relative url,
                            // resolved against BaseAddress.
                            response = await client.SendAsync(new HttpRequestMessage(HttpMethod.Delete, url) { Content = new StringContent(json, Encoding.UTF8, "application/json") });
                        }

                        string resultado = await response.Content.ReadAsStringAsync();

                        if (response.StatusCode == HttpStatusCode.OK || response.StatusCode == HttpStatusCode.Created || response.StatusCode == HttpStatusCode.NoContent)
                        {
                            // The body read above is discarded on success.
                            return;
                        }
                        // Sofreu time-out e nao pode  mudar de site
                        if (response.StatusCode == HttpStatusCode.NotFound ||
                            response.StatusCode == HttpStatusCode.RequestTimeout ||
                            response.StatusCode == HttpStatusCode.AlreadyReported ||
                            ((int)response.StatusCode >= 500 &&
                            (int)response.StatusCode <= 599))
                        {
                            // Retryable statuses leave exTentativas unchanged here. When the loop
                            // ends this way, the final throw falls back to the generic message.
                            contador++;
                            if (response.StatusCode == HttpStatusCode.AlreadyReported)
                            {
                                continue;
                            }
                            AlteraUrl();
                            continue;
                        }

                        try
                        {
                            throw new Exception(JsonConvert.DeserializeObject<MessageError>(resultado).Message);
                        }
                        catch (JsonException)
                        {
                            throw new Exception(resultado);
                        }
                        catch (Exception)
                        {
                            // Rethrown to the outer handlers. There, unlike in the other methods,
                            // the catch (Exception) below takes it.
                            throw;
                        }
                    }
                }
                catch (WebException ex)
                {
                    contador++;
                    exTentativas = ex;
                    if (ex.Response is HttpWebResponse && ((HttpWebResponse)ex.Response).StatusCode != HttpStatusCode.AlreadyReported)
                    {
                        AlteraUrl();
                    }
                }
                catch (HttpRequestException ex)
                {
                    // Transport failures are wrapped and thrown at once, without switching the
                    // address or saving them in exTentativas.
                    throw new Exception($"Verifique sua conexão com a internet: {ex.Message}");
                }
                catch (TaskCanceledException ex)
                {
                    // No separate OperationCanceledException catch exists here. Such an exception
                    // lands in the general catch with the same effect.
                    contador++;
                    exTentativas = ex;
                    AlteraUrl();
                }
                catch (Exception ex)
                {
                    // Catches everything else, including the server-message exception thrown
                    // inside the try. It counts an attempt and switches the address. With
                    // maximoTentativas at 1 the loop then ends and the saved exception is thrown,
                    // so server errors still surface, but only after UrlBase has been switched.
                    contador++;
                    exTentativas = ex;
                    AlteraUrl();
                }
            } while (contador <= maximoTentativas);

            // exTentativas is null when the loop ended through a retryable status code, and then
            // the generic message is thrown. Throwing the saved exception object restarts its
            // stack trace here.
            throw exTentativas ?? new Exception("Quantidade máximas de tentativas esgotadas, verifique sua conexão com a internet.");
        }

        /// <summary>
        /// DELETE without a body and without a result. It returns on 200, 201 or 204 and ignores
        /// the response body. Retry and error rules match PostAsync&lt;T&gt;(url, json).
        /// </summary>
        public async Task DeleteAsync(string url)
        {
            int contador = 1;

            HttpResponseMessage response;

            do
            {
                try
                {
                    using (HttpClient client = new HttpClient())
                    {
                        client.BaseAddress = new Uri(UrlBase);

                        RequestHeader(client);

                        client.Timeout = _timeout;

                        response = await client.DeleteAsync(UrlBase + url);

                        if (response.StatusCode == HttpStatusCode.Unauthorized)
                        {
                            //Renova o token
                            await Usuario.BuscarTokenPostAsync();

                            RequestHeader(client);

                            response = await client.DeleteAsync(url);
                        }

                        string resultado = await response.Content.ReadAsStringAsync();

                        // Any status in this set ends the call, whatever the body holds.
                        if (response.StatusCode == HttpStatusCode.OK || response.StatusCode == HttpStatusCode.Created || response.StatusCode == HttpStatusCode.NoContent)
                        {
                            return;
                        }
                        // Sofreu time-out e nao pode  mudar de site
                        if (response.StatusCode == HttpStatusCode.NotFound ||
                            response.StatusCode == HttpStatusCode.RequestTimeout ||
                            response.StatusCode == HttpStatusCode.AlreadyReported ||
                            ((int)response.StatusCode >= 500 &&
                            (int)response.StatusCode <= 599))
                        {
                            contador++;
                            if (response.StatusCode == HttpStatusCode.AlreadyReported)
                            {
                                continue;
                            }
                            AlteraUrl();
                            continue;
                        }

                        try
                        {
                            throw new Exception(JsonConvert.DeserializeObject<MessageError>(resultado).Message);
                        }
                        catch (JsonException)
                        {
                            throw new Exception(resultado);
                        }
                        catch (Exception)
                        {
                            throw;
                        }
                    }
                }
                catch (WebException ex)
                {
                    contador++;

                    if (ex.Response is HttpWebResponse && ((HttpWebResponse)ex.Response).StatusCode != HttpStatusCode.AlreadyReported)
                    {
                        AlteraUrl();
                    }
                }
                catch (HttpRequestException ex)
                {
                    throw new Exception($"Verifique sua conexão com a internet: {ex.Message}");
                }
                catch (TaskCanceledException)
                {
                    contador++;
                    AlteraUrl();
                }
                catch (OperationCanceledException)
                {
                    contador++;
                    AlteraUrl();
                }
                catch (Exception)
                {
                    throw;
                }
            } while (contador <= maximoTentativas);

            throw new Exception("Quantidade máximas de tentativas esgotadas, verifique sua conexão com a internet.");
        }

        /// <summary>
        /// Fetches UrlBase + url and deserializes the body, a JSON array, into List&lt;T&gt;. Only
        /// 200 counts as success, so a 201 or 204 goes to the error path. Extrato and Lojas call
        /// this method.
        /// </summary>
        public async Task<List<T>> GetAsync<T>(string url)
        {
            int contador = 1;

            HttpResponseMessage response;

            do
            {
                try
                {
                    using (HttpClient client = new HttpClient())
                    {
                        client.BaseAddress = new Uri(UrlBase);

                        RequestHeader(client);
                        client.Timeout = _timeout;

                        // GET carries no body, so only the headers from RequestHeader go with it.
                        response = await client.GetAsync(UrlBase + url);

                        if (response.StatusCode == HttpStatusCode.Unauthorized)
                        {
                            //Renova o token
                            await Usuario.BuscarTokenPostAsync();

                            RequestHeader(client);

                            response = await client.GetAsync(url);
                        }

                        string resultado = await response.Content.ReadAsStringAsync();

                        if (response.StatusCode == HttpStatusCode.OK)
                        {
                            // A body that is not a JSON array makes DeserializeObject throw, and
                            // the outer catch (Exception) passes that exception on unchanged.
                            return JsonConvert.DeserializeObject<List<T>>(resultado);
                        }
                        // Sofreu time-out e nao pode  mudar de site
                        if (response.StatusCode == HttpStatusCode.NotFound ||
                            response.StatusCode == HttpStatusCode.RequestTimeout ||
                            response.StatusCode == HttpStatusCode.AlreadyReported ||
                            ((int)response.StatusCode >= 500 &&
                            (int)response.StatusCode <= 599))
                        {
                            contador++;
                            if (response.StatusCode == HttpStatusCode.AlreadyReported)
                            {
                                continue;
                            }
                            AlteraUrl();
                            continue;
                        }

                        try
                        {
                            Exception ex = new Exception(JsonConvert.DeserializeObject<MessageError>(resultado).Message);

                            if (response.StatusCode == HttpStatusCode.BadRequest)
                            {
                                ex.Source = "Lormetia_API";
                            }
                            throw ex;
                        }
                        catch (JsonException)
                        {
                            throw new Exception(resultado);
                        }
                        catch (Exception)
                        {
                            throw;
                        }
                    }
                }
                catch (WebException ex)
                {
                    contador++;

                    if (ex.Response is HttpWebResponse && ((HttpWebResponse)ex.Response).StatusCode != HttpStatusCode.AlreadyReported)
                    {
                        AlteraUrl();
                    }
                }
                catch (HttpRequestException ex)
                {
                    throw new Exception($"Verifique sua conexão com a internet: {ex.Message}");
                }
                catch (TaskCanceledException)
                {
                    contador++;
                    AlteraUrl();
                }
                catch (OperationCanceledException)
                {
                    contador++;
                    AlteraUrl();
                }
                catch (Exception)
                {
                    throw;
                }
            } while (contador <= maximoTentativas);

            throw new Exception("Quantidade máximas de tentativas esgotadas, verifique sua conexão com a internet.");
        }

        /// <summary>
        /// Like GetAsync&lt;T&gt;, but deserializes the 200 body into a single T, for endpoints
        /// that return one object rather than an array.
        /// </summary>
        public async Task<T> GetItemAsync<T>(string url)
        {
            int contador = 1;

            HttpResponseMessage response;

            do
            {
                try
                {
                    using (HttpClient client = new HttpClient())
                    {
                        client.BaseAddress = new Uri(UrlBase);

                        RequestHeader(client);
                        client.Timeout = _timeout;

                        response = await client.GetAsync(UrlBase + url);

                        if (response.StatusCode == HttpStatusCode.Unauthorized)
                        {
                            //Renova o token
                            await Usuario.BuscarTokenPostAsync();

                            RequestHeader(client);

                            response = await client.GetAsync(url);
                        }

                        string resultado = await response.Content.ReadAsStringAsync();

                        if (response.StatusCode == HttpStatusCode.OK)
                        {
                            // The same 200-only rule as GetAsync<T>; any other success code is
                            // treated as an error.
                            return JsonConvert.DeserializeObject<T>(resultado);
                        }
                        // Sofreu time-out e nao pode  mudar de site
                        if (response.StatusCode == HttpStatusCode.NotFound ||
                            response.StatusCode == HttpStatusCode.RequestTimeout ||
                            response.StatusCode == HttpStatusCode.AlreadyReported ||
                            ((int)response.StatusCode >= 500 &&
                            (int)response.StatusCode <= 599))
                        {
                            contador++;
                            if (response.StatusCode == HttpStatusCode.AlreadyReported)
                            {
                                continue;
                            }
                            AlteraUrl();
                            continue;
                        }

                        try
                        {
                            Exception ex = new Exception(JsonConvert.DeserializeObject<MessageError>(resultado).Message);

                            if (response.StatusCode == HttpStatusCode.BadRequest)
                            {
                                ex.Source = "Lormetia_API";
                            }
                            throw ex;
                        }
                        catch (JsonException)
                        {
                            throw new Exception(resultado);
                        }
                        catch (Exception)
                        {
                            throw;
                        }
                    }
                }
                catch (WebException ex)
                {
                    contador++;

                    if (ex.Response is HttpWebResponse && ((HttpWebResponse)ex.Response).StatusCode != HttpStatusCode.AlreadyReported)
                    {
                        AlteraUrl();
                    }
                }
                catch (HttpRequestException ex)
                {
                    throw new Exception($"Verifique sua conexão com a internet: {ex.Message}");
                }
                catch (TaskCanceledException)
                {
                    contador++;
                    AlteraUrl();
                }
                catch (OperationCanceledException)
                {
                    contador++;
                    AlteraUrl();
                }
                catch (Exception)
                {
                    throw;
                }
            } while (contador <= maximoTentativas);

            throw new Exception("Quantidade máximas de tentativas esgotadas, verifique sua conexão com a internet.");
        }

        /// <summary>
        /// Clear removes every default header, including Accept, so both headers are added again.
        /// Without the Clear, the call after token renewal would add a second Authorization value.
        /// The token is read from Global.UsuarioGlobal on each call; when that is null, the header
        /// is sent as 'Bearer ' with no token.
        /// </summary>
        private void RequestHeader(HttpClient client)
        {
            client.DefaultRequestHeaders.Clear();
            client.DefaultRequestHeaders.Add("Authorization", $"Bearer {Global.UsuarioGlobal?.Token}");
            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
        }

        /// <summary>
        /// Shape of the server's error body. Only Message is read, and Newtonsoft matches the JSON
        /// property name to it without regard to case.
        /// </summary>
        private class MessageError
        {
            public string Message { get; set; }
        }
    }
}
