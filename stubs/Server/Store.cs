// Stand-in for the PeldaRix server: its state (accounts, drivers' status, hails, rides), kept in memory, and the
// rules that move it (dispatch to the nearest free driver, timeouts, fares, balance). The shapes are those of
// the PeldaRix.Services contracts, property names as written.
using System.Globalization;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace PeldaRix.Server;

/// <summary>
/// Every request goes through Run, which takes the single Gate lock, looks up the account whose
/// token matches, refuses an unknown token with 401 and a wrong role with 403, then serializes
/// whatever the handler returns (null becomes a plain 200). A timer started in the constructor runs
/// Sweep once a second under the same lock, so handlers and timeouts never touch the hails, rides
/// and driver states at once. A hail moves between its dispatched driver and the next through
/// Dispatch: each refusing or silent driver joins Declined, and Release clears the back-link on
/// Account.Hail that FreeDrivers uses to skip busy drivers. Cities, document types, places and
/// promo codes come from JSON files in the data directory at construction and are never reloaded.
/// </summary>
public class Account
{
    public string Id = "", Type = "", Phone = "";
    public string? DiallingCode, DeviceId, Token, InitialToken, SmsCode, FirstName, LastName, Email, TaxiId, VehicleId;
    public bool Validated;
    public JsonObject? Paperwork, Vehicle;
    public List<Schedule> Schedule = new();
    public Dictionary<string, Doc> Documents = new();
    public IbanDocs? Iban;
    public List<double> CashOuts = new();
    public Avatar? Avatar;
    public List<Card> Cards = new();
    public List<string> Promos = new();
    public Device? Device;
    // a driver's live state, from its status posts
    public string? Status;
    public bool OnRide;
    public double? Lat, Lon, Precision;
    public DateTimeOffset LastSeen;
    public Hail? Hail;
    public int HailCount;
}

public class RegisterPhone { public string? SystemType { get; set; } public string? Platform { get; set; } public string? PhoneNumber { get; set; } public string? DeviceUniqueId { get; set; } public string? DiallingCode { get; set; } }
public class Basics { public string? Firstname { get; set; } public string? Lastname { get; set; } public string? Email { get; set; } }
public class Schedule { public string? WeekDay { get; set; } public int StartHour { get; set; } public int StartMinute { get; set; } }
public class DataUpdate { public JsonObject? Basics { get; set; } public JsonObject? Paperwork { get; set; } public JsonObject? Vehicle { get; set; } public List<Schedule>? StartSchedule { get; set; } }
public class Doc { public string? Type { get; set; } public string? MimeType { get; set; } public string? Filename { get; set; } public byte[]? Content { get; set; } }
public class Avatar : Doc { }
public class Device { public string? SystemType { get; set; } public string? PlatformName { get; set; } public string? UniqueId { get; set; } public string? PushHandle { get; set; } }
public class Card { public string Reference { get; set; } = ""; public bool PreferredReference { get; set; } }
public class RateBody { public int Rate { get; set; } public string? Reason { get; set; } public string? Comment { get; set; } }
public class HailResponse { public string? HailId { get; set; } public string? HailResponseCode { get; set; } }
public class Location { public double Latitude { get; set; } public double Longitude { get; set; } public double? Precision { get; set; } }
public class DocType { public string Code { get; set; } = ""; public string? Name { get; set; } public string? Description { get; set; } public bool IsMandatory { get; set; } }
public class Promo { public string Code { get; set; } = ""; public DateTime? ValidUntil { get; set; } }
public class City { public string Code { get; set; } = ""; public string Name { get; set; } = ""; public string? DistrictCode { get; set; } public double Latitude { get; set; } public double Longitude { get; set; } }

public class StatusBody
{
    public string? Status { get; set; }
    public bool OnRide { get; set; }
    public double Latitude { get; set; }
    public double Longitude { get; set; }
    public double? Precision { get; set; }
}

public class IbanDocs
{
    public string? HolderName { get; set; }
    public string? Iban { get; set; }
    public string? IbanDocumentMimeType { get; set; }
    public string? IbanDocumentBase64 { get; set; }
    public string? IdentityDocumentMimeType { get; set; }
    public string? IdentityDocumentBase64 { get; set; }
    public string? IdentityBackDocumentMimeType { get; set; }
    public string? IdentityBackDocumentBase64 { get; set; }
}

public class Address
{
    public string? PlaceId { get; set; }
    public string? StreetNumber { get; set; }
    public string? Street { get; set; }
    public string? ZipCode { get; set; }
    public string? City { get; set; }
    public string? Region { get; set; }
    public string? Country { get; set; }
    public string? CountryCode { get; set; }
    public double Latitude { get; set; }
    public double Longitude { get; set; }
    public string OneLine() => string.Join(", ", new[] { $"{StreetNumber} {Street}".Trim(), $"{ZipCode} {City}".Trim() }.Where(x => x.Length > 0));
}

public class Place : Address
{
    public string Name { get; set; } = "";
    public Address ToAddress() => new() { PlaceId = PlaceId, StreetNumber = StreetNumber, Street = Street, ZipCode = ZipCode, City = City, Region = Region, Country = Country, CountryCode = CountryCode, Latitude = Latitude, Longitude = Longitude };
    public object Suggestion() => new { ShortName = Name, Description = $"{Name}, {OneLine()}", PlaceId };
}

/// <summary>A hail as HailContract shapes it; the fields (not serialized) are the server's own bookkeeping.</summary>
public class Hail
{
    public Account? Traveller, Driver;
    public DateTimeOffset RegisteredAt, DispatchedAt, AcceptedAt;
    public HashSet<string> Declined = new();
    public RateBody? DriverRate;
    public string? RideId;

    public string? HailId { get; set; }
    public string? Status { get; set; }
    public bool IsClosed { get; set; }
    public double TravellerLocationLatitude { get; set; }
    public double TravellerLocationLongitude { get; set; }
    public double? TravellerLocationPrecision { get; set; }
    public Address? TakeOffAddress { get; set; }
    public Address? TargetAddress { get; set; }
    public int? SelectedPayMethodId { get; set; }
    public string? PaymentProviderMethodId { get; set; }
    public string? TravellerId => Traveller?.Id;
    public string? TravellerPhone { get; set; }
    public double DriverLocationLatitude => Driver?.Lat ?? 0;
    public double DriverLocationLongitude => Driver?.Lon ?? 0;
    public double? DriverLocationPrecision => Driver?.Precision;
    public string? DriverPhone => Driver?.Phone;
    public string? DriverId => Driver?.Id;
    public string? Operator { get; set; }
    public string? Provider { get; set; }

    public Hail Copy() => (Hail)MemberwiseClone();
}

/// <summary>A ride as RideContract shapes it, with its hail; Rate is the caller's own rating.</summary>
public class Ride
{
    public Account? Driver, Traveller;
    public RateBody? DriverRate, TravellerRate;
    public bool PaymentIsValidated, Closed;

    public string BusinessId { get; set; } = "";
    public DateTimeOffset? TravellerStartStatement { get; set; }
    public DateTimeOffset? DriverStartStatement { get; set; }
    public Location? TakeOffLocation { get; set; }
    public string? TakeOffAddress { get; set; }
    public DateTimeOffset? TravellerEndStatement { get; set; }
    public DateTimeOffset? DriverEndStatement { get; set; }
    public Location? TargetLocation { get; set; }
    public string? TargetAddress { get; set; }
    public double? Amount { get; set; }
    public double? Tip { get; set; }
    public string? PayMethodCode { get; set; }
    public string? PaymentProviderMethodId { get; set; }
    public RateBody? Rate { get; set; }
    public bool IsCanceled { get; set; }
    public string? HailId { get; set; }
    public Hail? Hail { get; set; }

    public Ride For(Account a)
    {
        var r = (Ride)MemberwiseClone();
        r.Rate = a == Driver ? DriverRate : TravellerRate;
        return r;
    }
}

public class Store
{
    // a hail's commission taken on in-app payments: the app shows the net as total less 0.9
    public const double Fee = 0.9;
    const decimal FareBase = 4.18m, FarePerKm = 1.12m, FareMinimum = 7.30m;
    const double RoadFactor = 1.3, SpeedKmh = 25, AdsAreaKm = 15;
    static readonly TimeSpan StaleDriver = TimeSpan.FromMinutes(10);

    public readonly object Gate = new();
    public readonly List<Account> Accounts = new();
    public readonly Dictionary<string, Hail> Hails = new();
    public readonly Dictionary<string, Ride> Rides = new();
    public readonly List<City> Cities;
    public readonly List<DocType> DocTypes;
    public readonly List<Place> Places;
    public readonly List<Promo> PromoCodes;
    public readonly double RadiusKm = Setting("PELDARIX_SERVER_TAXI_RADIUS_KM", 10.0);
    public readonly int HailTimeout = (int)Setting("PELDARIX_SERVER_HAIL_TIMEOUT", 30.0);
    public readonly string? FixedSmsCode = Environment.GetEnvironmentVariable("PELDARIX_SERVER_SMS_CODE");
    readonly Timer _sweeper;

    public static readonly JsonSerializerOptions Json = new() { PropertyNamingPolicy = null, PropertyNameCaseInsensitive = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
    static readonly CultureInfo Fr = new("fr-FR");

    public Store(string dataDir)
    {
        T Load<T>(string file) => JsonSerializer.Deserialize<T>(File.ReadAllText(Path.Combine(dataDir, file)), Json)!;
        Cities = Load<List<City>>("cities.json");
        DocTypes = Load<List<DocType>>("document-types.json");
        Places = Load<List<Place>>("places.json");
        PromoCodes = Load<List<Promo>>("promo-codes.json");
        _sweeper = new Timer(_ => { lock (Gate) Sweep(); }, null, 1000, 1000);
    }

    public static double Setting(string name, double dflt) =>
        double.TryParse(Environment.GetEnvironmentVariable(name), NumberStyles.Float, CultureInfo.InvariantCulture, out var v) ? v : dflt;
    public static bool Flag(string name) => Environment.GetEnvironmentVariable(name) is "1" or "true" or "True" or "TRUE";
    public static void Log(string msg) => Console.WriteLine($"[{DateTime.Now:HH:mm:ss}] {msg}");
    public static string NewId(string prefix) => prefix + "-" + Guid.NewGuid().ToString("N")[..12];
    public static string NewToken() => Guid.NewGuid().ToString("N") + Guid.NewGuid().ToString("N")[..8];
    public static string Name(Account a) => string.Join(" ", new[] { a.Type, a.FirstName, a.LastName, $"({a.Phone})" }.Where(x => !string.IsNullOrEmpty(x)));

    // ---- running a request: one lock for the whole state; a token the server does not know is refused with 401

    public IResult Run(string token, string? role, Func<Account, object?> f)
    {
        lock (Gate)
        {
            var a = Accounts.FirstOrDefault(x => x.Token != null && x.Token == token);
            if (a == null) return Results.Unauthorized();
            if (role != null && a.Type != role) return Results.StatusCode(StatusCodes.Status403Forbidden);
            return Reply(f(a));
        }
    }

    public IResult Run(Func<object?> f) { lock (Gate) return Reply(f()); }

    static IResult Reply(object? o) => o as IResult ?? (o == null ? Results.Ok() : Results.Json(o, Json));

    // ---- geography

    public static double Km(double lat1, double lon1, double lat2, double lon2)
    {
        const double r = 6371.0, rad = Math.PI / 180;
        var dLat = (lat2 - lat1) * rad; var dLon = (lon2 - lon1) * rad;
        var h = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) + Math.Cos(lat1 * rad) * Math.Cos(lat2 * rad) * Math.Sin(dLon / 2) * Math.Sin(dLon / 2);
        return 2 * r * Math.Asin(Math.Sqrt(h));
    }

    public static string Distance(double km) => km < 1 ? $"{km * 1000:0} m" : km.ToString("0.0", Fr) + " km";

    public static double? Num(string s) => double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out var v) ? v : null;

    /// <summary>A point given as a place id of the data file or as "lat,lon".</summary>
    public (double Lat, double Lon)? Point(string s)
    {
        if (Places.FirstOrDefault(p => p.PlaceId == s) is { } p) return (p.Latitude, p.Longitude);
        var parts = s.Split(',');
        return parts.Length == 2 && Num(parts[0]) is { } la && Num(parts[1]) is { } lo ? (la, lo) : null;
    }

    public static string Fold(string? s)
    {
        var d = (s ?? "").Normalize(NormalizationForm.FormD);
        return new string(d.Where(c => CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark).ToArray()).ToLowerInvariant().Replace('-', ' ');
    }

    /// <summary>Google's encoded polyline format: each coordinate delta in 1e-5 degrees, zigzag, 5-bit chunks + 63.</summary>
    public static string Polyline(IEnumerable<(double Lat, double Lon)> points)
    {
        var sb = new StringBuilder();
        long pLat = 0, pLon = 0;
        void Enc(long v)
        {
            v = v < 0 ? ~(v << 1) : v << 1;
            while (v >= 0x20) { sb.Append((char)((0x20 | (v & 0x1f)) + 63)); v >>= 5; }
            sb.Append((char)(v + 63));
        }
        foreach (var (lat, lon) in points)
        {
            long la = (long)Math.Round(lat * 1e5), lo = (long)Math.Round(lon * 1e5);
            Enc(la - pLat); Enc(lo - pLon);
            pLat = la; pLon = lo;
        }
        return sb.ToString();
    }

    /// <summary>A street-like route: along the longitude first, then the latitude, a point every 100 m or so.</summary>
    public static IEnumerable<(double, double)> Route((double Lat, double Lon) a, (double Lat, double Lon) b)
    {
        var corner = (a.Lat, b.Lon);
        foreach (var (from, to) in new[] { (a, corner), (corner, b) })
        {
            int n = Math.Max(1, (int)Math.Ceiling(Km(from.Lat, from.Lon, to.Lat, to.Lon) * 10));
            for (int i = from == a ? 0 : 1; i <= n; i++)
                yield return (from.Lat + (to.Lat - from.Lat) * i / n, from.Lon + (to.Lon - from.Lon) * i / n);
        }
    }

    // ---- fares

    public static decimal Fare(double km) => Math.Max(FareMinimum, Math.Round(FareBase + FarePerKm * (decimal)(km * RoadFactor), 2));
    public static decimal Approach(double km) => Math.Round(FarePerKm * (decimal)(km * RoadFactor), 2);
    public static int Minutes(double km) => (int)Math.Ceiling(km * RoadFactor / SpeedKmh * 60);

    // ---- drivers

    public IEnumerable<(Account D, double Km)> FreeDrivers(double lat, double lon) =>
        Accounts.Where(d => d.Type == "Driver" && d.Token != null && d.TaxiId != null && d.Status == "free" && !d.OnRide && d.Hail == null
                            && d.Lat != null && d.Lon != null && DateTimeOffset.Now - d.LastSeen < StaleDriver)
            .Select(d => (d, Km(lat, lon, d.Lat!.Value, d.Lon!.Value)))
            .Where(x => x.Item2 <= RadiusKm).OrderBy(x => x.Item2);

    public bool OutsideAds(Account d, params (double Lat, double Lon)[] points)
    {
        var city = Cities.FirstOrDefault(c => c.Code == d.Paperwork?["ADSInsee"]?.ToString());
        return city != null && points.All(p => Km(p.Lat, p.Lon, city.Latitude, city.Longitude) > AdsAreaKm);
    }

    public object Taxi(Account d, double km, bool outside) => new
    {
        d.TaxiId,
        TaxiLocationLatitude = d.Lat,
        TaxiLocationLongitude = d.Lon,
        CrowflyDistance = Math.Round(km, 3),
        Description = string.Join(" ", new[] { d.Vehicle?["Manufacturer"], d.Vehicle?["Model"], d.Vehicle?["Color"] }.Select(x => x?.ToString()).Where(x => !string.IsNullOrEmpty(x))),
        Vehicle = d.Vehicle,
        Operator = "PeldaRix",
        Provider = "Solvavan",
        IsOutsideADSArea = outside
    };

    public double Balance(Account a) => Math.Round(
        Rides.Values.Where(r => r.Driver == a && r.PaymentIsValidated && !r.IsCanceled).Sum(r => (r.Amount ?? 0) + (r.Tip ?? 0) - Fee)
        - a.CashOuts.Sum(), 2);

    // ---- hails

    /// <summary>Hands the hail to the nearest free driver who has not yet had it; with none left it closes.</summary>
    public void Dispatch(Hail h)
    {
        if (h.Driver != null)
        {
            h.Declined.Add(h.Driver.Id);
            Release(h);
            h.Driver = null;
        }
        var next = FreeDrivers(h.TravellerLocationLatitude, h.TravellerLocationLongitude).FirstOrDefault(x => !h.Declined.Contains(x.D.Id));
        if (next.D == null)
        {
            h.Status ??= "failure";
            h.IsClosed = true;
            Log($"hail {h.HailId}: no free driver left, {h.Status}");
            return;
        }
        h.Driver = next.D;
        next.D.Hail = h;
        next.D.HailCount++;
        h.DispatchedAt = DateTimeOffset.Now;
        h.Status = "received_by_operator";
        Log($"hail {h.HailId} -> {Name(next.D)}, {Distance(next.Km)} away");
    }

    public static void Release(Hail h)
    {
        if (h.Driver?.Hail == h) h.Driver.Hail = null;
    }

    public void Close(Hail h, string status)
    {
        h.Status = status;
        h.IsClosed = true;
        Release(h);
        Log($"hail {h.HailId}: {status}");
    }

    public bool AnswerTimeOver(Hail h) => (DateTimeOffset.Now - h.DispatchedAt).TotalSeconds > HailTimeout;

    public bool Sees(Hail h, Account a) => h.Traveller == a || h.Driver == a || h.Declined.Contains(a.Id);
    public bool Sees(Ride r, Account a) => r.Traveller == a || r.Driver == a;

    /// <summary>A driver who does not answer in time loses the hail to the next one; a traveller who does not confirm in time loses it.</summary>
    void Sweep()
    {
        var now = DateTimeOffset.Now;
        foreach (var h in Hails.Values.Where(x => !x.IsClosed).ToList())
        {
            if (h.Status is "received_by_operator" or "received_by_taxi" && AnswerTimeOver(h))
            {
                h.Status = "timeout_taxi";
                Log($"hail {h.HailId}: timeout_taxi");
                Dispatch(h);
            }
            else if (h.Status == "accepted_by_taxi" && (now - h.AcceptedAt).TotalSeconds > HailTimeout)
                Close(h, "timeout_customer");
        }
    }

    public static string? PayMethod(Hail h) =>
        h.PaymentProviderMethodId != null ? "InApp" : h.SelectedPayMethodId switch { 1 => "ESP", 2 => "CB", 3 => "InApp", _ => null };

    // ---- checks

    public static bool IbanValid(string? iban)
    {
        var s = (iban ?? "").Replace(" ", "").ToUpperInvariant();
        if (s.Length < 15 || s.Length > 34 || !s.All(char.IsLetterOrDigit)) return false;
        var rearranged = s[4..] + s[..4];
        int mod = 0;
        foreach (var c in rearranged)
            foreach (var d in char.IsDigit(c) ? c.ToString() : (c - 'A' + 10).ToString())
                mod = (mod * 10 + (d - '0')) % 97;
        return mod == 1;
    }

    public static bool Luhn(string number)
    {
        var digits = number.Where(char.IsDigit).Select(c => c - '0').Reverse().ToList();
        if (digits.Count < 12) return false;
        return digits.Select((d, i) => i % 2 == 1 ? (d * 2 > 9 ? d * 2 - 9 : d * 2) : d).Sum() % 10 == 0;
    }

    public static bool Base64(string? s)
    {
        if (string.IsNullOrEmpty(s)) return false;
        var buf = new byte[s.Length];
        return Convert.TryFromBase64String(s, buf, out var n) && n > 0;
    }
}
