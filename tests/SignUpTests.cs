/*
 * Drives the app as a process through the seven sign-up screens against a stub server. It checks
 * the full path to the home page, the alert each step gives for missing or wrong input, and
 * signing up again on a new phone. Entry fields and switches are addressed by their position on
 * the screen. SignUpAgain replays the steps for a registered number and checks that each screen
 * comes filled with what the server sent back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Xunit;

namespace PeldaRix.Tests
{
    /// <summary>
    /// Sign-up from a fresh start to the home page (issue 6), through the start and the screens.
    /// </summary>
    public class SignUpTests
    {
        /// <summary>
        /// Points PELDARIX_CAMERA_IMAGE at the photo.png placed next to the test assembly.
        /// </summary>
        private static readonly Dictionary<string, string> Settings = new Dictionary<string, string> { ["PELDARIX_CAMERA_IMAGE"] = Path.Combine(AppContext.BaseDirectory, "photo.png") };

        /// <summary>
        /// Each call gives a new, unique folder under the temp path, so launches share data only
        /// when one path is reused.
        /// </summary>
        private static string NewData() => Path.Combine(Path.GetTempPath(), "peldarix-" + Guid.NewGuid());

        [Fact]
        public void A_new_driver_signs_up_to_the_home_page_and_lands_there_after_a_restart()
        {
            string data = Path.Combine(Path.GetTempPath(), "peldarix-" + Guid.NewGuid());
            var settings = new Dictionary<string, string> { ["PELDARIX_CAMERA_IMAGE"] = Path.Combine(AppContext.BaseDirectory, "photo.png") };
            using var server = new Server();
            using (var app = new App(server.Url, data, settings))
            {
                app.SignUp(server, "0612345678");
            }
            // Same data folder: the relaunch goes straight to RootPage showing LIBRE.
            using (var app = new App(server.Url, data, settings))
                app.Page("RootPage", "LIBRE");
        }

        [Fact]
        public void Each_step_refuses_what_is_missing_or_wrong_with_its_alert_and_stays()
        {
            using var server = new Server();
            using var app = new App(server.Url, NewData(), Settings);
            app.Page("LoginPage01Phone");
            // A six-digit number is refused with the phone alert.
            app.Type("Entry", "061234");
            app.Tap("VALIDER");
            app.Alert("numéro de téléphone français valide", "OK");
            app.Type("Entry", "0622222222");
            app.Page("LoginPage01Phone");
            app.Tap("VALIDER");
            app.Page("LoginPage02PhoneValidation");
            // Adding a digit makes the code wrong.
            app.Type("Entry", server.SmsCode("0622222222") + "9");
            app.Tap("VALIDER");
            app.Alert("vérifier le code sms", "OK");
            app.Type("Entry", server.SmsCode("0622222222"));
            app.Page("LoginPage02PhoneValidation");
            app.Tap("VALIDER");
            app.Page("LoginPage03Basics");
            app.Tap("VALIDER");
            app.Alert("remplir tous les champs", "OK");
            app.Type("Entry", "Jean", 1);
            app.Type("Entry", "Dupont", 2);
            // An email without @ is refused before the terms switch is checked.
            app.Type("Entry", "jean.example.org", 3);
            app.Tap("VALIDER");
            app.Alert("L'email n'est pas valide", "OK");
            app.Type("Entry", "jean@example.org", 3);
            app.Tap("VALIDER");
            app.Alert("Les CGU doivent être acceptées", "OK");
            app.Tap("les CGU");
            app.Page("LegalPage", "WebView: Conditions Générales d'Utilisation - Chauffeur");
            app.Send("back");
            app.Page("LoginPage03Basics", "jean@example.org");
            app.Toggle("Switch");
            app.Tap("VALIDER");
            app.Page("LoginPage04Paperwork");
            // Typing in the first field opens the city code modal, and back closes it without a
            // choice.
            app.Type("Entry", "P", 1);
            app.Page("CityCodeSelectionModal");
            app.Send("back");
            app.Page("LoginPage04Paperwork");
            // Fields 2 to 6 are filled but no city is chosen yet, so the form is still refused.
            for (int field = 2; field <= 6; field++) app.Type("Entry", "75", field);
            app.Tap("VALIDER");
            app.Alert("remplir tous les champs", "OK");
            app.Type("Entry", "Paris", 1);
            app.Page("CityCodeSelectionModal", "Item: Paris");
            app.Tap("Item: Paris");
            app.Page("LoginPage04Paperwork", "Paris (75)");
            app.Tap("VALIDER");
            app.Page("LoginPage05Vehicle");
            app.Type("Entry", "Peugeot", 1);
            app.Tap("VALIDER");
            // With only the brand filled, one alert lists every missing field.
            app.Alert("Le modèle du véhicule est obligatoire La couleur du véhicule est obligatoire Le nombre de siège", "OK");
            app.Type("Entry", "508", 2);
            app.Page("LoginPage05Vehicle");
            app.Type("Entry", "Noir", 3);
            // A seat count that is not a number is refused.
            app.Type("Entry", "quatre", 4);
            app.Tap("VALIDER");
            app.Alert("Le nombre de siège", "OK");
            app.Type("Entry", "4", 4);
            app.Page("LoginPage05Vehicle");
            app.Tap("VALIDER");
            app.Page("LoginPage06Justificatory");
            app.Tap("VALIDER");
            app.Page("LoginPage07StartScheduler");
            foreach (int day in new[] { 1, 2, 3 }) app.Toggle("Switch: on", day);
            app.Tap("VALIDER");
            app.Alert("au minimum 3 jours", "OK");
            app.Toggle("Switch: off", 1);
            app.Page("LoginPage07StartScheduler");
        }

        [Fact]
        public void A_driver_signing_up_again_gets_back_the_schedule_as_last_sent()
        {
            using var server = new Server();
            using (var app = new App(server.Url, NewData(), Settings))
                app.SignUp(server, "0633333333");
            string data = NewData();
            using (var app = new App(server.Url, data, Settings))
            {
                SignUpAgain(app, server, "0633333333");
                // Turns off the first day, which the next assertion ties to Monday, before sending
                // the schedule.
                app.Toggle("Switch: on", 1);
                app.Tap("VALIDER");
                app.Page("RootPage");
                // The database file is read as text and must hold no Monday WeekDay entry.
                Assert.DoesNotMatch("\"WeekDay\":\\s*\"Monday\"", File.ReadAllText(Path.Combine(data, "peldarix.realm")));
            }
            using (var app = new App(server.Url, NewData(), Settings))
            {
                SignUpAgain(app, server, "0633333333");
                // A third phone must see Monday off and Tuesday on, as last sent.
                Assert.Matches("Switch: off\n.*Lundi(.|\n)*Switch: on\n.*Mardi", app.Screen);
            }
        }

        /// <summary>
        /// A registered driver signs in on a new phone and goes through the steps as fetched, up to the start times.
        /// </summary>
        private static void SignUpAgain(App app, Server server, string phone)
        {
            app.Page("LoginPage01Phone");
            app.Type("Entry", phone);
            app.Tap("VALIDER");
            app.Page("LoginPage02PhoneValidation");
            app.Type("Entry", server.SmsCode(phone));
            app.Tap("VALIDER");
            app.Page("LoginPage03Basics", "Jean");
            app.Toggle("Switch");
            app.Tap("VALIDER");
            app.Page("LoginPage04Paperwork", "Entry: Paris");
            app.Tap("VALIDER");
            app.Page("LoginPage05Vehicle", "Peugeot");
            app.Tap("VALIDER");
            app.Page("LoginPage06Justificatory");
            app.Tap("VALIDER");
            app.Page("LoginPage07StartScheduler");
        }
    }
}
