/*
 * Drives the driver app end to end against a live test server: each test starts a Server and an
 * App with a fresh data folder and the test camera image. It signs the driver up and plays the
 * traveller with a Traveller making HTTP calls. The private helpers build on one another in order.
 * Hailed waits for the driver to be free and hails, Accepted accepts, Incoming has the traveller
 * confirm, and OnBoard picks the customer up and maps the hail to its ride. Each later step
 * therefore starts from the home page and reuses the earlier ones. Several tests rely on timeouts,
 * with screen waits of 35 s covering the phone's 30 s hail window.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace PeldaRix.Tests
{
    /// <summary>
    /// Hails and rides (issue 7, items 3 to 9): a registered driver on the home page gets a traveller's hail with its next
    /// position report and goes through the hail and ride screens; the traveller is played with HTTP calls.
    /// </summary>
    public class HailAndRideTests
    {
        /// <summary>
        /// The app reads PELDARIX_CAMERA_IMAGE and returns the photo.png beside the test binaries
        /// whenever it takes a photo; the dictionary is shared by every test here and never
        /// changed.
        /// </summary>
        private static readonly Dictionary<string, string> Camera = new Dictionary<string, string> { ["PELDARIX_CAMERA_IMAGE"] = Path.Combine(AppContext.BaseDirectory, "photo.png") };

        /// <summary>
        /// Each call gives a new folder path under the temp directory, so an App starts with no
        /// stored account or screen unless a test passes the same path again, as the restart test
        /// does.
        /// </summary>
        private static string NewData() => Path.Combine(Path.GetTempPath(), "peldarix-" + Guid.NewGuid());

        /// <summary>Once the server holds the driver free, the traveller hails and the hail screen opens.</summary>
        private static string Hailed(Server server, App app, Traveller traveller, int payMethod = 1, string phone = "0698765432")
        {
            // Hailing before the server logs the driver as free could leave the hail without a
            // driver; the pattern is a regex anchored at the end of the log line.
            server.WaitFor(" is free$");
            string hail = traveller.Hail(payMethod, phone);
            // The hail screen arrives only with the driver's next position report, so this wait
            // allows 20 s instead of the default.
            app.Page("Hail01Received", "Votre client est à moins de 47 mètres", 20);
            return hail;
        }

        private static string Accepted(Server server, App app, Traveller traveller, int payMethod = 1, string phone = "0698765432")
        {
            string hail = Hailed(server, app, traveller, payMethod, phone);
            // Button 1 on the hail screen accepts; button 2 declines, as the first test shows.
            app.Tap("Button", 1);
            app.Page("Hail02CustomerConfirm");
            return hail;
        }

        private static string Incoming(Server server, App app, Traveller traveller, int payMethod = 1, string phone = "0698765432")
        {
            string hail = Accepted(server, app, traveller, payMethod, phone);
            // true confirms the ride; false is the traveller refusing, which the second test turns
            // into the cancelled screen.
            traveller.Confirm(hail, true);
            app.Page("Hail03Incoming", "1 Rue de Rivoli, 75004 Paris");
            return hail;
        }

        private static string OnBoard(Server server, App app, Traveller traveller, int payMethod = 1)
        {
            string hail = Incoming(server, app, traveller, payMethod);
            // The second button whose label follows "] Button: " marks the customer as picked up;
            // RideId then maps the hail to the ride the server opened.
            app.Tap("] Button: ", 2);
            app.Page("Ride01Ongoing", "18 Rue de Dunkerque, 75010 Paris");
            return traveller.RideId(hail);
        }

        private static void Rate(Server server, App app, string ride)
        {
            // Picker index 3 is shown as "Client incorrect", which the server logs below as a
            // rating of 0 with the typed courtesy comment.
            app.Send("pick " + app.Element("Picker") + " 3");
            app.Page("Ride03Notation", "Client incorrect");
            app.Type("Editor", "Impoli");
            app.Page("Ride03Notation", "Impoli");
            app.Tap("] Button: ");
            app.Page("RootPage", "LIBRE");
            // Parentheses are escaped because WaitFor takes a regex; the page returns to LIBRE
            // before the server log is checked.
            server.WaitFor($"ride {ride}: rated 0 by the driver \\(Courtesy: Impoli\\)");
        }

        [Fact]
        public void The_driver_accepts_declines_or_lets_a_hail_run_out()
        {
            // the server gives up on the driver after the phone's 30 s, so the phone's report of its run-out comes first
            using var server = new Server(new Dictionary<string, string> { ["PELDARIX_SERVER_HAIL_TIMEOUT"] = "33" });
            using var app = new App(server.Url, NewData(), Camera);
            app.SignUp(server, "0610000001");
            using var traveller = new Traveller(server, "0620000001");

            string declined = Hailed(server, app, traveller);
            // Declining leaves the driver occupied, so each following round taps OCCUPÉ first to
            // make the driver free again before Hailed waits for it.
            app.Tap("Button", 2);
            app.Page("RootPage", "OCCUPÉ");
            server.WaitFor($"hail {declined}: declined_by_taxi");

            app.Tap("OCCUPÉ");
            string unanswered = Hailed(server, app, traveller);
            // Nothing is tapped here: after the phone's 30 s the app gives up on the hail and
            // returns home as occupied, within the 35 s allowed.
            app.Page("RootPage", "OCCUPÉ", 35);
            // The server's own 33 s timeout ends later than the phone's, so its timeout_taxi line
            // comes after the home page changed.
            server.WaitFor($"hail {unanswered}: timeout_taxi");

            app.Tap("OCCUPÉ");
            string accepted = Hailed(server, app, traveller);
            app.Tap("Button", 1);
            app.Page("Hail02CustomerConfirm");
            server.WaitFor($"hail {accepted}: accepted_by_taxi");
        }

        [Fact]
        public void The_traveller_declines_lets_it_time_out_or_confirms()
        {
            using var server = new Server();
            using var app = new App(server.Url, NewData(), Camera);
            app.SignUp(server, "0610000002");
            using var traveller = new Traveller(server, "0620000002");

            // Accepted returns the hail id, which the traveller then refuses instead of
            // confirming.
            traveller.Confirm(Accepted(server, app, traveller), false);
            app.Page("Hail03TravellerCanceled", "COURSE ANNULÉE");
            app.Tap("Button");
            app.Page("RootPage", "LIBRE");

            Accepted(server, app, traveller);
            // Without any confirmation the app shows the not-confirmed screen and then goes home,
            // each within 35 s.
            app.Page("Hail03TravellerTimeout", "COURSE NON CONFIRMÉE", 35);
            app.Page("RootPage", "LIBRE", 35);

            Incoming(server, app, traveller);
            // The server is disposed before the pick-up tap, so the tap's request fails;
            // Assert.Throws expects no "!!! ERROR" line within 5 s, making WaitFor time out.
            server.Dispose();
            app.Tap("] Button: ", 2);
            Assert.Throws<TimeoutException>(() => app.WaitFor("^!!! ERROR", 5));
        }

        [Fact]
        public void On_the_way_the_driver_calls_the_customer_or_cancels_and_the_traveller_may_cancel()
        {
            using var server = new Server();
            using var app = new App(server.Url, NewData(), Camera);
            app.SignUp(server, "0610000003");
            using var traveller = new Traveller(server, "0620000003");

            // An empty phone number makes Contacter raise an alert instead of a call.
            string hail = Incoming(server, app, traveller, phone: "");
            app.Tap("Contacter");
            app.Alert("pas renseigné de numéro", "OK");
            // The third button opens the problem screen where the driver cancels with a reason.
            app.Tap("] Button: ", 3);
            app.Page("Hail04TravellerProblem");
            // Picker index 1 is "Client absent", which the server records as no_show with the
            // typed text.
            app.Send("pick " + app.Element("Picker") + " 1");
            app.Page("Hail04TravellerProblem", "Client absent");
            app.Type("Editor", "Personne");
            app.Page("Hail04TravellerProblem", "Personne");
            app.Tap("] Button: ");
            app.Page("RootPage", "LIBRE");
            server.WaitFor($"hail {hail}: cancelled by the driver \\(no_show: Personne\\)");
            // The server logs both the driver's reason and the hail's new state for the same
            // cancel.
            server.WaitFor($"hail {hail}: incident_taxi");

            hail = Incoming(server, app, traveller);
            app.Tap("Contacter");
            // With the default phone number, Contacter makes the app print a CALL line with that
            // number.
            app.WaitFor("^CALL 0698765432$");
            traveller.CancelHail(hail);
            app.Page("Hail03TravellerCanceled", "COURSE ANNULÉE");
        }

        [Fact]
        public void A_ride_paid_cash_or_in_app_ends_with_the_rating_and_the_in_app_money_is_cashed_out()
        {
            using var server = new Server();
            using var app = new App(server.Url, NewData(), Camera);
            app.SignUp(server, "0610000004");
            using var traveller = new Traveller(server, "0620000004");

            // With the default pay method the end button goes straight to the rating screen;
            // method 3 below passes through Ride02Outboarding for an amount.
            string ride = OnBoard(server, app, traveller);
            app.Tap("] Button: ");
            app.Page("Ride03Notation");
            server.WaitFor($"ride {ride}: closed");
            Rate(server, app, ride);

            ride = OnBoard(server, app, traveller, 3);
            app.Tap("] Button: ");
            app.Page("Ride02Outboarding");
            // The amount is typed with a decimal comma and shown back as 23.5.
            app.Type("Entry", "23,5");
            app.Page("Ride02Outboarding", "23.5");
            app.Tap("] Button: ");
            server.WaitFor($"ride {ride}: amount 23.5 EUR");
            // A tip of 2 on the 23.5 fare gives the 25.5 payment the alert announces.
            Assert.True(traveller.SetTip(ride, 2));
            Assert.True(traveller.ValidatePayment(ride));
            app.Alert("paiement de 25.5 €", "OK");
            app.Page("Ride02Outboarding", "Clôturer");
            app.Tap("] Button: ");
            app.Page("Ride03Notation");
            server.WaitFor($"ride {ride}: closed");
            Rate(server, app, ride);

            MenuTests.Open(app, "Mes Encaissements", "CashingPage");
            // The balance after the in-app ride reads 24.60; the cash-out below moves exactly that
            // amount and leaves 0.00.
            app.Page("CashingPage", "Label: 24.60");
            app.Tap("IBAN du Compte");
            app.Page("CashingPage", "Valider");
            app.Type("Nom du titulaire", "Jean Dupont");
            app.Type("N° IBAN", "FR7630006000011234567890189");
            // Each photo field is filled by the camera image set in Camera.
            foreach (string photo in new[] { "Photo RIB", "Photo CNI ou", "Photo Verso" }) app.Tap(photo);
            app.Tap("Valider");
            server.WaitFor("registered IBAN");
            // This button asks for the transfer, which needs the IBAN registered just before.
            app.Tap("] Button:");
            app.Alert("Votre transfert à été effectué correctement.", "OK");
            server.WaitFor("cash-out of 24.6 EUR to FR7630006000011234567890189");
            MenuTests.Open(app, "Mes Encaissements", "CashingPage");
            Assert.Contains("Label: 0.00", app.Screen);
        }

        [Fact]
        public void The_traveller_cancels_the_ride_on_board_or_at_the_payment()
        {
            using var server = new Server();
            using var app = new App(server.Url, NewData(), Camera);
            app.SignUp(server, "0610000005");
            using var traveller = new Traveller(server, "0620000005");

            string ride = OnBoard(server, app, traveller);
            // CancelRide returns true once the server took the cancel; the app alerts the driver
            // and jumps to the rating screen.
            Assert.True(traveller.CancelRide(ride));
            app.Alert("Le client à annulé la course", "OK");
            app.Page("Ride03Notation");
            Rate(server, app, ride);

            ride = OnBoard(server, app, traveller, 3);
            app.Tap("] Button: ");
            app.Page("Ride02Outboarding");
            Assert.True(traveller.CancelRide(ride));
            app.Alert("Le client à annulé la course", "OK");
            app.Page("Ride03Notation");
            // A cancel at the payment screen raises one alert only: no second one may appear
            // within 3 s.
            Assert.Throws<TimeoutException>(() => app.WaitFor("^!!! ALERT", 3));
            Rate(server, app, ride);

            // on a slow network the screen's once-a-second checks of the ride overlap: the cancel still shows once
            using var slow = new Server(new Dictionary<string, string> { ["PELDARIX_SERVER_DELAY"] = "1500" });
            using var slowApp = new App(slow.Url, NewData(), Camera);
            slowApp.SignUp(slow, "0610000015");
            using var slowTraveller = new Traveller(slow, "0620000015");
            // A server delay of 1500 ms makes each ride check outlast the one-second interval, so
            // checks overlap.
            ride = OnBoard(slow, slowApp, slowTraveller);
            Assert.True(slowTraveller.CancelRide(ride));
            slowApp.Alert("Le client à annulé la course", "OK");
            slowApp.Page("Ride03Notation");
            // Waiting 3 s gives several overlapping checks a chance to show a second alert before
            // they are counted.
            Thread.Sleep(3000);
            // Output holds everything the app printed, so exactly one match means the cancel alert
            // appeared once.
            Assert.Single(Regex.Matches(slowApp.Output, "ALERT .*Le client à annulé la course"));
        }

        [Fact]
        public void A_resume_or_a_restart_in_a_hail_or_a_ride_reopens_its_screen()
        {
            // One data folder is shared by four App instances; each using block closes its App
            // before the next starts and reads the state it left.
            string data = NewData();
            using var server = new Server();
            using var traveller = new Traveller(server, "0620000006");
            string hail;
            using (var app = new App(server.Url, data, Camera))
            {
                app.SignUp(server, "0610000006");
                hail = Accepted(server, app, traveller);
                // sleep and resume send the app to the background and back while the hail waits;
                // the confirmation arrives only after the resume.
                app.Send("sleep");
                app.Send("resume");
                traveller.Confirm(hail, true);
                app.Page("Hail03Incoming", "1 Rue de Rivoli, 75004 Paris");
            }
            using (var app = new App(server.Url, data, Camera))
            {
                // The restarted app must reopen the incoming screen from its stored state, with no
                // tap.
                app.Page("Hail03Incoming", "1 Rue de Rivoli, 75004 Paris");
                app.Tap("] Button: ", 2);
                app.Page("Ride01Ongoing", "18 Rue de Dunkerque, 75010 Paris");
            }
            using (var app = new App(server.Url, data, Camera))
            {
                app.Page("Ride01Ongoing", "18 Rue de Dunkerque, 75010 Paris");
                app.Tap("] Button: ");
                app.Page("Ride03Notation");
            }
            using (var app = new App(server.Url, data, Camera))
            {
                app.Page("Ride03Notation");
                // RideId maps the same hail to its ride so Rate can check the rating log line.
                Rate(server, app, traveller.RideId(hail));
            }
        }
    }
}
