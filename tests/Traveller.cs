/*
 * Plays a traveller against the server's traveller routes over HTTP. The constructor signs up with
 * a phone number, validates it with the SMS code read from the server's console, and keeps the
 * token it gets back. Every later route starts with that token. Each public method makes one
 * request through Call, which sends it synchronously, throws on a non-success status and parses
 * the body as JSON.
 */
using System;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json.Nodes;

namespace PeldaRix.Tests
{
    /// <summary>
    /// A traveller played with plain HTTP calls to the server's traveller routes, as the README's curl section does.
    /// </summary>
    public class Traveller : IDisposable
    {
        private readonly HttpClient _http;
        /// <summary>
        /// The token returned as a JSON string by the validation route. It is the first path
        /// segment of every request after sign-up.
        /// </summary>
        private readonly string _token;

        /// <summary>
        /// Signs up (phone, SMS code from the server's console, names).
        /// </summary>
        public Traveller(Server server, string phone)
        {
            _http = new HttpClient { BaseAddress = new Uri(server.Url) };
            var initial = Call(HttpMethod.Post, "account/register/phone",
                new { SystemType = "Traveller", Platform = "Android", PhoneNumber = phone, DeviceUniqueId = "t-" + phone, DiallingCode = "" });
            // SmsCode polls the server's output for up to 30 seconds, so this line blocks until
            // the server has printed the code for this phone.
            _token = Call(HttpMethod.Get, $"account/register/{initial["UserInitialToken"]}/Traveller/validate/{server.SmsCode(phone)}").GetValue<string>();
            Call(HttpMethod.Post, _token + "/travellers/register/basics", new { Firstname = "Marie", Lastname = "Martin", Email = phone + "@example.org" });
        }

        /// <summary>
        /// Asks for a taxi at the given place (near the driver's default GPS); payMethod 1 cash, 2 card, 3 in app
        /// (a card alias is registered for it). Returns the hail id.
        /// </summary>
        public string Hail(int payMethod = 1, string phone = "0698765432", double lat = 48.857, double lon = 2.352)
        {
            // Pay method 3 needs a card alias registered beforehand. The empty anonymous object is
            // sent as an empty JSON object.
            if (payMethod == 3) Call(HttpMethod.Post, _token + "/travellers/cardalias", new { });
            var address = new { StreetNumber = "1", Street = "Rue de Rivoli", ZipCode = "75004", City = "Paris", Latitude = lat, Longitude = lon };
            var target = new { StreetNumber = "18", Street = "Rue de Dunkerque", ZipCode = "75010", City = "Paris", Latitude = 48.8809, Longitude = 2.3553 };
            return Call(HttpMethod.Post, _token + "/hails/register/solvavan", new
            {
                TravellerLocationLatitude = lat, TravellerLocationLongitude = lon, TakeOffAddress = address, TargetAddress = target,
                SelectedPayMethodId = payMethod, TravellerPhone = phone
            })["HailId"].GetValue<string>();
        }

        public JsonNode GetHail(string hailId) => Call(HttpMethod.Get, $"{_token}/hails/{hailId}");

        public void Confirm(string hailId, bool accept) => Call(HttpMethod.Put, _token + "/hails/traveller/confirm",
            new { HailId = hailId, HailResponseCode = accept ? "AcceptedTaxi" : "DeclinedTaxi" });

        public void CancelHail(string hailId) => Call(HttpMethod.Put, $"{_token}/hails/traveller/{hailId}/cancel");

        /// <summary>The ride the driver opened for the hail, or null.</summary>
        public string RideId(string hailId) => Call(HttpMethod.Get, $"{_token}/hails/traveller/{hailId}/get-ride")?["BusinessId"]?.GetValue<string>();

        public JsonNode Ride(string rideId) => Call(HttpMethod.Get, $"{_token}/rides/{rideId}");

        /// <summary>
        /// The invariant culture keeps a decimal point in the path. A tip of 2.5 gives
        /// "set-tip/2.5" on any machine, never "2,5".
        /// </summary>
        public bool SetTip(string rideId, double tip) => Call(HttpMethod.Put, $"{_token}/rides/traveller/{rideId}/set-tip/{tip.ToString(System.Globalization.CultureInfo.InvariantCulture)}").GetValue<bool>();

        public bool ValidatePayment(string rideId) => Call(HttpMethod.Put, $"{_token}/rides/traveller/{rideId}/payment/validate").GetValue<bool>();

        /// <summary>
        /// The cancel route takes the current time in Unix seconds as its last segment.
        /// </summary>
        public bool CancelRide(string rideId) => Call(HttpMethod.Put, $"{_token}/rides/traveller/{rideId}/cancel/{DateTimeOffset.Now.ToUnixTimeSeconds()}").GetValue<bool>();

        private JsonNode Call(HttpMethod method, string path, object body = null)
        {
            var request = new HttpRequestMessage(method, path) { Content = body == null ? null : JsonContent.Create(body) };
            // Send is the synchronous HttpClient call, so each helper blocks the test thread until
            // the response arrives.
            using var response = _http.Send(request);
            response.EnsureSuccessStatusCode();
            string text = response.Content.ReadAsStringAsync().Result;
            // An empty body yields null rather than a parse error. RideId relies on this with its
            // null-conditional access to return null when there is no ride yet.
            return text.Length == 0 ? null : JsonNode.Parse(text);
        }

        public void Dispose() => _http.Dispose();
    }
}
