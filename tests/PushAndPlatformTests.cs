/*
 * Runs the app as a separate process against a stub server and follows its output, to check what
 * it does at launch and around push messages. The cases are a logout forced by a server that no
 * longer knows the device token, commands passed as ExecCode/HailId launch arguments, the
 * recommended and forced update checks, the device prompts for battery, background data and
 * notifications, push token registration with a hail notification, and the out-of-hours alarm that
 * brings a backgrounded app back. Several App instances in a row share one data folder, which
 * plays restarts on the same phone. The Camera, NewData and Hail helpers come in through the
 * static import of MenuTests. Each Alert, Page and WaitFor call waits for the next matching output
 * line, so their order must follow the order in which the app shows things.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using Xunit;
using static PeldaRix.Tests.MenuTests;

namespace PeldaRix.Tests
{
    /// <summary>
    /// Logout, the push commands given at launch and the platform checks at start (issue 8, items 6-7; issue 5's
    /// launch extras), through the start and the screens.
    /// </summary>
    public class PushAndPlatformTests
    {
        /// <summary>
        /// The server replacement with its settings (PELDARIX_SERVER_*), on a free port.
        /// </summary>
        private static Program ServerWith(out string url, params string[] settings)
        {
            // The URL ends with a slash so that relative routes join beneath it, and its port
            // comes from Program.FreePort.
            url = "http://127.0.0.1:" + Program.FreePort() + "/";
            // Each named setting becomes an environment variable. Names ending in VERSION get
            // "2.0" and every other name gets "1", so "PELDARIX_SERVER_APP_VERSION" gives "2.0"
            // and "PELDARIX_SERVER_FORCE_UPGRADE" gives "1".
            var env = settings.ToDictionary(s => s, s => s.EndsWith("VERSION") ? "2.0" : "1");
            // The server is also given its own URL through PELDARIX_API_URL.
            env["PELDARIX_API_URL"] = url;
            var server = new Program("stubs/Server", "PeldaRix.Server", env);
            // Blocks until the server prints its listening line, so an app started right after
            // finds the port open.
            server.WaitFor("Now listening on");
            return server;
        }

        /// <summary>
        /// Whether the app's process ends within ten seconds (its input can no longer be written).
        /// </summary>
        private static bool Exited(App app)
        {
            // Fifty tries 200 ms apart make the ten-second limit. The sleep in the increment runs
            // only after a try that did not return, and "wait 0" is a harmless command used as the
            // write probe.
            for (int i = 0; i < 50; i++, Thread.Sleep(200))
                try { app.Send("wait 0"); } catch (IOException) { return true; }
            return false;
        }

        [Fact]
        public void A_driver_logged_out_by_an_unknown_token_signs_up_again_and_the_push_ForceLogout_at_launch_logs_out()
        {
            string data = NewData();
            int port = Program.FreePort();
            // A fixed port lets a fresh server be started later at the same URL.
            var server = new Server(port);
            using (var app = new App(server.Url, data, Camera()))
            {
                app.SignUp(server, "0620000010");
                // Replacing the server on the same port gives the app a server that does not know
                // its token. Its next call then leads to the logout alert.
                server.Dispose();
                server = new Server(port);
                app.Alert("nous devons vous déconnecter", "OK");
                // After that alert the driver signs up again under a second number, against the
                // new server.
                app.SignUp(server, "0620000011");
            }
            // Same data folder, now with the launch arguments a push delivered at start would
            // carry.
            using (var app = new App(server.Url, data, Camera(), "ExecCode=a:ForceLogout", "HailId=1"))
            {
                app.Alert("Le système nécessite une déconexion", "OK");
                app.Page("LoginPage01Phone");
                // The escaped parenthesis matches a literal one in the server log; the token
                // removal and the sign-out are both expected for the second number.
                server.WaitFor("0620000011\\) unregistered push device token-");
                server.WaitFor("0620000011\\) signed out");
            }
            server.Dispose();
        }

        [Fact]
        public void The_push_commands_at_launch_upload_the_database_purge_it_and_reset_the_status()
        {
            string data = NewData();
            using var server = new Server();
            using (var app = new App(server.Url, data, Camera()))
                app.SignUp(server, "0620000012");
            // Each command runs in its own launch over the same data. Both show their alert, pass
            // through LoadingPage and upload the local database file, whose name and byte count
            // the pattern checks.
            foreach (var (code, text) in new[] { ("a:UploadDatabase", "opération de maintenance"), ("a:ForcePurge", "rafraîchissement complet") })
                using (var app = new App(server.Url, data, null, "ExecCode=" + code, "HailId=1"))
                {
                    app.Alert(text, "OK");
                    app.Page("LoadingPage");
                    server.WaitFor("uploaded its local database: .*\\.realm \\(\\d+ bytes\\)");
                }
            using (var app = new App(server.Url, data, null, "ExecCode=a:ResetStatus", "HailId=1"))
            {
                app.Page("RootPage");
                // Gives the app time to act on ResetStatus before it is closed and its database is
                // read.
                Thread.Sleep(3000);
            }
            // The row was "free"; it is gone, or made anew by a status report since.
            var status = JsonNode.Parse(File.ReadAllText(Path.Combine(data, "peldarix.realm"))).AsArray()
                .SingleOrDefault(r => r["Type"].GetValue<string>().StartsWith("PeldaRix.Services.DriverStatusDto"));
            Assert.Null(status?["Row"]["Status"]);
        }

        [Fact]
        public void The_update_check_asks_for_a_recommended_version_and_forces_a_required_one_with_its_logout()
        {
            // Recommended update over two launches: refusing leaves the login page, and accepting
            // opens the store page, after which the process must end.
            using (var server = ServerWith(out string url, "PELDARIX_SERVER_APP_VERSION", "PELDARIX_SERVER_RECOMMEND_UPGRADE"))
            {
                using (var app = new App(url, NewData()))
                {
                    app.Alert("Une mise à jour est disponible", "NON");
                    app.Page("LoginPage01Phone");
                }
                using (var app = new App(url, NewData()))
                {
                    app.Alert("Une mise à jour est disponible", "OUI");
                    app.WaitFor("^OPEN android.intent.action.VIEW https://play.google.com/store/apps/details\\?id=");
                    Assert.True(Exited(app));
                }
            }
            // A forced update with forced logout shows one OK alert, then opens the store and
            // ends.
            using (var server = ServerWith(out string url, "PELDARIX_SERVER_APP_VERSION", "PELDARIX_SERVER_FORCE_UPGRADE", "PELDARIX_SERVER_FORCE_LOGOUT"))
            using (var app = new App(url, NewData()))
            {
                app.Alert("doit être effectuée. La nouvelle mise à jour nécessite une déconexion", "OK");
                app.WaitFor("^OPEN android.intent.action.VIEW https://play.google.com/store/apps/details\\?id=");
                Assert.True(Exited(app));
            }
        }

        [Fact]
        public void The_device_prompts_at_start_battery_remembered_later_background_data_and_notifications()
        {
            string data = NewData();
            var settings = Camera();
            // These two flags make the app see battery optimisation and background data
            // restriction as active.
            settings["PELDARIX_BATTERY_OPTIMIZED"] = "1";
            settings["PELDARIX_BACKGROUND_RESTRICTED"] = "1";
            using var server = new Server();
            using (var app = new App(server.Url, data, settings))
            {
                // The battery prompt is put off here; the second launch checks that it is not
                // asked again.
                app.Alert("Optimisation de la batterie", "Plus tard");
                app.Alert("Restriction de données", "Oui");
                // Answering yes to the data restriction prompt opens the system settings screen
                // for it.
                app.WaitFor("^OPEN android.settings.IGNORE_BACKGROUND_DATA_RESTRICTIONS_SETTINGS package:");
                app.SignUp(server, "0620000013");
            }
            // Second launch: the restriction is cleared and notifications are off, so only the
            // notification prompt should appear.
            settings["PELDARIX_BACKGROUND_RESTRICTED"] = "0";
            settings["PELDARIX_NOTIFICATIONS"] = "0";
            using (var app = new App(server.Url, data, settings))
            {
                app.Alert("merci d'accepter les notifications", "OK");
                app.WaitFor("^OPEN android.settings.APPLICATION_DETAILS_SETTINGS package:");
                app.Page("RootPage");
                Assert.DoesNotContain("Optimisation de la batterie", app.Output);
            }
        }

        [Fact]
        public void A_registered_driver_s_push_token_is_registered_and_a_hail_rings_its_notification_on_a_screen_that_refuses_back()
        {
            using var server = new Server();
            using var app = new App(server.Url, NewData(), Camera());
            app.SignUp(server, "0620000014");
            // The server log must show the token registered before a hail is sent.
            server.WaitFor("0620000014\\) registered push device token-");
            Hail(server, "0690000014");
            app.WaitFor("^NOTIFICATION Nouvelle course Solvavan: Vous avez reçu une course");
            app.Page("Hail01Received");
            // Back is sent on the hail screen, and the page must stay the same.
            app.Send("back");
            app.Page("Hail01Received");
        }

        [Fact]
        public void The_app_in_the_background_is_brought_back_by_its_alarm_at_the_driver_s_next_start_of_activity()
        {
            string data = NewData();
            DateTime start;
            using var server = new Server();
            using (var app = new App(server.Url, data, Camera()))
            {
                app.SignUp(server, "0620000015");
                app.Send("menu");
                app.Page("MenuPage");
                app.Tap("Mon compte");
                app.Page("AccountPage");
                app.Tap("Jours & Heures");
                app.Page("AccountPage", "Lundi");
                // Today's start in the coming minute or the next, when this one is nearly gone.
                start = DateTime.Now.AddMinutes(DateTime.Now.Second < 40 ? 1 : 2);
                // DayOfWeek numbers Sunday as 0, which is mapped to 7, giving a Monday-first index
                // 1 to 7 for the day's time field.
                app.Type("Time:", start.ToString("H:mm"), (int)start.DayOfWeek == 0 ? 7 : (int)start.DayOfWeek);
                // The screen is expected to show two-digit hours, although the entry was typed as
                // H:mm.
                app.Page("AccountPage", start.ToString("HH:mm"));
                app.Tap("Enregistrer");
                Thread.Sleep(3000);
            }
            using (var app = new App(server.Url, data))
            {
                // Relaunched before the start time, the app warns that activity is outside the
                // hours.
                app.WaitFor("^!!! ALERT Important \\| Activité en dehors des heures");
                Thread.Sleep(1000);
                app.Send("answer Ok");
                app.Page("AccountPage");
                app.Send("sleep");
                app.Send("menu");
                app.WaitFor("the app is in the background");
                // Sleeps until second 5 of the start minute; for example, a start of 10:16:25
                // gives 10:16:05. By then the alarm should have brought the app back, so the menu
                // opens.
                Thread.Sleep(start.AddSeconds(5 - start.Second) - DateTime.Now);
                app.Send("menu");
                app.Page("MenuPage");
            }
        }
    }
}
