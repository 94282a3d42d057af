using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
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

        internal static Dictionary<string, string> Camera() =>
            new Dictionary<string, string> { ["PELDARIX_CAMERA_IMAGE"] = Path.Combine(AppContext.BaseDirectory, "photo.png") };

        private static void Open(App app, string row, string page)
        {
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
            Assert.DoesNotContain("@example.org", app.Page("AccountPage", "Ville d'attribution"));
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
            string token = Regex.Match(File.ReadAllText(Path.Combine(data, "peldarix.realm")), "\"AuthToken\": \"(\\w+)\"").Groups[1].Value;
            using var http = new HttpClient { BaseAddress = new Uri(server.Url) };
            string account = "";
            for (int i = 0; i < 50 && !account.Contains("nouveau@example.org"); i++, Thread.Sleep(200))
                account = http.GetStringAsync(token + "/drivers/account-data").Result;
            Assert.Contains("\"ADSInsee\":\"13055\"", account);

            // The server gone, the page shows what the phone stored and a save fails with its alert.
            server.Dispose();
            Open(app, "Mon compte", "AccountPage");
            app.Tap("Compte");
            app.Page("AccountPage", "nouveau@example.org");
            app.Tap("Enregistrer");
            app.Alert("merci de vérifier vos informations", "OK");
        }

        [Fact]
        public void The_ride_history_of_a_driver_without_rides_shows_the_total_and_the_empty_state_whatever_the_filter()
        {
            using var server = new Server();
            using var app = new App(server.Url, NewData(), Camera());
            app.SignUp(server, "0620000003");
            Open(app, "Mon historique", "RideHistoryPage");
            Assert.Contains("Total des courses : 0", app.Screen);
            Assert.Contains(DateTime.Today.AddDays(-7).ToString("yyyy-MM-dd"), app.Screen);
            app.Toggle("Switch: off", 1);
            Assert.Contains("Vous n'avez pas de courses.", app.Page("RideHistoryPage", "Switch: on"));
            app.Toggle("Switch: off", 1);
            Assert.Contains("Vous n'avez pas de courses.", app.Page("RideHistoryPage", "Switch: on"));
        }

        [Fact]
        public void Cashing_shows_the_balance_refuses_a_transfer_without_money_lists_what_the_iban_form_misses_and_uploads_it()
        {
            using var server = new Server();
            using var app = new App(server.Url, NewData(), Camera());
            app.SignUp(server, "0620000004");
            Open(app, "Mes Encaissements", "CashingPage");
            Assert.Contains("Label: 0.00", app.Screen);
            app.Tap("] Button:");
            app.Alert("Si vous n'avez pas renseigner vos informations de transfert", "OK");
            app.Tap("IBAN du Compte");
            app.Page("CashingPage", "Valider");
            app.Tap("Photo RIB");
            app.WaitFor("^CAMERA .*IBAN_");
            app.Tap("Valider");
            string alert = app.Alert("du verso de votre carte national d'identité", "OK");
            Assert.Contains("Veuillez remplir le champ du titulaire", alert);
            Assert.DoesNotContain("photographie de votre IBAN", alert);
            app.Type("Nom du titulaire", "Jean Dupont");
            app.Type("N° IBAN", "FR7630006000011234567890189");
            app.Tap("Photo CNI ou");
            app.Tap("Photo Verso");
            app.Tap("Valider");
            server.WaitFor("registered IBAN FR7630006000011234567890189 for Jean Dupont");
        }
    }
}
