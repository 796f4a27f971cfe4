// Stands in for the traffic service (https://traffic-service.example/api/1/) and Google's reverse
// geocoding and place autocomplete APIs (https://maps.googleapis.com/maps/api/...): one ASP.NET Core
// minimal API with its state in memory, seeded from seed.json, for the app's tests and the device host.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

public static class TrafficServer
{
	public static void Main()
	{
		var url = Environment.GetEnvironmentVariable("VELVOVIA_SERVER");
		if (string.IsNullOrWhiteSpace(url)) url = "http://127.0.0.1:5080";
		var app = Create(url);
		Console.WriteLine("VelvoVia server stand-in listening on " + url);
		app.Run();
	}

	static readonly JsonSerializerOptions J = new JsonSerializerOptions
	{
		PropertyNamingPolicy = JsonNamingPolicy.SnakeCaseLower,
		PropertyNameCaseInsensitive = true,
		IncludeFields = true,
		NumberHandling = JsonNumberHandling.AllowReadingFromString,
		Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
	};
	const StringComparison IC = StringComparison.OrdinalIgnoreCase;

	public static WebApplication Create(string url)
	{
		var builder = WebApplication.CreateSlimBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
		builder.Logging.ClearProviders();
		builder.Logging.AddConsole();
		builder.Logging.SetMinimumLevel(LogLevel.Warning);
		builder.WebHost.UseUrls(url);
		var app = builder.Build();
		var s = new State(LoadSeed());
		var api = app.MapGroup("/api/1");

		// ---- profiles
		api.MapPost("/profiles/sign_up", async (HttpRequest r) =>
		{
			var c = await Read<Cred>(r);
			if (c == null || !ValidEmail(c.Email)) return Err(400, "Enter a valid email address.");
			if (string.IsNullOrEmpty(c.Password)) return Err(400, "This field may not be blank.");
			if (c.Password != c.PasswordRepeat) return Err(400, "Passwords do not match.");
			lock (s)
			{
				if (s.ByEmail(c.Email) != null) return Err(400, "A user with that email already exists.");
				s.Users.Add(new User { Email = c.Email.Trim(), Password = c.Password, Newsletter = c.NeedsNewsletter });
			}
			return Success("User created.", 201);
		});
		api.MapPost("/profiles/login", async (HttpRequest r) =>
		{
			var c = await Read<Cred>(r);
			lock (s)
			{
				var u = c == null ? null : s.ByEmail(c.Email);
				if (u == null || u.Password == null || u.Password != c.Password) return Err(400, "Unable to log in with provided credentials.");
				return Json(new { token = s.NewToken(u) });
			}
		});
		api.MapPost("/profiles/fb/register", async (HttpRequest r) =>
		{
			var c = await Read<Cred>(r);
			if (c == null || string.IsNullOrWhiteSpace(c.AccessToken)) return Err(400, "access_token: This field may not be blank.");
			lock (s)
			{
				// the social token identifies the account; created on first use
				if (!s.Social.TryGetValue(c.AccessToken, out var u))
				{
					var email = c.AccessToken + "@facebook.example";
					u = s.ByEmail(email);
					if (u == null) s.Users.Add(u = new User { Email = email });
					s.Social[c.AccessToken] = u;
				}
				return Json(new { token = s.NewToken(u) });
			}
		});
		api.MapGet("/profiles/profile", (HttpRequest r) =>
		{
			lock (s) { var u = s.Auth(r); return u == null ? NoAuth() : Json(s.Profile(u)); }
		});
		api.MapPatch("/profiles/profile", async (HttpRequest r) =>
		{
			var c = await Read<Cred>(r);
			lock (s)
			{
				var u = s.Auth(r);
				if (u == null) return NoAuth();
				if (c == null) return Err(400, "Invalid data.");
				u.Newsletter = c.NeedsNewsletter;
				return Json(s.Profile(u));
			}
		});
		api.MapPost("/profiles/password_change", async (HttpRequest r) =>
		{
			var c = await Read<Cred>(r);
			lock (s)
			{
				var u = s.Auth(r);
				if (u == null) return NoAuth();
				if (c == null || string.IsNullOrEmpty(c.Password)) return Err(400, "This field may not be blank.");
				u.Password = c.Password;
			}
			return Success("New password has been saved.");
		});
		api.MapPost("/profiles/password_reset", async (HttpRequest r) =>
		{
			var c = await Read<Cred>(r);
			lock (s)
			{
				if (c == null || s.ByEmail(c.Email) == null) return Err(400, "No user with this email address.");
			}
			return Success("Password reset e-mail has been sent.");
		});

		// ---- features
		api.MapGet("/feature/feature/{country}", (string country) =>
			Json(s.Features.Where(f => f.Key.Equals(country, IC)).SelectMany(f => f.Value).Select(code => new { code })));
		api.MapPost("/feature/vote/{vote}", (string vote, HttpRequest r) =>
		{
			lock (s)
			{
				var u = s.Auth(r);
				if (u == null) return NoAuth();
				if (vote != "0" && vote != "1") return Err(400, "Vote must be 1 (yes) or 0 (no).");
				u.FeatureVote = vote == "1";
			}
			return Success("Thank you for your vote.");
		});

		// ---- incidents
		api.MapGet("/event/event/{lat}/{lon}", (string lat, string lon, string country, string city, HttpRequest r) =>
		{
			if (!Num(lat, out var la) || !Num(lon, out var lo)) return Err(400, "Invalid coordinates.");
			lock (s)
			{
				var u = s.Auth(r);
				// the service covers only the cities whose places are marked "incidents": true
				var covered = string.IsNullOrWhiteSpace(city)
					? s.Nearest(la, lo, 50000)?.Incidents == true
					: s.Places.Any(p => p.Incidents && p.City.Equals(city.Trim(), IC) && (string.IsNullOrWhiteSpace(country) || p.Country.Equals(country.Trim(), IC)));
				if (!covered) return Json(Array.Empty<object>(), 202);
				return Json(s.Incidents.Where(i => Dist(la, lo, i.Lat, i.Lon) <= 10000).OrderByDescending(i => i.Created).Select(i => s.Out(i, u)).ToList());
			}
		});
		api.MapPost("/event/event", async (HttpRequest r) =>
		{
			var n = await Read<NewIncident>(r);
			if (n?.Location?.Coordinates == null || n.Location.Coordinates.Length != 2) return Err(400, "location: Invalid coordinates.");
			if (n.EventType < 1 || n.EventType > 5) return Err(400, "event_type: Invalid event type.");
			lock (s)
			{
				var u = s.Auth(r);
				var now = Now();
				var i = new Incident
				{
					Id = s.Incidents.Count == 0 ? 1 : s.Incidents.Max(x => x.Id) + 1, EventType = n.EventType,
					Lon = n.Location.Coordinates[0], Lat = n.Location.Coordinates[1], Description = n.Description ?? "",
					Created = now, ValidFrom = now, ValidTo = now.AddHours(2), Reporter = u?.Email ?? "anonymous", ReporterId = u?.Id,
				};
				s.Incidents.Add(i);
				if (u != null) u.Reported++;
				return Json(s.Out(i, u), 201);
			}
		});
		api.MapPost("/event/vote/{eventid}/{direction}/", (string eventid, string direction, HttpRequest r) =>
		{
			lock (s)
			{
				var u = s.Auth(r);
				if (u == null) return NoAuth();
				var i = s.Incidents.FirstOrDefault(x => x.Id.ToString(CultureInfo.InvariantCulture) == eventid);
				if (i == null) return NotFound();
				var d = direction.Equals("up", IC) ? 1 : direction.Equals("down", IC) ? -1 : 0;
				if (d == 0) return Err(400, "Direction must be \"up\" or \"down\".");
				if (!i.Voters.Add(u.Id)) return Err(400, "You have already voted.");
				i.Score += d;
				u.Voted++;
				return Json(s.Out(i, u));
			}
		});

		// ---- parking lots and cameras
		api.MapGet("/parking-lot/", () => Json(s.Lots.Select(p => new { id = p.Id, location = Loc(p.Lat, p.Lon), development = p.Development, lots = p.Lots, area = p.Area })));
		api.MapGet("/trafficcam/list/", (string point, string dist, HttpRequest r) =>
		{
			var p = (point ?? "").Split(',');
			if (p.Length != 2 || !Num(p[0], out var lo) || !Num(p[1], out var la) || !Num(dist, out var m))
				return Err(400, "Expected point=LON,LAT and dist=METRES.");
			return Json(s.Cameras.Select(c => (c, d: Dist(la, lo, c.Lat, c.Lon))).Where(x => x.d <= m).OrderBy(x => x.d).Select(x => CamOut(x.c, r)).ToList());
		});
		api.MapPost("/trafficcam/on-route", async (HttpRequest r) =>
		{
			var q = await Read<OnRoute>(r);
			if (q == null) return Err(400, "Invalid data.");
			var a = s.Match(q.Origin);
			var b = s.Match(q.Destination);
			if (a == null || b == null) return NotFound();
			return Json(s.Cameras.Select(c => (c, t: Segment(a, b, c.Lat, c.Lon, out var d), d)).Where(x => x.d <= 2000)
				.OrderBy(x => x.t).ThenBy(x => x.d).Select(x => CamOut(x.c, r)).ToList());
		});
		app.MapGet("/trafficcam/image/{id}", (string id) =>
		{
			var c = s.Cameras.FirstOrDefault(x => x.Id.ToString(CultureInfo.InvariantCulture) == id);
			return c == null ? NotFound() : Results.Bytes(Bmp(c.Id, DateTime.UtcNow), "image/bmp");
		});

		// ---- routes
		// a route being recorded (status 1)
		api.MapPost("/route/", (HttpRequest r) =>
		{
			lock (s)
			{
				var u = s.Auth(r);
				if (u == null) return NoAuth();
				var rt = new Route { Status = 1, Id = ++s.LastRouteId, User = u.Id, CreatedAt = Now() };
				s.Routes.Add(rt);
				return Json(rt, 201);
			}
		});
		api.MapGet("/route/", (HttpRequest r) =>
		{
			lock (s) { var u = s.Auth(r); return u == null ? NoAuth() : Json(s.Routes.Where(x => x.User == u.Id).ToList()); }
		});
		api.MapPut("/route/{id:int}/", async (int id, HttpRequest r) =>
		{
			var n = await Read<Route>(r);
			lock (s)
			{
				var (u, rt, e) = s.OwnRoute(r, id);
				if (e != null) return e;
				if (n == null) return Err(400, "Invalid data.");
				rt.Status = n.Status; rt.Name = n.Name; rt.StartTime = n.StartTime; rt.EndTime = n.EndTime;
				rt.StartDate = n.StartDate; rt.EndDate = n.EndDate; rt.EnableNotification = n.EnableNotification;
				rt.Monday = n.Monday; rt.Tuesday = n.Tuesday; rt.Wednesday = n.Wednesday; rt.Thursday = n.Thursday;
				rt.Friday = n.Friday; rt.Saturday = n.Saturday; rt.Sunday = n.Sunday;
				return Json(rt);
			}
		});
		api.MapDelete("/route/{id:int}/", (int id, HttpRequest r) =>
		{
			lock (s)
			{
				var (u, rt, e) = s.OwnRoute(r, id);
				if (e != null) return e;
				s.Routes.Remove(rt);
				return Results.StatusCode(204);
			}
		});
		api.MapPost("/route/{id:int}/locations/", async (int id, HttpRequest r) =>
		{
			var n = await Read<LocationList>(r);
			lock (s)
			{
				var (u, rt, e) = s.OwnRoute(r, id);
				if (e != null) return e;
				if (n?.Locations == null) return Err(400, "locations: This field is required.");
				rt.Points.AddRange(n.Locations.Where(p => p != null));
			}
			return Success("Locations saved.", 201);
		});
		api.MapGet("/route/{id:int}/locations/", (int id, HttpRequest r) =>
		{
			lock (s)
			{
				var (u, rt, e) = s.OwnRoute(r, id);
				if (e != null) return e;
				return Json(new
				{
					locations = rt.Points.Select(p => new { location = Loc(p.Latitude, p.Longitude), unique_user = p.UniqueUser, elevation = p.Elevation, degree = p.Degree, accuracy = p.Accuracy, speed = p.Speed }).ToList()
				});
			}
		});
		api.MapGet("/route/{id:int}/events/", (int id, HttpRequest r) =>
		{
			lock (s)
			{
				var (u, rt, e) = s.OwnRoute(r, id);
				if (e != null) return e;
				return Json(s.Incidents.Where(i => rt.Points.Any(p => Dist(p.Latitude, p.Longitude, i.Lat, i.Lon) <= 1000))
					.OrderByDescending(i => i.Created).Select(i => s.Out(i, u)).ToList());
			}
		});

		// ---- anonymous ids, positions, push registrations
		api.MapPost("/uuids/", () => Json(new { uuid = Guid.NewGuid().ToString() }));
		api.MapPost("/location/", async (HttpRequest r) =>
		{
			var p = await Read<Point>(r);
			if (p == null) return Err(400, "Invalid data.");
			lock (s)
			{
				s.Positions.Add(p);
				// a position of a user who is recording (status 1) goes on that route
				s.Routes.LastOrDefault(rt => rt.User == p.UniqueUser && rt.Status == 1)?.Points.Add(p);
			}
			return Success("Location saved.", 201);
		});
		api.MapPost("/device/gcm/", async (HttpRequest r) =>
		{
			var p = await Read<Push>(r);
			lock (s)
			{
				var u = s.Auth(r);
				if (u == null) return NoAuth();
				if (string.IsNullOrWhiteSpace(p?.RegistrationId)) return Err(400, "registration_id: This field is required.");
				u.Devices.Add(p.RegistrationId);
			}
			return Success("Device registered.", 201);
		});

		// ---- Google
		app.MapGet("/maps/api/geocode/json", (string latlng) =>
		{
			// Unlike Google's reverse geocoding, this stub checks no API key and returns at most
			// one result: the seeded place nearest the point within 50 km. That result has only
			// route, locality and country components, with no formatted address, geometry or place
			// id. A point farther than that from every seeded place gives ZERO_RESULTS even where
			// Google would find an address.
			var p = (latlng ?? "").Split(',');
			if (p.Length != 2 || !Num(p[0], out var la) || !Num(p[1], out var lo))
				return Json(new { results = Array.Empty<object>(), status = "INVALID_REQUEST", error_message = "Invalid request. Invalid 'latlng' parameter." });
			var n = s.Nearest(la, lo, 50000);
			if (n == null) return Json(new { results = Array.Empty<object>(), status = "ZERO_RESULTS" });
			return Json(new
			{
				results = new[] { new { address_components = new[] {
					new { long_name = n.Street, short_name = n.Street, types = new[] { "route" } },
					new { long_name = n.City, short_name = n.City, types = new[] { "locality", "political" } },
					new { long_name = n.CountryName, short_name = n.Country, types = new[] { "country", "political" } } } } },
				status = "OK",
			});
		});
		// Unlike Google's place autocomplete, this stub checks no API key and returns every match,
		// where Google sends at most five predictions. Each prediction here carries only
		// description, terms and types, without the place id, matched substrings or structured
		// formatting that Google includes.
		app.MapGet("/maps/api/place/autocomplete/json", (string input, string components) =>
		{
			if (string.IsNullOrWhiteSpace(input))
				return Json(new { predictions = Array.Empty<object>(), status = "INVALID_REQUEST", error_message = "Missing the input parameter." });
			// components=country:at|country:us, as Google takes it
			var countries = (components ?? "").Split('|').Where(x => x.StartsWith("country:", IC)).Select(x => x.Substring(8)).ToList();
			// A place matches only when its name starts with the trimmed input, ignoring case.
			// Google also matches terms later in an address, so input that gives predictions there
			// can give ZERO_RESULTS here.
			var list = s.Places.Where(p => p.Name.StartsWith(input.Trim(), IC) && (countries.Count == 0 || countries.Any(c => c.Equals(p.Country, IC))))
				.Select(p =>
				{
					var parts = new[] { p.Name, p.City, p.CountryName };
					var offset = 0;
					var terms = parts.Select(t => { var term = new { offset, value = t }; offset += t.Length + 2; return term; }).ToList();
					return new { description = string.Join(", ", parts), terms, types = new[] { "route", "geocode" } };
				}).ToList();
			return Json(new { predictions = list, status = list.Count > 0 ? "OK" : "ZERO_RESULTS" });
		});

		app.MapFallback("{*path}", () => NotFound());
		return app;
	}

	// ---- helpers
	static IResult Json(object o, int code = 200) => Results.Json(o, J, statusCode: code);
	static IResult Success(string text, int code = 200) => Json(new { success = text }, code);
	static IResult Err(int code, string text) => Json(new { errors = new[] { text } }, code);
	static IResult NotFound() => Err(404, "Not found.");
	static IResult NoAuth() => Err(401, "Authentication credentials were not provided.");

	static async Task<string> Text(HttpRequest r)
	{
		using var reader = new StreamReader(r.Body);
		return await reader.ReadToEndAsync();
	}
	static T Parse<T>(string text) where T : class
	{
		try { return string.IsNullOrWhiteSpace(text) ? null : JsonSerializer.Deserialize<T>(text, J); }
		catch (JsonException) { return null; }
	}
	static async Task<T> Read<T>(HttpRequest r) where T : class => Parse<T>(await Text(r));

	static bool Num(string text, out double v) =>
		double.TryParse((text ?? "").Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out v) && !double.IsNaN(v) && !double.IsInfinity(v);
	static bool ValidEmail(string e)
	{
		e = e?.Trim();
		var at = e?.IndexOf('@') ?? -1;
		return at > 0 && e.LastIndexOf('.') > at + 1 && !e.EndsWith(".") && !e.Contains(' ') && e.IndexOf('@', at + 1) < 0;
	}
	static DateTime Now() => new DateTime(DateTime.UtcNow.Ticks / TimeSpan.TicksPerSecond * TimeSpan.TicksPerSecond, DateTimeKind.Utc);
	static object Loc(double lat, double lon) => new { coordinates = new[] { lon, lat }, type = 0 };

	// CameraDto.RefreshInterval has no [JsonProperty]: its JSON name is the property name
	static Dictionary<string, object> CamOut(Camera c, HttpRequest r) => new Dictionary<string, object>
	{
		["id"] = c.Id, ["location"] = Loc(c.Lat, c.Lon), ["degree"] = c.Degree, ["direction"] = c.Direction,
		["url"] = r.Scheme + "://" + r.Host + "/trafficcam/image/" + c.Id, ["description"] = c.Description,
		["city"] = c.City, ["disclaimer"] = c.Disclaimer, ["RefreshInterval"] = c.RefreshInterval,
	};

	// great-circle distance in metres
	static double Dist(double lat1, double lon1, double lat2, double lon2)
	{
		double R = 6371000, f1 = lat1 * Math.PI / 180, f2 = lat2 * Math.PI / 180;
		double df = f2 - f1, dl = (lon2 - lon1) * Math.PI / 180;
		var h = Math.Sin(df / 2) * Math.Sin(df / 2) + Math.Cos(f1) * Math.Cos(f2) * Math.Sin(dl / 2) * Math.Sin(dl / 2);
		return 2 * R * Math.Asin(Math.Min(1, Math.Sqrt(h)));
	}

	// position along the segment a-b (0..1) and distance in metres of a point from it, on a local flat projection
	static double Segment(Place a, Place b, double lat, double lon, out double dist)
	{
		double k = Math.PI / 180 * 6371000, cos = Math.Cos((a.Lat + b.Lat) / 2 * Math.PI / 180);
		double bx = (b.Lon - a.Lon) * cos * k, by = (b.Lat - a.Lat) * k, px = (lon - a.Lon) * cos * k, py = (lat - a.Lat) * k;
		var len2 = bx * bx + by * by;
		var t = len2 == 0 ? 0 : Math.Clamp((px * bx + py * by) / len2, 0, 1);
		dist = Math.Sqrt(Math.Pow(px - t * bx, 2) + Math.Pow(py - t * by, 2));
		return t;
	}

	// a 32x24 24-bit BMP whose colours move with the clock, like a live camera
	static byte[] Bmp(int id, DateTime t)
	{
		const int w = 32, h = 24, row = w * 3, size = 54 + row * h;
		var b = new byte[size];
		b[0] = (byte)'B'; b[1] = (byte)'M';
		BinaryPrimitives.WriteInt32LittleEndian(b.AsSpan(2), size);
		BinaryPrimitives.WriteInt32LittleEndian(b.AsSpan(10), 54);
		BinaryPrimitives.WriteInt32LittleEndian(b.AsSpan(14), 40);
		BinaryPrimitives.WriteInt32LittleEndian(b.AsSpan(18), w);
		BinaryPrimitives.WriteInt32LittleEndian(b.AsSpan(22), h);
		BinaryPrimitives.WriteInt16LittleEndian(b.AsSpan(26), 1);
		BinaryPrimitives.WriteInt16LittleEndian(b.AsSpan(28), 24);
		BinaryPrimitives.WriteInt32LittleEndian(b.AsSpan(34), row * h);
		var sec = (int)(t.TimeOfDay.TotalSeconds % 86400);
		var bar = sec % w;
		for (var y = 0; y < h; y++)
			for (var x = 0; x < w; x++)
			{
				var o = 54 + y * row + x * 3;
				var on = x == bar;
				b[o] = on ? (byte)255 : (byte)((sec * 7 + id * 40 + y * 4) % 256);
				b[o + 1] = on ? (byte)255 : (byte)((sec * 3 + id * 90 + x * 4) % 256);
				b[o + 2] = on ? (byte)255 : (byte)((sec * 11 + id * 20) % 256);
			}
		return b;
	}

	static Seed LoadSeed()
	{
		var path = Path.Combine(AppContext.BaseDirectory, "seed.json");
		if (!File.Exists(path)) path = Path.Combine(Path.GetDirectoryName(typeof(TrafficServer).Assembly.Location) ?? "", "seed.json");
		return JsonSerializer.Deserialize<Seed>(File.ReadAllText(path), J);
	}

	// ---- state
	class State
	{
		public List<Place> Places; public List<Camera> Cameras; public List<Lot> Lots;
		public Dictionary<string, List<string>> Features; public List<Incident> Incidents;
		public List<User> Users = new List<User>();
		public Dictionary<string, User> Tokens = new Dictionary<string, User>();
		public Dictionary<string, User> Social = new Dictionary<string, User>();
		public List<Route> Routes = new List<Route>();
		public List<Point> Positions = new List<Point>();
		public int LastRouteId;

		public State(Seed seed)
		{
			Places = seed.Places; Cameras = seed.Cameras; Lots = seed.ParkingLots; Features = seed.Features;
			var now = Now();
			Incidents = seed.Incidents;
			foreach (var i in Incidents)
			{
				i.Created = i.ValidFrom = now.AddMinutes(-i.MinutesAgo);
				i.ValidTo = i.Created.AddHours(i.ValidHours);
			}
		}

		public User ByEmail(string email) => email == null ? null : Users.FirstOrDefault(u => u.Email.Equals(email.Trim(), IC));
		public string NewToken(User u)
		{
			var t = Convert.ToHexString(Guid.NewGuid().ToByteArray()).ToLowerInvariant();
			Tokens[t] = u;
			return t;
		}
		public User Auth(HttpRequest r)
		{
			var h = r.Headers.Authorization.ToString().Trim();
			if (!h.StartsWith("Token ", IC)) return null;
			return Tokens.TryGetValue(h.Substring(6).Trim(), out var u) ? u : null;
		}
		public (User, Route, IResult) OwnRoute(HttpRequest r, int id)
		{
			var u = Auth(r);
			if (u == null) return (null, null, NoAuth());
			var rt = Routes.FirstOrDefault(x => x.Id == id && x.User == u.Id);
			return (u, rt, rt == null ? NotFound() : null);
		}
		public object Profile(User u) => new
		{
			email = u.Email, uuid = u.Id, reported = u.Reported, voted = u.Voted, needs_newsletter = u.Newsletter,
			karma = Incidents.Where(i => i.ReporterId == u.Id).Sum(i => i.Score),
		};
		public object Out(Incident i, User u) => new
		{
			id = i.Id, location = Loc(i.Lat, i.Lon), event_type = i.EventType, score = i.Score, created_at = i.Created,
			valid_to = i.ValidTo, valid_from = i.ValidFrom, reporter = i.Reporter, description = i.Description,
			voted = u != null && i.Voters.Contains(u.Id), official = i.Official,
		};
		public Place Nearest(double lat, double lon, double max) =>
			Places.Select(p => (p, d: Dist(lat, lon, p.Lat, p.Lon))).Where(x => x.d <= max).OrderBy(x => x.d).Select(x => x.p).FirstOrDefault();
		// the place whose name (else street) appears in the free text; the longest such name wins
		public Place Match(string text)
		{
			if (string.IsNullOrWhiteSpace(text)) return null;
			return Places.Where(p => text.Contains(p.Name, IC)).OrderByDescending(p => p.Name.Length).FirstOrDefault()
				?? Places.Where(p => text.Contains(p.Street, IC)).OrderByDescending(p => p.Street.Length).FirstOrDefault();
		}
	}

	class Seed
	{
		public List<Place> Places; public List<Camera> Cameras; public List<Lot> ParkingLots;
		public Dictionary<string, List<string>> Features; public List<Incident> Incidents;
	}
	class Place { public string Name, Street, City, Country, CountryName; public double Lat, Lon; public bool Incidents; }
	class Camera { public int Id, RefreshInterval; public string City, Direction, Description, Disclaimer; public double Lat, Lon, Degree; }
	class Lot { public int Id, Lots; public double Lat, Lon; public string Area, Development; }
	class Incident
	{
		public int Id, EventType, Score, MinutesAgo, ValidHours; public double Lat, Lon; public bool Official;
		public string Description, Reporter, ReporterId; public DateTime Created, ValidFrom, ValidTo;
		public HashSet<string> Voters = new HashSet<string>();
	}
	class User
	{
		public string Id = Guid.NewGuid().ToString(), Email, Password; public bool Newsletter; public bool? FeatureVote;
		public int Reported, Voted; public HashSet<string> Devices = new HashSet<string>();
	}
	class Route
	{
		public int Id, Status; public string User, Name, StartTime, EndTime, StartDate, EndDate; public DateTime CreatedAt;
		public bool EnableNotification, Monday, Tuesday, Wednesday, Thursday, Friday, Saturday, Sunday;
		[JsonIgnore] public List<Point> Points = new List<Point>();
	}
	class Point { public double Longitude, Latitude, Elevation, Degree, Accuracy, Speed; public string UniqueUser; }

	// request bodies
	class Cred { public string Email, Password, PasswordRepeat, AccessToken; public bool NeedsNewsletter; }
	class NewIncident { public IncidentLocation Location; public int EventType; public string Description; }
	class IncidentLocation { public double[] Coordinates; public int Type; }
	class LocationList { public List<Point> Locations; }
	class OnRoute { public string Origin, Destination; }
	class Push { public string RegistrationId; }
}
