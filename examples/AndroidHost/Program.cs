// The start of the app on this machine: does Android's part and no more. It launches VelvoViaApplication and its
// MainLauncher activity as the launcher does, then is the device's screen and touch: it reads commands from
// standard input, waits until the app is idle, and prints the screen after each.
// With --server it also runs the server stand-in on VELVOVIA_SERVER; other arguments are device commands run
// before the start, e.g. "gps off".
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Android;
using Android.App;
using Android.Content;
using Android.Gms.Analytics;
using Android.Gms.Maps;
using Android.Graphics.Drawables;
using Android.Support.V4.App;
using Android.Support.V4.View;
using Android.Views;
using Android.Widget;
using ModernHttpClient;
using VelvoVia.Droid;

public static class AndroidHost
{
	const string Help = "commands: tap ID [ROW] (a list's row, or a view in it; tap map taps its centre) | tap notification [N] | swipe ID | type ID TEXT | back | dialog BUTTON | gps LAT LON | gps off|on | net off|on | play off|on | marker ID | map LAT LON | time HH:MM | push KEY=VALUE... | screen | quit";

	public static void Main(string[] args)
	{
		if (args.Contains("--server"))
			TrafficServer.Create(NativeMessageHandler.Server.ToString().TrimEnd('/')).StartAsync().Wait();
		// the other arguments are device commands done before the app starts ("gps off", "net off", "gps LAT LON")
		foreach (var command in args.Where(a => a != "--server"))
			Run(command);
		Console.WriteLine(Start());
		string line;
		while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
		{
			if (line.Trim().Length == 0)
				continue;
			Console.WriteLine("> " + line.Trim());
			Console.WriteLine(Command(line.Trim()));
		}
	}

	/// <summary>Launches the app as the launcher does; the first screen.</summary>
	public static string Start()
	{
		Device.Launch(typeof(VelvoViaApplication).Assembly);
		Device.WaitForIdle();
		return Screen();
	}

	/// <summary>Runs a console command; the screen once the app is idle.</summary>
	public static string Command(string line)
	{
		var error = "";
		try
		{
			Run(line);
		}
		catch (Exception e)
		{
			error = "! " + e.Message + "\n";
		}
		Device.WaitForIdle();
		return error + Screen();
	}

	static void Run(string line)
	{
		var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		string Rest(int from) => string.Join(" ", words.Skip(from));
		switch (words[0])
		{
			case "tap" when words.Length > 1 && words[1] == "notification":
				Device.Notifications[words.Length > 2 ? int.Parse(words[2]) : Device.Notifications.Count - 1].Tap();
				break;
			case "tap":
				Touch(() =>
				{
					var row = words.Length > 2 ? int.Parse(words[2]) : -1;
					var view = row < 0 ? Find(words[1]) : Views(Root).FirstOrDefault(v => v.IsShown && Name(v) == words[1]) ?? InRow(words[1], row);
					if (view is AdapterView list)
						return row >= 0 && row < list.ChildCount ? () => list.PerformItemClick(list.GetChildAt(row), row, row) : throw new ArgumentException($"no row {row} in {words[1]}");
					if (view is MapView map)
						return () => map.Map.TapMap(map.Map.CameraPosition.Target.Latitude, map.Map.CameraPosition.Target.Longitude);
					return () => view.PerformClick();
				});
				break;
			case "type":
				// as a user: the field is touched (it takes the focus), and once the app has settled the text comes
				TextView field = null;
				Touch(() =>
				{
					field = (TextView)Find(words[1]);
					return () => field.RequestFocus();
				});
				Device.WaitForIdle();
				Device.Post(() => field.Text = Rest(2));
				break;
			case "swipe":
				Touch(() =>
				{
					var pager = Find(words[1]) as ViewPager ?? throw new ArgumentException(words[1] + " is no view pager");
					return () => pager.SetCurrentItem(pager.CurrentItem + 1, true);
				});
				break;
			case "back":
				Device.Back();
				break;
			case "dialog":
				Device.RunOnUiThreadAndWait(() => ((AlertDialog)Device.TopDialog ?? throw new InvalidOperationException("no dialog")).Click(Rest(1)));
				break;
			case "time":
				var time = TimeSpan.ParseExact(words[1], @"hh\:mm", CultureInfo.InvariantCulture);
				Device.RunOnUiThreadAndWait(() =>
				{
					var picker = Device.TopDialog as TimePickerDialog ?? throw new InvalidOperationException("no time picker");
					picker.UpdateTime(time.Hours, time.Minutes);
					picker.Click(DialogButtonType.Positive);
				});
				break;
			case "gps" when words[1] == "off" || words[1] == "on":
				Device.GpsOn = words[1] == "on";
				break;
			case "gps":
				Device.SetPosition(double.Parse(words[1], CultureInfo.InvariantCulture), double.Parse(words[2], CultureInfo.InvariantCulture));
				break;
			case "net":
				Device.NetworkOn = words[1] == "on";
				break;
			case "play":
				Device.PlayServicesOn = words[1] == "on";
				break;
			case "marker":
				Device.RunOnUiThreadAndWait(() => Map().TapMarker(words[1]));
				break;
			case "map":
				Device.RunOnUiThreadAndWait(() => Map().DragTo(double.Parse(words[1], CultureInfo.InvariantCulture), double.Parse(words[2], CultureInfo.InvariantCulture)));
				break;
			case "push":
				Device.Push(Regex.Matches(Rest(1), "(\\S+?)=(\"[^\"]*\"|\\S*)").ToDictionary(m => m.Groups[1].Value, m => m.Groups[2].Value.Trim('"')));
				break;
			case "screen":
				break;
			default:
				throw new ArgumentException(Help);
		}
	}

	/// <summary>Finds on the UI thread what the user touches (what isn't there is the user's error); what it does then runs as the app's work, where an exception is a crash.</summary>
	static void Touch(Func<Action> find) => Device.Post(Device.RunOnUiThreadAndWait(find));

	static View Root => Device.TopActivity?.Window.DecorView;

	/// <summary>A visible view of the top activity by its id's name.</summary>
	static View Find(string id)
	{
		var found = Views(Root).FirstOrDefault(v => v.IsShown && Name(v) == id);
		return found ?? throw new ArgumentException("no visible view " + id);
	}

	/// <summary>A view by its id's name in a row of a visible list.</summary>
	static View InRow(string id, int row) =>
		Views(Root).OfType<AdapterView>().Where(l => l.IsShown && row < l.ChildCount).SelectMany(l => Views(l.GetChildAt(row))).FirstOrDefault(v => Name(v) == id)
		?? throw new ArgumentException($"no {id} in row {row}");

	public static GoogleMap Map() => (Views(Root).OfType<MapView>().FirstOrDefault(v => v.IsShown) ?? throw new InvalidOperationException("no map")).Map;

	static IEnumerable<View> Views(View view)
	{
		if (view == null)
			yield break;
		yield return view;
		if (view is ViewGroup group && !(view is AdapterView))
			for (var i = 0; i < group.ChildCount; i++)
				foreach (var child in Views(group.GetChildAt(i)))
					yield return child;
	}

	static string Name(View view)
	{
		try
		{
			return view.Id == 0 ? null : view.Resources.GetResourceEntryName(view.Id);
		}
		catch (Exception)
		{
			return null;
		}
	}

	static string Describe(View view) => Describe1(view)?.Replace("\n", " ").Trim();

	static string Describe1(View view)
	{
		switch (view)
		{
			case CompoundButton check:
				return (check.Checked ? "[x] " : "[ ] ") + check.Text;
			case EditText edit:
				return "[" + edit.Text + "]" + (string.IsNullOrEmpty(edit.Text) && !string.IsNullOrEmpty(edit.Hint) ? " (" + edit.Hint + ")" : "");
			case TextView text:
				return (text.CompoundDrawables[0] != null ? Drawn(text, text.CompoundDrawables[0]) + " " : "") + text.Text;
			case ImageView image when image.Drawable != null:
				return Drawn(image, image.Drawable);
			case ProgressBar _:
				return "(busy)";
			default:
				return null;
		}
	}

	static string Drawn(View view, Drawable drawable) => "(" + (drawable.ResourceId != 0 ? view.Resources.GetResourceEntryName(drawable.ResourceId) : "image") + ")";

	/// <summary>The top activity and its fragment, the visible views by id with their text or state, list rows, map, dialogs, toasts, notifications, crashes, analytics hits, banners asked for and other apps' screens.</summary>
	public static string Screen()
	{
		return Device.RunOnUiThreadAndWait(() =>
		{
			var text = new StringBuilder();
			var activity = Device.TopActivity;
			var fragment = (activity as FragmentActivity)?.SupportFragmentManager.FindFragmentById(activity.Resources.GetIdentifier("content_frame", "id", activity.PackageName));
			text.AppendLine("== " + (activity?.GetType().Name ?? "(no activity)") + (fragment != null ? " / " + fragment.GetType().Name : ""));
			foreach (var view in Views(Root).Where(v => v.IsShown))
			{
				var name = Name(view);
				if (view is AdapterView list)
				{
					text.AppendLine($"  {name}:");
					for (var i = 0; i < list.ChildCount; i++)
						text.AppendLine($"    {i}) " + string.Join(" | ", Views(list.GetChildAt(i)).Where(v => v.IsShown).Select(Describe).Where(d => !string.IsNullOrEmpty(d))));
				}
				else if (view is MapView map)
				{
					var camera = map.Map.CameraPosition.Target;
					text.AppendLine($"  {name}: camera {camera.Latitude:0.####},{camera.Longitude:0.####}, {map.Map.Polylines.Count} tracks");
					foreach (var marker in map.Map.Markers.Where(m => m.Visible))
						text.AppendLine($"    marker {marker.Id} {marker.Position.Latitude:0.####},{marker.Position.Longitude:0.####} {marker.Title?.Replace("\n", " ")}" + (marker.Icon?.Bitmap?.Texts.Count > 0 ? $" [{string.Join(" ", marker.Icon.Bitmap.Texts)}]" : ""));
				}
				else if (!(view.Parent is AdapterView))
				{
					var state = Describe(view);
					if (name != null && (state != null || view.HasOnClickListeners) || !string.IsNullOrEmpty(state) && (!state.StartsWith("(") || view.Parent is View parent && Name(parent) != null))
						text.AppendLine($"  {name ?? "-"}: {state}");
				}
			}
			foreach (var dialog in Device.Dialogs.ToList())
				text.AppendLine($"  dialog \"{dialog.Title}\": {(dialog as AlertDialog)?.Message} [{string.Join("] [", (dialog as AlertDialog)?.Buttons.Values ?? new string[0])}]");
			foreach (var toast in Device.Toasts)
				text.AppendLine("  toast: " + toast);
			Device.Toasts.Clear();
			for (var i = 0; i < Device.Notifications.Count; i++)
				text.AppendLine($"  notification {i}: {Device.Notifications[i].Title}: {Device.Notifications[i].Text}");
			lock (Device.Crashes)
			{
				foreach (var crash in Device.Crashes)
					text.AppendLine("  crash: " + crash.GetBaseException().Message);
				Device.Crashes.Clear();
			}
			lock (GoogleAnalytics.Hits)
			{
				foreach (var hit in GoogleAnalytics.Hits)
					text.AppendLine($"  analytics: {hit["&t"]} {(hit.TryGetValue("&el", out var label) ? label : hit["&exd"].Split('\n')[0])}".TrimEnd());
				GoogleAnalytics.Hits.Clear();
			}
			foreach (var banner in Device.Banners)
				text.AppendLine("  banner asked for: " + (Name(banner) ?? "-"));
			Device.Banners.Clear();
			foreach (var intent in Device.ExternalIntents)
				text.AppendLine($"  other app: {intent.Action} {intent.Data} {intent.Extras}".TrimEnd());
			Device.ExternalIntents.Clear();
			return text.ToString().TrimEnd();
		});
	}
}
