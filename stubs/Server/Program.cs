// Stand-in for the PeldaRix server: the REST API that PeldaRix.Services calls (driver, traveller and common routes),
// an ASP.NET Core minimal API listening on 127.0.0.1 at PELDARIX_API_URL (or --urls), its state in memory.
// SMS codes are printed on this console instead of being sent.
using System.Text.Json;
using System.Text.Json.Nodes;
using PeldaRix.Server;
using static PeldaRix.Server.Store;

var builder = WebApplication.CreateBuilder(args);
var url = builder.Configuration["urls"] ?? Environment.GetEnvironmentVariable("PELDARIX_API_URL") ?? "http://127.0.0.1:5080/";
var baseUri = new Uri(url.Split(';')[0].Replace("://*", "://localhost").Replace("://+", "://localhost"));
builder.WebHost.UseUrls($"http://127.0.0.1:{baseUri.Port}");
builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
builder.Services.ConfigureHttpJsonOptions(o =>
{
    o.SerializerOptions.PropertyNamingPolicy = null;
    o.SerializerOptions.PropertyNameCaseInsensitive = true;
});
var app = builder.Build();
if (baseUri.AbsolutePath.TrimEnd('/') is { Length: > 0 } pathBase)
{
    app.UsePathBase(pathBase);
    app.UseRouting();
}

// A slow network: every answer waits PELDARIX_SERVER_DELAY milliseconds.
var delay = int.TryParse(Environment.GetEnvironmentVariable("PELDARIX_SERVER_DELAY"), out var ms) ? ms : 0;
app.Use(async (context, next) => { await Task.Delay(delay); await next(); });

var s = new Store(Path.Combine(AppContext.BaseDirectory, "Data"));
const string Driver = "Driver", Traveller = "Traveller";
var uploadDir = Environment.GetEnvironmentVariable("PELDARIX_SERVER_UPLOADS") ?? Path.Combine(Path.GetTempPath(), "peldarix-uploads");
IResult Bad() => Results.BadRequest();
IResult NotFound() => Results.NotFound();
IResult Conflict() => Results.Conflict();

// ---------------------------------------------------------------- accounts

app.MapPost("/account/register/phone", (RegisterPhone b) => s.Run(() =>
{
    var phone = new string((b.PhoneNumber ?? "").Where(char.IsDigit).ToArray());
    if (phone.Length is < 9 or > 15 || b.SystemType is not (Driver or Traveller)) return Bad();
    var a = s.Accounts.FirstOrDefault(x => x.Phone == phone && x.Type == b.SystemType);
    var existing = a is { Validated: true };
    if (a == null) s.Accounts.Add(a = new Account { Id = NewId(b.SystemType == Driver ? "drv" : "trv"), Type = b.SystemType, Phone = phone });
    a.DiallingCode = b.DiallingCode;
    a.DeviceId = b.DeviceUniqueId;
    a.InitialToken = NewToken();
    a.SmsCode = s.FixedSmsCode ?? Random.Shared.Next(0, 10000).ToString("0000");
    Log($"SMS to {b.DiallingCode}{phone}: votre code PeldaRix est {a.SmsCode}");
    return new { UserInitialToken = a.InitialToken, IsExistingUser = existing };
}));

app.MapGet("/account/register/{initialToken}/{systemType}/validate/{code}", (string initialToken, string systemType, string code) => s.Run(() =>
{
    var a = s.Accounts.FirstOrDefault(x => x.InitialToken == initialToken);
    if (a == null || a.Type != systemType) return NotFound();
    if (a.SmsCode != code) return Bad();
    a.InitialToken = a.SmsCode = null;
    a.Validated = true;
    a.Token = NewToken();
    Log($"{Name(a)} signed in");
    return a.Token;
}));

app.MapGet("/account/{t}/logout", (string t) => s.Run(t, null, a =>
{
    a.Token = null;
    a.Status = null;
    Log($"{Name(a)} signed out");
    return true;
}));

// ---------------------------------------------------------------- drivers

app.MapPost("/{t}/drivers/register/basics", (string t, Basics b) => s.Run(t, Driver, a =>
{
    if (string.IsNullOrWhiteSpace(b.Firstname) || string.IsNullOrWhiteSpace(b.Lastname)) return false;
    (a.FirstName, a.LastName, a.Email) = (b.Firstname, b.Lastname, b.Email);
    return true;
}));

app.MapPost("/{t}/drivers/register/paperwork", (string t, JsonObject b) => s.Run(t, Driver, a =>
{
    b["TaxiId"] = a.TaxiId;
    a.Paperwork = b;
    return true;
}));

app.MapPost("/{t}/drivers/register/vehicle", (string t, JsonObject b) => s.Run(t, Driver, a =>
{
    a.VehicleId ??= NewId("veh");
    a.TaxiId ??= NewId("taxi");
    b["VehicleId"] = a.VehicleId;
    a.Vehicle = b;
    a.Paperwork ??= new JsonObject();
    a.Paperwork["TaxiId"] = a.TaxiId;
    return new { a.TaxiId, a.VehicleId };
}));

bool ScheduleValid(List<Schedule> l) => l.All(x => Enum.TryParse<DayOfWeek>(x.WeekDay, out _) && x.StartHour is >= 0 and < 24 && x.StartMinute is >= 0 and < 60)
                                        && l.Select(x => x.WeekDay).Distinct().Count() == l.Count;

app.MapPost("/{t}/drivers/register/schedule", (string t, List<Schedule> b) => s.Run(t, Driver, a =>
{
    if (!ScheduleValid(b)) return false;
    a.Schedule = b;
    return true;
}));

object Credentials(Account a) => new
{
    AccountType = a.Type, AuthToken = a.Token, a.FirstName, a.LastName, a.Phone, a.Email,
    RegisterCompleted = a.Type == Traveller ? a.FirstName != null : a.TaxiId != null && a.Schedule.Count > 0,
    PaymentDocumentsUploaded = a.Iban != null, TotalHailHistory = a.HailCount
};

app.MapGet("/{t}/drivers/account-data", (string t) => s.Run(t, Driver, a => new
{
    Basics = Credentials(a),
    a.Paperwork,
    a.Vehicle,
    StartSchedule = a.Schedule,
    Documents = a.Documents.Values.Select(d => new { d.Type, IsUploaded = true, d.MimeType, d.Filename })
}));

app.MapPut("/{t}/drivers/account-data", (string t, DataUpdate b) => s.Run(t, Driver, a =>
{
    if (b.StartSchedule != null && !ScheduleValid(b.StartSchedule)) return Bad();
    if (b.Basics != null)
    {
        a.FirstName = b.Basics["FirstName"]?.ToString() ?? a.FirstName;
        a.LastName = b.Basics["LastName"]?.ToString() ?? a.LastName;
        a.Email = b.Basics["Email"]?.ToString() ?? a.Email;
    }
    if (b.Vehicle != null)
    {
        a.VehicleId ??= NewId("veh");
        a.TaxiId ??= NewId("taxi");
        b.Vehicle["VehicleId"] = a.VehicleId;
        a.Vehicle = b.Vehicle;
    }
    if (b.Paperwork != null) a.Paperwork = b.Paperwork;
    if (a.Paperwork != null) a.Paperwork["TaxiId"] = a.TaxiId;
    if (b.StartSchedule != null) a.Schedule = b.StartSchedule;
    return new { a.TaxiId };
}));

app.MapGet("/{t}/drivers/documents/types", (string t) => s.Run(t, Driver, a => s.DocTypes));

app.MapPost("/{t}/drivers/documents", (string t, Doc b) => s.Run(t, Driver, a =>
{
    if (s.DocTypes.All(x => x.Code != b.Type) || b.Content is not { Length: > 0 }) return false;
    a.Documents[b.Type!] = b;
    Log($"{Name(a)} uploaded document {b.Type} ({b.Content.Length} bytes)");
    return true;
}));

app.MapPost("/{t}/drivers/status/{located}/{changed}", (string t, bool located, bool changed, StatusBody b) => s.Run(t, Driver, a =>
{
    if (changed && a.Status != b.Status) Log($"{Name(a)} is {b.Status}{(b.OnRide ? " (on a ride)" : "")}");
    a.Status = b.Status;
    a.OnRide = b.OnRide;
    a.LastSeen = DateTimeOffset.Now;
    if (located && (b.Latitude != 0 || b.Longitude != 0)) (a.Lat, a.Lon, a.Precision) = (b.Latitude, b.Longitude, b.Precision);
    // a hail is handed on until the driver declares it received, and never past its answer time
    var h = a.Hail;
    if (h == null || h.Driver != a || h.Status != "received_by_operator" || s.AnswerTimeOver(h)) return null;
    return new
    {
        h.HailId,
        // in metres: the app writes "à moins de {0} mètres"
        CrowflyDistance = $"{Km(h.TravellerLocationLatitude, h.TravellerLocationLongitude, a.Lat ?? 0, a.Lon ?? 0) * 1000:0}",
        RegisteredDate = h.DispatchedAt,
        h.Provider
    };
}));

app.MapGet("/{t}/drivers/balance", (string t) => s.Run(t, Driver, a => s.Balance(a)));

app.MapPost("/{t}/drivers/iban", (string t, IbanDocs b) => s.Run(t, Driver, a =>
{
    if (string.IsNullOrWhiteSpace(b.HolderName) || !IbanValid(b.Iban)
        || !Base64(b.IbanDocumentBase64) || !Base64(b.IdentityDocumentBase64) || !Base64(b.IdentityBackDocumentBase64)) return false;
    a.Iban = b;
    Log($"{Name(a)} registered IBAN {b.Iban} for {b.HolderName}");
    return true;
}));

app.MapGet("/{t}/drivers/cashout", (string t) => s.Run(t, Driver, a =>
{
    var balance = s.Balance(a);
    if (a.Iban == null || balance <= 0) return false;
    a.CashOuts.Add(balance);
    Log($"{Name(a)} cash-out of {balance} EUR to {a.Iban.Iban}");
    return true;
}));

// ---------------------------------------------------------------- hails

app.MapPost("/{t}/hails/register/solvavan", (string t, Hail h) => s.Run(t, Traveller, a =>
{
    if (h.TravellerLocationLatitude == 0 && h.TravellerLocationLongitude == 0 && h.TakeOffAddress != null)
        (h.TravellerLocationLatitude, h.TravellerLocationLongitude) = (h.TakeOffAddress.Latitude, h.TakeOffAddress.Longitude);
    if (h.TravellerLocationLatitude == 0 && h.TravellerLocationLongitude == 0) return Bad();
    if (h.PaymentProviderMethodId != null && a.Cards.All(c => c.Reference != h.PaymentProviderMethodId)) return Bad();
    h.HailId = NewId("hail");
    h.Traveller = a;
    h.TravellerPhone ??= a.Phone;
    h.Provider = "Solvavan";
    h.Status = null;
    h.IsClosed = false;
    h.RegisteredAt = DateTimeOffset.Now;
    s.Hails[h.HailId] = h;
    Log($"hail {h.HailId} from {Name(a)} at {h.TakeOffAddress?.OneLine() ?? $"{h.TravellerLocationLatitude},{h.TravellerLocationLongitude}"}");
    s.Dispatch(h);
    return h;
}));

app.MapGet("/{t}/hails/{hailId}", (string t, string hailId) => s.Run(t, null, a =>
    s.Hails.TryGetValue(hailId, out var h) && s.Sees(h, a) ? h : NotFound()));

app.MapGet("/{t}/hails/{hailId}/incoming-position", (string t, string hailId) => s.Run(t, null, a =>
    s.Hails.TryGetValue(hailId, out var h) && s.Sees(h, a) && h.Driver?.Lat != null
        ? new Location { Latitude = h.DriverLocationLatitude, Longitude = h.DriverLocationLongitude, Precision = h.DriverLocationPrecision }
        : NotFound()));

app.MapGet("/{t}/hails/driver/{hailId}/received", (string t, string hailId) => s.Run(t, Driver, a =>
{
    if (!s.Hails.TryGetValue(hailId, out var h) || h.Driver != a || h.Status != "received_by_operator") return false;
    h.Status = "received_by_taxi";
    return true;
}));

app.MapPut("/{t}/hails/driver/response", (string t, HailResponse b) => s.Run(t, Driver, a =>
{
    if (!s.Hails.TryGetValue(b.HailId ?? "", out var h) || h.Driver != a) return NotFound();
    if (h.IsClosed || h.Status is not ("received_by_operator" or "received_by_taxi")) return Conflict();
    if (b.HailResponseCode == "AcceptedTaxi")
    {
        h.Status = "accepted_by_taxi";
        h.AcceptedAt = DateTimeOffset.Now;
        Log($"hail {h.HailId}: accepted_by_taxi");
        return h;
    }
    if (b.HailResponseCode != "DeclinedTaxi") return Bad();
    h.Status = "declined_by_taxi";
    Log($"hail {h.HailId}: declined_by_taxi");
    var seen = h.Copy();
    s.Dispatch(h);
    return seen;
}));

app.MapPut("/{t}/hails/traveller/confirm", (string t, HailResponse b) => s.Run(t, Traveller, a =>
{
    if (!s.Hails.TryGetValue(b.HailId ?? "", out var h) || h.Traveller != a) return NotFound();
    if (h.IsClosed || h.Status != "accepted_by_taxi") return Conflict();
    if (b.HailResponseCode?.StartsWith("Accepted") == true)
    {
        h.Status = "accepted_by_customer";
        Log($"hail {h.HailId}: accepted_by_customer");
    }
    else if (b.HailResponseCode?.StartsWith("Declined") == true) s.Close(h, "declined_by_customer");
    else return Bad();
    return h;
}));

app.MapPut("/{t}/hails/traveller/{hailId}/cancel", (string t, string hailId) => s.Run(t, Traveller, a =>
{
    if (!s.Hails.TryGetValue(hailId, out var h) || h.Traveller != a) return NotFound();
    if (h.IsClosed || h.RideId != null) return false;
    s.Close(h, h.Status == "accepted_by_customer" ? "incident_customer" : "declined_by_customer");
    return true;
}));

app.MapPost("/{t}/hails/driver/{hailId}/cancel", (string t, string hailId, RateBody b) => s.Run(t, Driver, a =>
{
    if (!s.Hails.TryGetValue(hailId, out var h) || h.Driver != a) return NotFound();
    h.DriverRate = b;
    Log($"hail {hailId}: cancelled by the driver ({b.Reason}: {b.Comment})");
    if (!h.IsClosed && h.RideId == null) s.Close(h, "incident_taxi");
    else Release(h);
    return true;
}));

app.MapPut("/{t}/hails/driver/declare/{hailId}/customer-on-board", (string t, string hailId) => s.Run(t, Driver, a =>
{
    if (!s.Hails.TryGetValue(hailId, out var h) || h.Driver != a) return NotFound();
    if (h.IsClosed || h.Status != "accepted_by_customer") return Conflict();
    var now = DateTimeOffset.Now;
    var r = new Ride
    {
        BusinessId = NewId("ride"), Driver = a, Traveller = h.Traveller, Hail = h, HailId = h.HailId,
        TravellerStartStatement = now, DriverStartStatement = now,
        TakeOffLocation = new Location { Latitude = h.TravellerLocationLatitude, Longitude = h.TravellerLocationLongitude, Precision = h.TravellerLocationPrecision },
        TakeOffAddress = h.TakeOffAddress?.OneLine(), TargetAddress = h.TargetAddress?.OneLine(),
        PayMethodCode = PayMethod(h), PaymentProviderMethodId = h.PaymentProviderMethodId
    };
    s.Rides[r.BusinessId] = r;
    h.RideId = r.BusinessId;
    h.Status = "customer_on_board";
    Log($"hail {h.HailId}: customer_on_board, ride {r.BusinessId}");
    return r.For(a);
}));

app.MapGet("/{t}/hails/traveller/{hailId}/get-ride", (string t, string hailId) => s.Run(t, Traveller, a =>
    !s.Hails.TryGetValue(hailId, out var h) || h.Traveller != a ? NotFound()
    : h.RideId == null ? null : s.Rides[h.RideId].For(a)));

// ---------------------------------------------------------------- rides

app.MapGet("/{t}/rides", (string t) => s.Run(t, null, a =>
    s.Rides.Values.Where(r => s.Sees(r, a)).OrderByDescending(r => r.TravellerStartStatement).Select(r => r.For(a)).ToList()));

app.MapGet("/{t}/rides/{rideId}", (string t, string rideId) => s.Run(t, null, a =>
    s.Rides.TryGetValue(rideId, out var r) && s.Sees(r, a) ? r.For(a) : NotFound()));

app.MapGet("/{t}/rides/{rideId}/data/onboard", (string t, string rideId) => s.Run(t, null, a =>
    s.Rides.TryGetValue(rideId, out var r) && s.Sees(r, a) ? new { r.IsCanceled, r.PaymentIsValidated, r.Amount, r.Tip } : NotFound()));

IResult? DriverRide(Account a, string id, out Ride r) =>
    !s.Rides.TryGetValue(id, out r!) || r.Driver != a ? NotFound() : null;
IResult? TravellerRide(Account a, string id, out Ride r) =>
    !s.Rides.TryGetValue(id, out r!) || r.Traveller != a ? NotFound() : null;

app.MapPut("/{t}/rides/driver/{rideId}/stop", (string t, string rideId, Location b) => s.Run(t, Driver, a =>
{
    if (DriverRide(a, rideId, out var r) is { } e) return e;
    if (r.Closed || r.IsCanceled) return false;
    r.TargetLocation = b;
    Log($"ride {rideId}: stopped at {b.Latitude},{b.Longitude}");
    return true;
}));

app.MapPut("/{t}/rides/driver/{rideId}/close/{time}", (string t, string rideId, long time) => s.Run(t, Driver, a =>
{
    if (DriverRide(a, rideId, out var r) is { } e) return e;
    if (r.Closed) return false;
    r.Closed = true;
    r.DriverEndStatement = DateTimeOffset.FromUnixTimeSeconds(time);
    r.TravellerEndStatement ??= r.DriverEndStatement;
    if (!r.IsCanceled && r.Hail != null) s.Close(r.Hail, "finished");
    else if (r.Hail != null) Release(r.Hail);
    Log($"ride {rideId}: closed");
    return true;
}));

app.MapPut("/{t}/rides/driver/{rideId}/set-amount/{amount}", (string t, string rideId, string amount) => s.Run(t, Driver, a =>
{
    if (DriverRide(a, rideId, out var r) is { } e) return e;
    if (Num(amount) is not (>= 1 and <= 1000) || r.IsCanceled || r.PaymentIsValidated) return false;
    r.Amount = Num(amount);
    Log($"ride {rideId}: amount {r.Amount} EUR");
    return true;
}));

app.MapPost("/{t}/rides/driver/{rideId}/rate", (string t, string rideId, RateBody b) => s.Run(t, Driver, a =>
{
    if (DriverRide(a, rideId, out var r) is { } e) return e;
    if (b.Rate is < 0 or > 5) return false;
    r.DriverRate = b;
    Log($"ride {rideId}: rated {b.Rate} by the driver ({b.Reason}: {b.Comment})");
    return true;
}));

app.MapPut("/{t}/rides/traveller/{rideId}/set-tip/{amount}", (string t, string rideId, string amount) => s.Run(t, Traveller, a =>
{
    if (TravellerRide(a, rideId, out var r) is { } e) return e;
    if (Num(amount) is not (>= 0 and <= 1000) || r.IsCanceled || r.PaymentIsValidated) return false;
    r.Tip = Num(amount);
    return true;
}));

app.MapPut("/{t}/rides/traveller/{rideId}/payment/validate", (string t, string rideId) => s.Run(t, Traveller, a =>
{
    if (TravellerRide(a, rideId, out var r) is { } e) return e;
    if (r.IsCanceled || r.PaymentIsValidated || r.Amount is not > 0 || r.PayMethodCode is "ESP" or "CB") return false;
    var card = a.Cards.FirstOrDefault(c => c.Reference == r.PaymentProviderMethodId) ?? a.Cards.FirstOrDefault(c => c.PreferredReference);
    if (card == null) return false;
    (r.PayMethodCode, r.PaymentProviderMethodId, r.PaymentIsValidated) = ("InApp", card.Reference, true);
    Log($"ride {rideId}: paid {r.Amount + (r.Tip ?? 0)} EUR with card {card.Reference}");
    return true;
}));

app.MapPut("/{t}/rides/traveller/{rideId}/cancel/{time}", (string t, string rideId, long time) => s.Run(t, Traveller, a =>
{
    if (TravellerRide(a, rideId, out var r) is { } e) return e;
    if (r.Closed || r.IsCanceled || r.PaymentIsValidated) return false;
    r.IsCanceled = true;
    r.TravellerEndStatement = DateTimeOffset.FromUnixTimeSeconds(time);
    if (r.Hail != null) s.Close(r.Hail, "incident_customer");
    return true;
}));

app.MapPost("/{t}/rides/traveller/{rideId}/rate/{time}", (string t, string rideId, long time, RateBody b) => s.Run(t, Traveller, a =>
{
    if (TravellerRide(a, rideId, out var r) is { } e) return e;
    if (b.Rate is < 0 or > 5) return false;
    r.TravellerRate = b;
    r.TravellerEndStatement ??= DateTimeOffset.FromUnixTimeSeconds(time);
    return true;
}));

// ---------------------------------------------------------------- travellers

app.MapPost("/{t}/travellers/register/basics", (string t, Basics b) => s.Run(t, Traveller, a =>
{
    if (string.IsNullOrWhiteSpace(b.Firstname) || string.IsNullOrWhiteSpace(b.Lastname)) return false;
    (a.FirstName, a.LastName, a.Email) = (b.Firstname, b.Lastname, b.Email);
    return true;
}));

app.MapGet("/{t}/travellers/account-data", (string t) => s.Run(t, Traveller, a =>
    new { Firstname = a.FirstName, Lastname = a.LastName, a.Email }));

app.MapGet("/{t}/travellers/taxis/{lat}/{lon}/wide", (string t, string lat, string lon) => s.Run(t, Traveller, a =>
    Num(lat) is not { } la || Num(lon) is not { } lo ? Bad()
    : s.FreeDrivers(la, lo).Select(x => s.Taxi(x.D, x.Km, s.OutsideAds(x.D, (la, lo)))).ToList()));

app.MapGet("/{t}/travellers/taxis/{fromLat}/{fromLon}/to/{toLat}/{toLon}", (string t, string fromLat, string fromLon, string toLat, string toLon) => s.Run(t, Traveller, a =>
    Num(fromLat) is not { } fla || Num(fromLon) is not { } flo || Num(toLat) is not { } tla || Num(toLon) is not { } tlo ? Bad()
    : s.FreeDrivers(fla, flo).Select(x => s.Taxi(x.D, x.Km, s.OutsideAds(x.D, (fla, flo), (tla, tlo)))).ToList()));

object Estimation(double lat, double lon, double km)
{
    var nearest = s.FreeDrivers(lat, lon).FirstOrDefault();
    return new { Cost = Fare(km), ApproachCharge = nearest.D == null ? 0 : Approach(nearest.Km), Duration = Minutes(km) };
}

app.MapGet("/{t}/estimation/{from}/{to}", (string t, string from, string to) => s.Run(t, null, a =>
    s.Point(from) is not { } f || s.Point(to) is not { } d ? Bad() : Estimation(f.Lat, f.Lon, Km(f.Lat, f.Lon, d.Lat, d.Lon))));

// body: TaxiId (optional: else the nearest free taxi), Latitude, Longitude of the pickup
app.MapPost("/{t}/estimation/approach", (string t, JsonObject b) => s.Run(t, null, a =>
{
    if (Num(b["Latitude"]?.ToString() ?? "") is not { } lat || Num(b["Longitude"]?.ToString() ?? "") is not { } lon) return Bad();
    var taxiId = b["TaxiId"]?.ToString();
    var taxi = s.FreeDrivers(lat, lon).FirstOrDefault(x => taxiId == null || x.D.TaxiId == taxiId);
    if (taxi.D == null) return NotFound();
    return new { Cost = Approach(taxi.Km), ApproachCharge = Approach(taxi.Km), Duration = Minutes(taxi.Km) };
}));

app.MapPost("/{t}/travellers/avatar", (string t, Avatar b) => s.Run(t, Traveller, a =>
{
    if (b.Content is not { Length: > 0 } || b.MimeType?.StartsWith("image/") != true) return false;
    a.Avatar = b;
    return true;
}));

// body: CardNumber (optional, checked with the Luhn sum when given)
app.MapPost("/{t}/travellers/cardalias", (string t, JsonObject b) => s.Run(t, Traveller, a =>
{
    if (b["CardNumber"]?.ToString() is { } number && !Luhn(number)) return Bad();
    var card = new Card { Reference = NewId("card"), PreferredReference = a.Cards.Count == 0 };
    a.Cards.Add(card);
    return card;
}));

app.MapGet("/{t}/travellers/cardalias", (string t) => s.Run(t, Traveller, a => a.Cards));

app.MapPut("/{t}/travellers/cardalias/remove/{reference}", (string t, string reference) => s.Run(t, Traveller, a =>
{
    var card = a.Cards.FirstOrDefault(c => c.Reference == reference);
    if (card == null) return false;
    a.Cards.Remove(card);
    if (card.PreferredReference && a.Cards.Count > 0) a.Cards[0].PreferredReference = true;
    return true;
}));

app.MapPost("/{t}/travellers/promocode/{code}", (string t, string code) => s.Run(t, Traveller, a =>
{
    var promo = s.PromoCodes.FirstOrDefault(p => string.Equals(p.Code, code, StringComparison.OrdinalIgnoreCase));
    if (promo == null || promo.ValidUntil < DateTime.Today || a.Promos.Contains(promo.Code)) return false;
    a.Promos.Add(promo.Code);
    return true;
}));

app.MapGet("/{t}/travellers/promocode", (string t) => s.Run(t, Traveller, a => a.Promos.Select(c => new { Code = c }).ToList()));

// ---------------------------------------------------------------- common

app.MapPost("/version", (JsonObject b) => s.Run(() => new
{
    AppVersion = Environment.GetEnvironmentVariable("PELDARIX_SERVER_APP_VERSION") ?? "1.0.0",
    RecommendUpgrade = Flag("PELDARIX_SERVER_RECOMMEND_UPGRADE"),
    ForceUpgrade = Flag("PELDARIX_SERVER_FORCE_UPGRADE"),
    ForceLogout = Flag("PELDARIX_SERVER_FORCE_LOGOUT"),
    PurgeData = Flag("PELDARIX_SERVER_PURGE_DATA")
}));

object CityReply(City c) => new { c.Code, c.Name, c.DistrictCode };

app.MapGet("/resources/city/{search}", (string search) => s.Run(() =>
    s.Cities.Where(c => Fold(c.Name).Contains(Fold(search)) || c.Code.StartsWith(search) || c.DistrictCode == search)
        .OrderBy(c => c.Name).Take(20).Select(CityReply).ToList()));

app.MapGet("/resources/city/get/{code}", (string code) => s.Run(() =>
    s.Cities.FirstOrDefault(c => c.Code == code) is { } c ? CityReply(c) : NotFound()));

app.MapGet("/googleapis/{t}/places/autocomplete/{search}/{location}/{radius}", (string t, string search, string location, string radius) => s.Run(t, null, a =>
{
    var at = s.Point(location);
    var meters = Num(radius) is { } m and > 0 ? m : double.MaxValue;
    return s.Places.Where(p => Fold($"{p.Name} {p.Street} {p.City}").Contains(Fold(search)))
        .Select(p => (p, km: at == null ? 0 : Km(at.Value.Lat, at.Value.Lon, p.Latitude, p.Longitude)))
        .Where(x => x.km * 1000 <= meters).OrderBy(x => x.km).Select(x => x.p.Suggestion()).ToList();
}));

app.MapGet("/googleapis/{t}/places/details/{placeId}", (string t, string placeId) => s.Run(t, null, a =>
    (object?)s.Places.FirstOrDefault(p => p.PlaceId == placeId)?.ToAddress() ?? NotFound()));

app.MapGet("/googleapis/{t}/geocode/{lat}/{lon}", (string t, string lat, string lon) => s.Run(t, null, a =>
    Num(lat) is not { } la || Num(lon) is not { } lo ? Bad()
    : s.Places.MinBy(p => Km(la, lo, p.Latitude, p.Longitude))?.Suggestion() ?? NotFound()));

app.MapGet("/googleapis/{t}/directions/{origin}/{destination}", (string t, string origin, string destination) => s.Run(t, null, a =>
    s.Point(origin) is not { } o || s.Point(destination) is not { } d ? NotFound()
    : new { EncryptedPoints = Polyline(Route(o, d)) }));

app.MapPost("/{t}/common/debug/local-database", (string t, JsonElement b) => s.Run(t, null, a =>
{
    if (b.ValueKind != JsonValueKind.String || !b.TryGetBytesFromBase64(out var bytes) || bytes.Length == 0) return false;
    Directory.CreateDirectory(uploadDir);
    var file = Path.Combine(uploadDir, $"{a.Id}-{DateTime.Now:yyyyMMdd-HHmmss}.realm");
    File.WriteAllBytes(file, bytes);
    Log($"{Name(a)} uploaded its local database: {file} ({bytes.Length} bytes)");
    return true;
}));

app.MapPost("/{t}/notifications", (string t, Device b) => s.Run(t, null, a =>
{
    if (string.IsNullOrEmpty(b.PushHandle)) return false;
    a.Device = b;
    Log($"{Name(a)} registered push device {b.PushHandle}");
    return true;
}));

app.MapDelete("/{t}/notifications/{handle}", (string t, string handle) => s.Run(t, null, a =>
{
    if (a.Device?.PushHandle != handle) return false;
    a.Device.PushHandle = null;
    Log($"{Name(a)} unregistered push device {handle}");
    return true;
}));

app.Run();
