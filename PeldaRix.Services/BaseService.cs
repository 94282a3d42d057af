/*
 * Gives every service a shared JSON-over-HTTP helper plus account values cached from the local
 * Realm database. Each instance builds its own HttpClient lazily on its first request, pointed at
 * the configured base URL with a JSON Accept header. ApiService serializes the body, sends it with
 * the chosen verb and turns failures into default(T). It logs failures to App Center Analytics
 * when local credentials exist. On a 401 for a completed registration it shows an alert and raises
 * the logout event. The business controller name and the auth token live in static fields, so all
 * service instances share them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AppCenter.Analytics;
using Newtonsoft.Json;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace PeldaRix.Services
{
    public abstract class BaseService
    {
        #region Enums
        /// <summary>
        /// Selects the verb in ApiService. Only POST and PUT send the serialized body.
        /// </summary>
        protected enum ApiMethod
        {
            GET,
            POST,
            PUT,
            DELETE
        }
        #endregion

        #region Private Fields
        /// <summary>
        /// This is an instance field, not a static one, so each service object owns its own handler
        /// and client. Redirects are followed automatically.
        /// </summary>
        private HttpClientHandler clientHandler = new HttpClientHandler { AllowAutoRedirect = true };
        private HttpClient clientConnection;
        /// <summary>
        /// These are static, so they are cached once per process; Logout clears them, so the next
        /// user's values are read again.
        /// </summary>
        protected static string apiBusinessController;
        protected static string authToken;
        #endregion

        #region Public Properties
        /// <summary>
        /// Picks the route segment from the first stored credentials row: "drivers" when
        /// AccountType equals the Driver enum name, and "travellers" for any other value. First
        /// throws when no credentials exist. The result then stays in the static field until that
        /// field is emptied again.
        /// </summary>
        protected string ApiBusinessController
        {
            get
            {
                if (string.IsNullOrEmpty(apiBusinessController))
                {
                    apiBusinessController =
                        TkCtx.Db.All<UserCredentialsDto>().First().AccountType == AccountType.Driver.ToString()
                            ? "drivers"
                            : "travellers";
                }

                return apiBusinessController;
            }
        }

        /// <summary>
        /// Reads the token from the first credentials row only while the static cache is empty, so
        /// a later change to that row goes unseen until the cache is cleared. First throws when no
        /// row exists.
        /// </summary>
        protected string AuthToken
        {
            get
            {
                if (String.IsNullOrEmpty(authToken))
                {
                    authToken = TkCtx.Db.All<UserCredentialsDto>().First().AuthToken;
                }

                return authToken;
            }
        }

        private HttpClient Client
        {
            get
            {
                if (clientConnection == null)
                {
                    string Host = Constants.ApiHostUrl;
                    string BaseUrl = Constants.ApiBaseUrl;

                    // The field is assigned before the following lines read Client, so those
                    // nested getter calls return this same instance instead of building another
                    // one.
                    clientConnection = new HttpClient(clientHandler);
                    clientConnection.BaseAddress = new Uri(BaseUrl);
                    // The Host header comes from its own constant, so it can differ from the host
                    // inside BaseAddress.
                    Client.DefaultRequestHeaders.Host = Host;
                    Client.DefaultRequestHeaders.Accept.Clear();
                    Client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                }
                return clientConnection;
            }
        }
        #endregion
        
        #region Protected Member
        /// <summary>
        /// Returns default(T) for any network error, HTTP error or empty success body, and throws
        /// only on invalid JSON. Callers cannot tell these cases apart.
        /// </summary>
        protected async Task<T> ApiService<T>(string url, ApiMethod method, object postParams = null)
        {
            T responseObject;
            StringContent strPostParams = null;

            if (postParams != null)
            {
                strPostParams = new StringContent(
                    JsonConvert.SerializeObject(postParams),
                    Encoding.UTF8,
                    "application/json"
                );
            }

            HttpResponseMessage response;
            try
            {
                // Relative URLs resolve against BaseAddress, so "account/register/phone" is
                // appended to ApiBaseUrl. A value outside the four verbs gives a null response and
                // therefore default(T).
                switch (method)
                {
                    case ApiMethod.GET:
                        response = await Client.GetAsync(url);
                        break;

                    case ApiMethod.POST:
                        response = await Client.PostAsync(url, strPostParams);
                        break;

                    case ApiMethod.PUT:
                        response = await Client.PutAsync(url, strPostParams);
                        break;

                    case ApiMethod.DELETE:
                        response = await Client.DeleteAsync(url);
                        break;

                    default:
                        response = null;
                        break;
                }
            }
            catch (Exception ex)
            {
                // Any send exception, such as having no network, ends here. The event below is
                // logged only when a credentials row exists, and it carries the exception message,
                // the user's name and phone, and the UTC time.
                response = null;
                
                string systemType = TkCtx.PlatformCommonService.GetSystemType();
                UserCredentialsDto _localCredentials = TkCtx.Db.All<UserCredentialsDto>().FirstOrDefault();
                
                if (_localCredentials != null)
                {
                    string connexionDescription =
                        string.Format("[HTTP code: {0}][Request: {1} - {2}]",
                            response?.StatusCode, method, url);

                    Dictionary<string, string> infos = new Dictionary<string, string>
                    {
                        { "Infos", "User: " + _localCredentials.FirstName + " " + _localCredentials.LastName + " - " + _localCredentials.Phone +
                                   " / UTC Date: " + DateTimeOffset.UtcNow.ToString("yyyy / MM / dd HH: mm: ss") },
                        { "Exception",  ex.Message }
                    };

                    Analytics.TrackEvent(connexionDescription, infos);
                }
            }

            if (response != null)
            {
                String stringContent = await response.Content.ReadAsStringAsync();
                if (response.IsSuccessStatusCode)
                {
                    // StatusCode == OK

                    if (String.IsNullOrEmpty(stringContent))
                    {
                        // ...with no content
                        return default(T);
                    }

                    try
                    {
                        responseObject = JsonConvert.DeserializeObject<T>(stringContent);
                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }
                }
                else
                {
                    // erreurs HTTP, y compris 401 (non authorisé) soit jeton périmé soit effacé
                    string systemType = TkCtx.PlatformCommonService.GetSystemType();
                    UserCredentialsDto _localCredentials = TkCtx.Db.All<UserCredentialsDto>().FirstOrDefault();

                    if (_localCredentials != null)
                    {
                        // première connexion KO (??) on ne déconnecte pas
                        if (response.StatusCode == HttpStatusCode.Unauthorized && _localCredentials.RegisterCompleted)
                        {
                            Device.BeginInvokeOnMainThread(async () =>
                            {
                                await TkPage.DisplayAlert("Erreur", "Une erreur est survenue, nous devons vous déconnecter de votre compte.", "OK");
                                TkEvents.Logout();
                            });
                        }
                        
                        // This event carries the real status code by enum name, for example "[HTTP
                        // code: NotFound][Request: GET - account/...]".
                        string connexionDescription =
                            string.Format("[HTTP code: {0}][Request: {1} - {2}]",
                                response.StatusCode, method, url);

                        Dictionary<string, string> infos = new Dictionary<string, string>
                        {
                            { "Infos", "User: " + _localCredentials.FirstName + " " + _localCredentials.LastName + " - " + _localCredentials.Phone +
                                       " / UTC Date: " + DateTimeOffset.UtcNow.ToString("yyyy / MM / dd HH: mm: ss") }
                        };

                        Analytics.TrackEvent(connexionDescription, infos);
                    }
                    
                    return default(T);
                }
            }
            else
            {
                // Erreurs techniques autres que HTTP
                return default(T);
            }

            return responseObject;
        }
        #endregion
    }
}
