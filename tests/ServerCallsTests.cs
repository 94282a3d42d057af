/*
 * Calls the shared service layer in-process through TkCtx, against the server started by
 * InProcess, to cover traveller calls and lookups that no driver screen makes. One traveller
 * account is created lazily: every test awaits SignedUp.Value first, so sign-up runs once and the
 * later tests reuse its credentials and local database. Drivers are created with plain HTTP
 * through FreeDriver, which walks the driver registration routes and then reports a free status at
 * a given position. Each test puts its driver in a different city, and the nearby lookups expect a
 * single driver.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;
using PeldaRix.Services;
using PeldaRix.Services.Dto.Traveller;
using Xunit;

namespace PeldaRix.Tests
{
    /// <summary>
    /// The services' calls that no screen of this app makes (the traveller side, the address lookups, ApiService's own
    /// branches), in-process through TkCtx as a traveller app calls them, against the run's server; one traveller
    /// signs up once, drivers are played with plain HTTP.
    /// </summary>
    public class ServerCallsTests
    {
        /// <summary>
        /// Lazy&lt;Task&gt; starts SignUp on the first Value access and gives every later caller
        /// the same task, so a failed sign-up fails every test that awaits it.
        /// </summary>
        private static readonly Lazy<Task> SignedUp = new Lazy<Task>(SignUp);

        static ServerCallsTests()
        {
            // Runs before any test of this class uses TkCtx or InProcess.Server.
            InProcess.Init();
        }

        private static async Task SignUp()
        {
            Server server = InProcess.Server;
            // Create is called with an empty second argument. The SMS code the server recorded for
            // the number then validates the phone, and the basics finish the registration.
            Assert.True(await TkCtx.AccountService.Create("0700000001", ""));
            Assert.True(await TkCtx.AccountService.ValidatePhone(server.SmsCode("0700000001")));
            Assert.True(await TkCtx.TravellerService.RegisterBasics(new UserRegisterBasicsDto { Firstname = "Marie", Lastname = "Curie", Email = "marie@example.org" }));
        }

        /// <summary>
        /// A driver signed up (vehicle only) and free at the position, through the driver routes; answers its taxi id,
        /// phone and token.
        /// </summary>
        private static async Task<(string TaxiId, string Phone, string Token)> FreeDriver(string phone, double lat, double lon)
        {
            using var http = new HttpClient { BaseAddress = new Uri(InProcess.Server.Url) };
            // Registration answers an initial token. That token and the SMS code form the
            // validation route, which answers the session token that prefixes every later driver
            // route.
            var reg = await (await http.PostAsJsonAsync("account/register/phone", new { SystemType = "Driver", PhoneNumber = phone })).Content.ReadFromJsonAsync<JsonElement>();
            string token = await http.GetFromJsonAsync<string>($"account/register/{reg.GetProperty("UserInitialToken")}/Driver/validate/{InProcess.Server.SmsCode(phone)}");
            var ids = await (await http.PostAsJsonAsync(token + "/drivers/register/vehicle", new { Manufacturer = "Peugeot", Model = "508" })).Content.ReadFromJsonAsync<JsonElement>();
            (await http.PostAsJsonAsync(token + "/drivers/status/true/true", new { Status = "free", Latitude = lat, Longitude = lon })).EnsureSuccessStatusCode();
            return (ids.GetProperty("TaxiId").GetString(), phone, token);
        }

        [Fact]
        public async Task A_traveller_signs_up_and_gets_its_names_back_with_the_account_data()
        {
            await SignedUp.Value;
            // A single credentials row exists because sign-up ran once on this database.
            var credentials = TkCtx.Db.All<UserCredentialsDto>().Single();
            Assert.True(credentials.RegisterCompleted);
            // The names are cleared locally so that the assertion shows GetAccountData refilling
            // them from the server.
            TkCtx.Db.Write(() => credentials.FirstName = credentials.LastName = credentials.Email = null);

            await TkCtx.TravellerService.GetAccountData();

            Assert.Equal(("Marie", "Curie", "marie@example.org"), (credentials.FirstName, credentials.LastName, credentials.Email));
        }

        [Fact]
        public async Task Taxis_free_near_the_traveller_are_listed()
        {
            await SignedUp.Value;
            var driver = await FreeDriver("0700000011", 45.7578, 4.8320);

            // Example: the driver at 45.7578,4.8320 and the traveller at 45.7640,4.8357 are about
            // 0.69 km apart north-south and 0.29 km east-west, roughly 0.75 km in a straight line,
            // hence the 0.5 to 1 range.
            var near = await TkCtx.TravellerService.GetTaxis(45.7640, 4.8357);
            var forTrip = await TkCtx.TravellerService.GetTaxisToOrder(45.7640, 4.8357, 45.7606, 4.8595);
            // This lookup is hundreds of kilometres away and must find no taxi.
            var far = await TkCtx.TravellerService.GetTaxis(48.5734, 7.7521);

            Assert.Equal(driver.TaxiId, near.Single().TaxiId);
            Assert.Equal("Peugeot 508", near.Single().Description);
            Assert.InRange(near.Single().CrowflyDistance, 0.5, 1);
            Assert.Equal(driver.TaxiId, forTrip.Single().TaxiId);
            Assert.Empty(far);
        }

        [Fact]
        public async Task A_trip_and_a_taxi_approach_are_estimated()
        {
            await SignedUp.Value;
            var driver = await FreeDriver("0700000012", 43.2800, 5.3700);

            var trip = await TkCtx.TravellerService.GetEstimation("pl-marseille-vieux-port", "pl-marseille-st-charles");
            var approach = await TkCtx.TravellerService.GetEstimationApproach(new ApproachEstimationDto { Latitude = 43.2951, Longitude = 5.3740, TaxiId = driver.TaxiId });

            Assert.True(trip.Cost >= 7.30m && trip.Duration > 0 && trip.ApproachCharge > 0);
            Assert.True(approach.ApproachCharge > 0 && approach.Duration > 0);
        }

        [Fact]
        public async Task An_avatar_image_is_uploaded_and_a_non_image_refused()
        {
            await SignedUp.Value;
            byte[] photo = File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "photo.png"));

            // The same PNG bytes are sent twice, and only the declared MIME type differs between
            // the accepted and the refused upload.
            Assert.True(await TkCtx.TravellerService.UploadAvatar(new AvatarDto { Type = "avatar", MimeType = "image/png", Filename = "photo.png", Content = photo }));
            Assert.False(await TkCtx.TravellerService.UploadAvatar(new AvatarDto { Type = "avatar", MimeType = "text/plain", Filename = "a.txt", Content = photo }));
        }

        [Fact]
        public async Task A_card_alias_is_created_cached_as_preferred_and_removed()
        {
            await SignedUp.Value;

            // GetCardAlias then caches the server's aliases, and the new one must be marked
            // preferred.
            var alias = await TkCtx.TravellerService.CreateCardAlias(new UserCardDto());
            await TkCtx.TravellerService.GetCardAlias();
            var cached = TkCtx.Db.Find<ComNPayCardAliasDto>(alias.Reference);
            Assert.True(cached.PreferredReference);

            // Removal drops the cached row at once, and the refetch shows that the server keeps
            // none either.
            await TkCtx.TravellerService.RemoveCardAlias(alias.Reference);
            Assert.Null(TkCtx.Db.Find<ComNPayCardAliasDto>(alias.Reference));
            await TkCtx.TravellerService.GetCardAlias();
            Assert.Empty(TkCtx.Db.All<ComNPayCardAliasDto>());
        }

        [Fact]
        public async Task Promo_codes_are_added_and_the_valid_ones_read_back()
        {
            await SignedUp.Value;

            Assert.True(await TkCtx.TravellerService.AddPromoCode("BIENVENUE"));
            // A refused code is not cached, and adding an accepted code a second time is refused
            // too.
            Assert.False(await TkCtx.TravellerService.AddPromoCode("ETE2019"));
            Assert.Null(TkCtx.Db.Find<PromoCodeDto>("ETE2019"));
            Assert.False(await TkCtx.TravellerService.AddPromoCode("BIENVENUE"));
            // Emptying the cache makes GetPromoCode refill it from the server alone.
            TkCtx.Db.Write(() => TkCtx.Db.RemoveAll(nameof(PromoCodeDto)));
            await TkCtx.TravellerService.GetPromoCode();

            Assert.Equal("BIENVENUE", TkCtx.Db.All<PromoCodeDto>().Single().Code);
        }

        [Fact]
        public async Task A_hail_goes_to_the_nearest_free_driver()
        {
            await SignedUp.Value;
            var driver = await FreeDriver("0700000013", 48.8049, 2.1204);
            var from = new AddressDto { Street = "Place d'Armes", ZipCode = "78000", City = "Versailles", Latitude = 48.8030, Longitude = 2.1260 };

            // The pickup point is about 0.46 km from the driver. The answer must already name that
            // driver's phone and the operator status.
            var hail = await TkCtx.TravellerService.RegisterHails(new HailDto { TravellerLocationLatitude = from.Latitude, TravellerLocationLongitude = from.Longitude, TakeOffAddress = from, SelectedPayMethodId = 1 });

            Assert.Equal("received_by_operator", hail.Status);
            Assert.Equal(driver.Phone, hail.DriverPhone);
            using var http = new HttpClient { BaseAddress = new Uri(InProcess.Server.Url) };
            // The driver's next status report answers a body whose HailId must be the new hail.
            var pending = await (await http.PostAsJsonAsync(driver.Token + "/drivers/status/true/false", new { Status = "free", Latitude = 48.8049, Longitude = 2.1204 })).Content.ReadFromJsonAsync<JsonElement>();
            Assert.Equal(hail.HailId, pending.GetProperty("HailId").GetString());
        }

        [Fact]
        public async Task Search_a_place_then_its_details()
        {
            await SignedUp.Value;

            // The arguments are a query, a position as "lat,lon" text and "5000", passed as
            // strings.
            var found = await TkCtx.CommonService.SearchAddress("gare", "48.8566,2.3522", "5000");
            var details = await TkCtx.CommonService.GetPlaceDetails(found.First().PlaceId);

            Assert.Equal(new[] { "Gare de Lyon", "Gare du Nord", "Gare Montparnasse" }, found.Select(p => p.ShortName));
            Assert.Equal(("20", "Boulevard Diderot", "75012", "Paris"), (details.StreetNumber, details.Street, details.ZipCode, details.City));
            Assert.Equal(48.8443, details.Latitude);
        }

        [Fact]
        public async Task A_position_is_geocoded_to_the_nearest_place()
        {
            await SignedUp.Value;

            var place = await TkCtx.CommonService.GeocodePlace(48.8580, 2.2950);

            Assert.Equal("pl-tour-eiffel", place.PlaceId);
        }

        [Fact]
        public async Task Directions_run_from_the_origin_to_the_destination()
        {
            await SignedUp.Value;

            var directions = await TkCtx.CommonService.GetDirections("pl-tour-eiffel", "pl-gare-de-lyon");

            // EncryptedPoints is decoded with Decode below. The first and last points must equal
            // the origin and destination to five decimals.
            var points = Decode(directions.EncryptedPoints);
            Assert.True(points.Count > 2);
            Assert.Equal((48.8584, 2.2945), points.First());
            Assert.Equal((48.8443, 2.3744), points.Last());
        }

        [Fact]
        public async Task ApiService_answers_nothing_for_an_empty_body_and_a_server_that_does_not_answer()
        {
            await SignedUp.Value;
            // A hail with no address. Looking up its ride must give null, which the test name ties
            // to an empty body.
            var hail = await TkCtx.TravellerService.RegisterHails(new HailDto { TravellerLocationLatitude = 44.8378, TravellerLocationLongitude = -0.5792 });
            Assert.Null(await TkCtx.HailService.GetRideFromHailId(hail.HailId));

            string url = Environment.GetEnvironmentVariable("PELDARIX_API_URL");
            // Points the API at a free port where nothing listens. TkCtx.Service hands out a new
            // instance on each call, so this traveller service is resolved after the change.
            Environment.SetEnvironmentVariable("PELDARIX_API_URL", "http://127.0.0.1:" + Program.FreePort() + "/");
            try
            {
                var traveller = TkCtx.Service<ITravellerService>();
                Assert.Null(await traveller.GetEstimation("pl-louvre", "pl-gare-du-nord"));
                Assert.False(await traveller.UploadAvatar(new AvatarDto { Type = "avatar", MimeType = "image/png", Content = new byte[] { 1 } }));
                Assert.False(await TkCtx.DriverService.Paperwork(new DriverPaperworkDto { VehicleLicencePlate = "AB-123-CD" }));
                // A failed Paperwork call leaves no paperwork row cached.
                Assert.Empty(TkCtx.Db.All<DriverPaperworkDto>());
            }
            finally
            {
                // Restored in finally, so that later tests reach the run's server again.
                Environment.SetEnvironmentVariable("PELDARIX_API_URL", url);
            }
        }

        /// <summary>
        /// Google's encoded polyline, back to its points.
        /// </summary>
        private static List<(double, double)> Decode(string s)
        {
            // Each point is stored as two numbers, latitude then longitude. Each number is a
            // difference from the previous point in units of 1e-5 degree and is stored as 5-bit
            // groups, lowest group first.
            var points = new List<(double, double)>();
            int i = 0;
            long lat = 0, lon = 0;
            long Next()
            {
                long v = 0;
                int shift = 0, b;
                // Subtracting 63 turns each printable character back into a 6-bit value. Its low
                // five bits are shifted into place, and bit 0x20 set means another group follows.
                do { b = s[i++] - 63; v |= (long)(b & 0x1f) << shift; shift += 5; } while (b >= 0x20);
                // A set low bit marks a negative value, which is ~(v>>1): v=3 gives -2, and v=4
                // gives 2.
                return (v & 1) != 0 ? ~(v >> 1) : v >> 1;
            }
            while (i < s.Length)
            {
                // Adding each difference rebuilds absolute values; the first point is absolute
                // because lat and lon start at zero.
                lat += Next();
                lon += Next();
                // Dividing by 1e5 gives degrees, so 4885840 becomes 48.8584.
                points.Add((lat / 1e5, lon / 1e5));
            }
            return points;
        }
    }
}
