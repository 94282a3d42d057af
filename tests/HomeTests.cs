/*
 * Tests the registered driver's home page against a live server. Each test signs a driver up in a
 * fresh data folder, then changes something the app reads: the GPS setting, a network state file,
 * the location permission or the stored data file. It then watches the screens, alerts and server
 * log. Two tests start a second App on the same folder so it finds the first one's account under
 * changed settings. The tracking test registers a traveller with raw HTTP calls and hails near the
 * reported GPS position.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json.Nodes;
using Xunit;

namespace PeldaRix.Tests
{
    /// <summary>
    /// The home page of a registered driver (issue 7, items 1 and 2): arrival checks, availability, network, tracking.
    /// </summary>
    public class HomeTests
    {
        private static string NewData() => Path.Combine(Path.GetTempPath(), "peldarix-" + Guid.NewGuid());

        [Fact]
        public void The_availability_button_turns_the_driver_occupied_and_free_on_the_server_and_needs_the_GPS()
        {
            string data = NewData();
            // The same dictionary is reused for the second App after adding a GPS setting.
            var settings = new Dictionary<string, string> { ["PELDARIX_CAMERA_IMAGE"] = Path.Combine(AppContext.BaseDirectory, "photo.png") };
            using var server = new Server();
            using (var app = new App(server.Url, data, settings))
            {
                app.SignUp(server, "0620000001");
                app.Tap("LIBRE");
                app.Page("RootPage", "OCCUPÉ");
                server.WaitFor("0620000001\\) is occupied");
                app.Tap("OCCUPÉ");
                app.Page("RootPage", "LIBRE");
                server.WaitFor("0620000001\\) is free");
            }
            // With GPS off, the second App on the same data alerts at start and again when the
            // driver tries to become free, and the page stays LIBRE.
            settings["PELDARIX_GPS"] = "off";
            using (var app = new App(server.Url, data, settings))
            {
                app.Alert("GPS inactif", "Ok");
                app.Page("RootPage", "LIBRE");
                app.Tap("LIBRE");
                app.Alert("GPS inactif", "Ok");
            }
        }

        [Fact]
        public void Losing_the_network_makes_a_free_driver_occupied_and_its_return_free_again()
        {
            // The app reads its network state from this temp file: "Internet" means connected,
            // "None" means no network.
            string network = Path.GetTempFileName();
            File.WriteAllText(network, "Internet");
            var settings = new Dictionary<string, string>
            {
                ["PELDARIX_CAMERA_IMAGE"] = Path.Combine(AppContext.BaseDirectory, "photo.png"),
                ["PELDARIX_NETWORK_FILE"] = network
            };
            using var server = new Server();
            using var app = new App(server.Url, NewData(), settings);
            app.SignUp(server, "0620000002");
            // Writing "None" after sign-up makes the free driver occupied with an alert; writing
            // "Internet" back makes it free again.
            File.WriteAllText(network, "None");
            app.Page("RootPage", "OCCUPÉ");
            app.Alert("Perte de réseau", "OK");
            File.WriteAllText(network, "Internet");
            app.Page("RootPage", "LIBRE");
        }

        [Fact]
        public void At_arrival_the_weekly_declaration_the_schedule_and_the_position_setting_are_checked_in_turn()
        {
            // peldarix.realm in the data folder is a JSON array of rows, each with a Type and a
            // Row, edited here between the two app starts.
            string data = NewData(), file = Path.Combine(data, "peldarix.realm");
            var settings = new Dictionary<string, string> { ["PELDARIX_CAMERA_IMAGE"] = Path.Combine(AppContext.BaseDirectory, "photo.png") };
            using var server = new Server();
            using (var app = new App(server.Url, data, settings))
                app.SignUp(server, "0620000003");
            // Last declaration eight days ago, and no start time for today.
            var rows = JsonNode.Parse(File.ReadAllText(file)).AsArray();
            // Every schedule row for today's weekday is removed, so the next start finds no hours
            // for today; ToList lets the array be changed while iterating.
            foreach (var row in rows.Where(r => r["Row"]["WeekDay"]?.GetValue<string>() == DateTime.Today.DayOfWeek.ToString()).ToList())
                rows.Remove(row);
            // A declaration date eight days old makes the start ask for the weekly declaration
            // again.
            rows.Single(r => r["Type"].GetValue<string>().Contains("UserCredentialsDto"))["Row"]["LastValidateJustificatoryDate"] = DateTimeOffset.Now.AddDays(-8);
            File.WriteAllText(file, rows.ToJsonString());
            settings["PELDARIX_PERMISSION_LOCATION"] = "Denied";
            using (var app = new App(server.Url, data, settings))
            {
                app.Alert("GPS inactif", "Ok");
                // The checks come in turn: the GPS alert, the declaration question answered by
                // "answer Oui", the schedule alert leading to AccountPage, then the permission
                // alert opening the app settings.
                app.WaitFor("^!!! ALERT Important \\| Je déclare");
                app.Page("RootPage");
                app.Send("answer Oui");
                app.Alert("Activité en dehors des heures", "Ok");
                app.Page("AccountPage");
                app.Alert("Toujours", "OK");
                app.WaitFor("^OPEN app-settings:");
            }
            var declared = JsonNode.Parse(File.ReadAllText(file)).AsArray().Single(r => r["Type"].GetValue<string>().Contains("UserCredentialsDto"));
            // Answering yes stored a fresh declaration date, checked to be less than five minutes
            // old.
            Assert.True(declared["Row"]["LastValidateJustificatoryDate"].GetValue<DateTimeOffset>() > DateTimeOffset.Now.AddMinutes(-5));
        }

        [Fact]
        public void Tracking_reports_the_position_and_brings_back_the_hail_a_traveller_makes_nearby()
        {
            // The app reports this fixed GPS position; the traveller below hails a short distance
            // from it.
            var settings = new Dictionary<string, string>
            {
                ["PELDARIX_CAMERA_IMAGE"] = Path.Combine(AppContext.BaseDirectory, "photo.png"),
                ["PELDARIX_GPS"] = "45.764,4.8357,5"
            };
            using var server = new Server();
            using var app = new App(server.Url, NewData(), settings);
            app.SignUp(server, "0620000004");
            server.WaitFor("0620000004\\) is free");
            using var http = new HttpClient { BaseAddress = new Uri(server.Url) };
            // Phone registration returns an initial token; validating it with the SMS code the
            // server holds returns the traveller's token as a JSON string, hence the Trim of
            // quotes.
            var initial = http.PostAsJsonAsync("account/register/phone", new { SystemType = "Traveller", Platform = "Android", PhoneNumber = "0720000004", DeviceUniqueId = "t4" })
                .Result.Content.ReadFromJsonAsync<JsonObject>().Result["UserInitialToken"];
            string token = http.GetStringAsync($"account/register/{initial}/Traveller/validate/{server.SmsCode("0720000004")}").Result.Trim('"');
            http.PostAsJsonAsync(token + "/travellers/register/basics", new { Firstname = "Marie", Lastname = "Curie", Email = "marie@example.org" }).Result.EnsureSuccessStatusCode();
            http.PostAsJsonAsync(token + "/hails/register/solvavan", new { TravellerLocationLatitude = 45.765, TravellerLocationLongitude = 4.836 }).Result.EnsureSuccessStatusCode();
            // The server logs which driver it matched to the hail and how far away, before the
            // phone shows the notification.
            server.WaitFor("-> Driver Jean Dupont \\(0620000004\\), \\d+ m away");
            app.WaitFor("^NOTIFICATION Nouvelle course Solvavan: Vous avez reçu une course Solvavan !");
            app.Page("Hail01Received", "Vous avez une nouvelle course");
        }
    }
}
