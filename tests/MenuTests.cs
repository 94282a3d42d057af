/*
 * Tests the side menu pages of a registered driver against a live server. Open is the shared step,
 * also used by HailAndRideTests, which opens the menu, taps a row and waits for its page. NewData
 * and Camera give each App a fresh folder and the test photo. Hail plays a traveller over plain
 * HTTP and returns a call bound to that traveller's token, so a test can drive a ride into the
 * history. The tests cover account edits saved to the server and then locally, history filters,
 * and the cashing form's checks and upload.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace PeldaRix.Tests
{
    /// <summary>
    /// The side menu's pages for a registered driver (issue 8, items 1-5), through the start and the screens.
    /// </summary>
    public class MenuTests
    {
        /// <summary>
        /// A fresh data folder, and the settings of a camera that returns the test photo.
        /// </summary>
        internal static string NewData() => Path.Combine(Path.GetTempPath(), "peldarix-" + Guid.NewGuid());

        /// <summary>
        /// A new dictionary on each call, so a test may add settings without touching others.
        /// </summary>
        internal static Dictionary<string, string> Camera() =>
            new Dictionary<string, string> { ["PELDARIX_CAMERA_IMAGE"] = Path.Combine(AppContext.BaseDirectory, "photo.png") };

        internal static void Open(App app, string row, string page)
        {
            // "menu" opens the side menu from any page; waiting for MenuPage first makes the tap
            // land on a menu row.
            app.Send("menu");
            app.Page("MenuPage");
            app.Tap(row);
            app.Page(page);
        }

        [Fact]
        public void Each_menu_row_opens_its_page_and_the_contact_page_mails_and_calls()
        {
            using var server = new Server();
            using var app = new App(server.Url, NewData(), Camera());
            app.SignUp(server, "0620000001");
            Open(app, "Mon compte", "AccountPage");
            Open(app, "Mon historique", "RideHistoryPage");
            Open(app, "Mes Encaissements", "CashingPage");
            Open(app, "Home", "RootPage");
            Open(app, "Nous contacter", "ContactPage");
            // The first button on the contact page opens mail and the second places a call.
            app.Tap("Button:", 1);
            app.WaitFor("^OPEN mailto:");
            app.Tap("Button:", 2);
            app.WaitFor("^CALL \\d+");
            app.Send("menu");
            app.Page("MenuPage");
            app.Tap("Comment ça marche");
            app.WaitFor("^OPEN https?://.*COMMENT-CA-MARCHE");
        }

        [Fact]
        public void The_account_shows_the_stored_account_and_saves_its_changes_to_the_server_then_locally()
        {
            string data = NewData();
            using var server = new Server();
            using var app = new App(server.Url, data, Camera());
            app.SignUp(server, "0620000002");
            Open(app, "Mon compte", "AccountPage");
            Assert.DoesNotContain("Merci de", app.Screen);
            app.Tap("Compte");
            app.Page("AccountPage", "0620000002@example.org");
            app.Tap("Infos ADS");
            // Page returns the screen text; after switching to the ADS tab the account email must
            // no longer be shown.
            Assert.DoesNotContain("@example.org", app.Page("AccountPage", "Ville d'attribution"));
            // Typing in the city field opens the city modal, where searching "Mars" lists
            // Marseille as item 3.
            app.Type("Ville d'attribution ADS)", "M");
            app.Page("CityCodeSelectionModal");
            app.Type("Entry", "Mars");
            app.Page("CityCodeSelectionModal", "[3] Item: Marseille");
            app.Tap("Item: Marseille");
            app.Page("AccountPage", "Marseille");
            app.Tap("Justificatifs");
            app.Page("AccountPage", "RCP");
            app.Tap("camera.png", 6);
            server.WaitFor("uploaded document RCP");
            app.Tap("Compte");
            app.Page("AccountPage", "Email");
            app.Type("@example.org", "nouveau@example.org");
            app.Page("AccountPage", "nouveau@");
            app.Tap("Enregistrer");
            // The server token is read from the local data file, as the JSON value after
            // "AuthToken".
            string token = Regex.Match(File.ReadAllText(Path.Combine(data, "peldarix.realm")), "\"AuthToken\": \"(\\w+)\"").Groups[1].Value;
            using var http = new HttpClient { BaseAddress = new Uri(server.Url) };
            string account = "";
            // The save is asynchronous, so the account is polled up to 50 times every 200 ms,
            // about 10 s, until the new email shows.
            for (int i = 0; i < 50 && !account.Contains("nouveau@example.org"); i++, Thread.Sleep(200))
                account = http.GetStringAsync(token + "/drivers/account-data").Result;
            // The city picked in the modal reaches the server in ADSInsee.
            Assert.Contains("\"ADSInsee\":\"13055\"", account);

            // The server gone, the page shows what the phone stored and a save fails with its alert.
            server.Dispose();
            // With the server gone, the page still shows the email the phone stored after the
            // earlier save.
            Open(app, "Mon compte", "AccountPage");
            app.Tap("Compte");
            app.Page("AccountPage", "nouveau@example.org");
            app.Tap("Enregistrer");
            app.Alert("merci de vérifier vos informations", "OK");
        }

        /// <summary>
        /// A traveller signs up and hails a taxi at the driver's position, paying cash, with plain HTTP calls to the
        /// server's traveller routes; returns a call of those routes with the traveller's token, and the hail id.
        /// </summary>
        internal static (Func<HttpMethod, string, string, JsonNode> call, string hailId) Hail(Server server, string phone)
        {
            var http = new HttpClient { BaseAddress = new Uri(server.Url) };
            string token = "";
            // Call prefixes the path with the current token, empty until validation, so
            // registration routes go unprefixed; a null json sends no body, and the reply is
            // parsed as JSON.
            JsonNode Call(HttpMethod method, string path, string json) => JsonNode.Parse(http.Send(new HttpRequestMessage(method, token + path)
                { Content = json == null ? null : new StringContent(json, Encoding.UTF8, "application/json") }).Content.ReadAsStringAsync().Result);
            string initial = Call(HttpMethod.Post, "account/register/phone", $"{{\"SystemType\":\"Traveller\",\"Platform\":\"Android\",\"PhoneNumber\":\"{phone}\",\"DeviceUniqueId\":\"t\",\"DiallingCode\":\"\"}}")["UserInitialToken"].GetValue<string>();
            // The trailing slash lets later relative paths join the token directly.
            token = Call(HttpMethod.Get, $"account/register/{initial}/Traveller/validate/{server.SmsCode(phone)}", null).GetValue<string>() + "/";
            Call(HttpMethod.Post, "travellers/register/basics", "{\"Firstname\":\"Marie\",\"Lastname\":\"Martin\",\"Email\":\"m@example.org\"}");
            string place = "\"City\":\"Paris\",\"Latitude\":48.857,\"Longitude\":2.352";
            // The hail is paid with method 1, and both addresses share one place; the returned
            // HailId is what confirm needs.
            string hailId = Call(HttpMethod.Post, "hails/register/solvavan", "{\"TravellerLocationLatitude\":48.857,\"TravellerLocationLongitude\":2.352,\"SelectedPayMethodId\":1,"
                + $"\"TakeOffAddress\":{{\"Street\":\"Rue de Rivoli\",{place}}},\"TargetAddress\":{{\"Street\":\"Rue de Dunkerque\",{place}}}}}")["HailId"].GetValue<string>();
            // Call captures token, so the returned call keeps using the traveller's token.
            return (Call, hailId);
        }

        [Fact]
        public void The_ride_history_shows_the_share_of_rides_done_and_the_rides_since_the_date_by_pay_method()
        {
            using var server = new Server();
            using var app = new App(server.Url, NewData(), Camera());
            app.SignUp(server, "0620000003");
            Open(app, "Mon historique", "RideHistoryPage");
            // A freshly signed-up driver has no rides.
            Assert.Contains("Vous n'avez pas de courses.", app.Screen);
            Open(app, "Home", "RootPage");
            var (call, hailId) = Hail(server, "0690000003");
            app.Page("Hail01Received");
            app.Tap("] Button:", 1);
            app.Page("Hail02CustomerConfirm");
            // Confirming with AcceptedTaxi over HTTP moves the app to the incoming screen.
            call(HttpMethod.Put, "hails/traveller/confirm", $"{{\"HailId\":\"{hailId}\",\"HailResponseCode\":\"AcceptedTaxi\"}}");
            app.Page("Hail03Incoming");
            app.Tap("] Button:", 2);
            app.Page("Ride01Ongoing");
            app.Tap("] Button:");
            app.Page("Ride03Notation");
            app.Tap("] Button:");
            app.Page("RootPage");
            Open(app, "Mon historique", "RideHistoryPage");
            // The one ride done out of one gives 100%, and its pick-up street is listed.
            Assert.Contains("100% des courses faites Total des courses : 1", app.Screen);
            Assert.Contains("Rue de Rivoli", app.Screen);
            // Turning the first switch hides the ride, and turning it back shows it again.
            app.Toggle("Switch: off", 1);
            app.Page("RideHistoryPage", "Vous n'avez pas de courses.");
            app.Toggle("Switch: off", 1);
            app.Page("RideHistoryPage", "Item: ");
            // A start date of tomorrow excludes today's ride.
            app.Type("Date:", DateTime.Today.AddDays(1).ToString("yyyy-MM-dd"));
            app.Page("RideHistoryPage", "Vous n'avez pas de courses.");
        }

        [Fact]
        public void Cashing_shows_the_balance_refuses_a_transfer_without_money_lists_what_the_iban_form_misses_and_uploads_it()
        {
            using var server = new Server();
            using var app = new App(server.Url, NewData(), Camera());
            app.SignUp(server, "0620000004");
            Open(app, "Mes Encaissements", "CashingPage");
            Assert.Contains("Label: 0.00", app.Screen);
            // With a 0.00 balance the transfer button is refused with an alert.
            app.Tap("] Button:");
            app.Alert("Si vous n'avez pas renseigner vos informations de transfert", "OK");
            app.Tap("IBAN du Compte");
            app.Page("CashingPage", "Valider");
            app.Tap("Photo RIB");
            // Photo RIB makes the app print a CAMERA line whose target contains "IBAN_".
            app.WaitFor("^CAMERA .*IBAN_");
            app.Tap("Valider");
            // Validating with only the RIB photo taken lists the missing holder field and back of
            // the ID card, but not the IBAN photo already taken.
            string alert = app.Alert("du verso de votre carte national d'identité", "OK");
            Assert.Contains("Veuillez remplir le champ du titulaire", alert);
            Assert.DoesNotContain("photographie de votre IBAN", alert);
            app.Type("Nom du titulaire", "Jean Dupont");
            app.Type("N° IBAN", "FR7630006000011234567890189");
            app.Tap("Photo CNI ou");
            app.Tap("Photo Verso");
            app.Tap("Valider");
            // The server logs the registered IBAN with its holder once every field and photo is
            // given.
            server.WaitFor("registered IBAN FR7630006000011234567890189 for Jean Dupont");
        }
    }
}
