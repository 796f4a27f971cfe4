// Stand-in for Android's resources and LayoutInflater: ids come from the app's generated class
// `<namespace>.Resource` (nested Layout, Id, String, Drawable, Dimension with int fields), found by reflection
// in the app assembly (the running Application's, else the context's); layouts and values are resources
// embedded in that assembly as `layout/<name>.xml` and `values/<file>.xml`. The inflater builds views from the
// XML: Android widget names, `fragment`, `include`, and custom views by .NET full name or [Register] Java name.
// As on Android, a view's (Context, IAttributeSet) constructor reads its own attributes (id, visibility, text,
// hint, checked, src); the inflater adds the layout params of the parent and the children.
// The MvvmCross half hooks in with LayoutInflater.Register (element name -> creator) or an inflater's Factory.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Android.Content.Res
{
	public class Resources : Java.Lang.Object
	{
		static readonly Dictionary<Assembly, Dictionary<string, Dictionary<string, int>>> ids = new Dictionary<Assembly, Dictionary<string, Dictionary<string, int>>>();
		static readonly Dictionary<Assembly, Dictionary<string, string>> values = new Dictionary<Assembly, Dictionary<string, string>>();
		readonly Assembly app;

		Resources(Assembly app)
		{
			this.app = app;
		}

		internal static Resources For(Context context) => new Resources(AppAssembly(context));

		/// <summary>The running Application's assembly when it is the app's own class, else the context's.</summary>
		internal static Assembly AppAssembly(Context context)
		{
			var application = Application.Current;
			if (application != null && application.GetType() != typeof(Application))
				return application.GetType().Assembly;
			var type = context?.GetType();
			return type == null || type.Assembly == typeof(Context).Assembly ? null : type.Assembly;
		}

		public string GetString(int id) => Value("string", Name("string", id)) ?? throw new NotFoundException("String resource ID #0x" + id.ToString("x"));

		public int GetIdentifier(string name, string defType, string defPackage) => Id(defType, name);

		public Drawable GetDrawable(int id) => new Drawable { ResourceId = id };

		/// <summary>values/ dimens in dp, sp or px, one pixel each; 0 when missing.</summary>
		public int GetDimensionPixelSize(int id)
		{
			var text = Value("dimen", Name("dimen", id)) ?? "0";
			return (int)Math.Round(double.Parse(new string(text.TakeWhile(c => char.IsDigit(c) || c == '.' || c == '-').ToArray()), System.Globalization.CultureInfo.InvariantCulture));
		}

		/// <summary>The name of a resource id ("drawer_layout"), of any kind.</summary>
		public string GetResourceEntryName(int id) => Name(null, id);

		/// <summary>The name of an id, looked up first among the ids of that kind.</summary>
		internal string Name(string kind, int id)
		{
			var table = Table();
			var kinds = table.Where(k => k.Key == kind).Concat(table.Where(k => k.Key != kind));
			return kinds.SelectMany(k => k.Value).Where(p => p.Value == id).Select(p => p.Key).FirstOrDefault()
				?? throw new NotFoundException("Unable to find resource ID #0x" + id.ToString("x"));
		}

		/// <summary>An id by kind as the XML names it (layout, id, string, drawable, dimen) and name; 0 when missing.</summary>
		internal int Id(string kind, string name) => Table().TryGetValue(kind, out var names) && names.TryGetValue(name, out var id) ? id : 0;

		/// <summary>"@string/name" resolved through values/; else the literal.</summary>
		internal string Resolve(string text) => text != null && text.StartsWith("@string/") ? Value("string", text.Substring(8)) : text;

		/// <summary>The id of a reference ("@+id/name", "@id/name", "@drawable/name", ...); 0 for none.</summary>
		internal int IdOf(string reference)
		{
			if (reference == null || !reference.StartsWith("@") || !reference.Contains('/'))
				return 0;
			var kind = reference.Substring(1, reference.IndexOf('/') - 1).TrimStart('+');
			return Id(kind == "android:id" ? "id" : kind, reference.Substring(reference.IndexOf('/') + 1));
		}

		internal XElement Layout(int id)
		{
			var name = "layout/" + Name("layout", id) + ".xml";
			var owner = new[] { app }.Concat(AppDomain.CurrentDomain.GetAssemblies()).FirstOrDefault(a => a != null && !a.IsDynamic && a.GetManifestResourceNames().Contains(name))
				?? throw new NotFoundException("no embedded resource " + name);
			using (var stream = owner.GetManifestResourceStream(name))
				return XDocument.Load(stream).Root;
		}

		Dictionary<string, Dictionary<string, int>> Table()
		{
			if (app == null)
				return new Dictionary<string, Dictionary<string, int>>();
			lock (ids)
			{
				if (!ids.TryGetValue(app, out var table))
				{
					ids[app] = table = new Dictionary<string, Dictionary<string, int>>();
					var resource = app.GetTypes().FirstOrDefault(t => t.Name == "Resource" && !t.IsNested && t.GetNestedType("Id") != null);
					foreach (var nested in resource?.GetNestedTypes() ?? new Type[0])
						table[nested.Name == "Dimension" ? "dimen" : nested.Name.ToLowerInvariant()] = nested.GetFields(BindingFlags.Public | BindingFlags.Static)
							.Where(f => f.FieldType == typeof(int)).ToDictionary(f => f.Name, f => (int)f.GetValue(null));
				}
				return table;
			}
		}

		string Value(string kind, string name)
		{
			if (app == null)
				return null;
			lock (values)
			{
				if (!values.TryGetValue(app, out var table))
				{
					values[app] = table = new Dictionary<string, string>();
					foreach (var file in app.GetManifestResourceNames().Where(n => n.StartsWith("values/") && n.EndsWith(".xml")))
						using (var stream = app.GetManifestResourceStream(file))
							foreach (var element in XDocument.Load(stream).Root.Elements())
								table[element.Name.LocalName + "/" + (string)element.Attribute("name")] = Unescape(element.Value);
				}
				return table.TryGetValue(kind + "/" + name, out var value) ? value : null;
			}
		}

		static string Unescape(string text) => text.Trim().Trim('"').Replace("\\n", "\n").Replace("\\'", "'").Replace("\\\"", "\"");

		public class NotFoundException : Java.Lang.Exception
		{
			public NotFoundException(string message) : base(message)
			{
			}
		}
	}

	public class AssetManager : Java.Lang.Object
	{
	}
}

namespace Android.Util
{
	/// <summary>An element's attributes; GetAttributeValue(null, name) matches the local name in any namespace.</summary>
	public interface IAttributeSet
	{
		string GetAttributeValue(string namespaceUri, string name);
	}

	sealed class XmlAttributeSet : Java.Lang.Object, IAttributeSet
	{
		readonly XAttribute[] attributes;

		public XmlAttributeSet(XElement element)
		{
			attributes = element.Attributes().Where(a => !a.IsNamespaceDeclaration).ToArray();
		}

		public string GetAttributeValue(string namespaceUri, string name) =>
			attributes.FirstOrDefault(a => a.Name.LocalName == name && (namespaceUri == null || a.Name.NamespaceName == namespaceUri))?.Value;
	}
}

namespace Android.Views
{
	public class InflateException : Exception
	{
		public InflateException(string message, Exception inner = null) : base(message, inner)
		{
		}
	}

	public class LayoutInflater : Java.Lang.Object
	{
		static readonly Dictionary<string, Func<Context, IAttributeSet, View>> creators = new Dictionary<string, Func<Context, IAttributeSet, View>>();
		static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

		public LayoutInflater(Context context)
		{
			Context = context;
		}

		public interface IFactory
		{
			/// <summary>The view for an element, or null for the inflater's own choice.</summary>
			View OnCreateView(string name, Context context, IAttributeSet attrs);
		}

		public Context Context { get; }

		/// <summary>Asked first for every element this inflater builds.</summary>
		public IFactory Factory { get; set; }

		public static LayoutInflater From(Context context) => new LayoutInflater(context);

		/// <summary>Makes elements of this name (short or fully qualified) with the creator, for every inflater.</summary>
		public static void Register(string name, Func<Context, IAttributeSet, View> create)
		{
			lock (creators)
				creators[name] = create;
		}

		public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);

		public View Inflate(int resource, ViewGroup root, bool attachToRoot)
		{
			var resources = Context.Resources;
			var xml = resources.Layout(resource);
			if (xml.Name.LocalName == "merge")
			{
				foreach (var child in xml.Elements())
					Build(child, root, resources);
				return root;
			}
			var view = Build(xml, attachToRoot ? root : null, resources);
			if (root != null && !attachToRoot)
				view.LayoutParameters = root.GenerateLayoutParams(new XmlAttributeSet(xml));
			return attachToRoot && root != null ? root : view;
		}

		/// <summary>The default view for an element: registered creators, Android widgets, Java names ([Register]), .NET full names.</summary>
		public View CreateView(string name, Context context, IAttributeSet attrs)
		{
			Func<Context, IAttributeSet, View> create;
			lock (creators)
				creators.TryGetValue(name, out create);
			if (create != null)
				return create(context, attrs);
			var type = FindType(name) ?? throw new InflateException("Error inflating class " + name);
			return (View)(type.GetConstructor(new[] { typeof(Context), typeof(IAttributeSet) }) != null
				? Activator.CreateInstance(type, context, attrs)
				: Activator.CreateInstance(type, context));
		}

		/// <summary>A view class by its Java name ([Register], '/' or '.'), its .NET full name, or an Android widget's short name.</summary>
		internal static Type FindType(string name)
		{
			lock (types)
			{
				if (types.TryGetValue(name, out var found))
					return found;
				var shortName = name.StartsWith("android.widget.") || name.StartsWith("android.view.") ? name.Substring(name.LastIndexOf('.') + 1) : name;
				found = typeof(View).Assembly.GetType("Android.Widget." + shortName) ?? typeof(View).Assembly.GetType("Android.Views." + shortName);
				if (found == null && name.Contains('.'))
					found = AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).SelectMany(Types).FirstOrDefault(t =>
						string.Equals(t.FullName, name, StringComparison.OrdinalIgnoreCase)
						|| t.GetCustomAttribute<Android.Runtime.RegisterAttribute>(false)?.Name.Replace('/', '.') == name);
				return types[name] = found;
			}
		}

		View Build(XElement element, ViewGroup parent, Android.Content.Res.Resources resources)
		{
			var attrs = new XmlAttributeSet(element);
			var name = element.Name.LocalName;
			View view;
			try
			{
				if (name == "include")
				{
					view = Build(resources.Layout(resources.IdOf(attrs.GetAttributeValue(null, "layout"))), null, resources);
					if (resources.IdOf(attrs.GetAttributeValue(null, "id")) != 0)
						view.Id = resources.IdOf(attrs.GetAttributeValue(null, "id"));
				}
				else if (name == "fragment")
					view = InflateFragment(attrs, resources, parent);
				else
					view = Factory?.OnCreateView(name, Context, attrs) ?? CreateView(name, Context, attrs);
			}
			catch (Exception e) when (!(e is InflateException))
			{
				throw new InflateException("Error inflating " + name + ": " + e.Message, e);
			}
			if (parent != null)
			{
				view.LayoutParameters = parent.GenerateLayoutParams(attrs);
				parent.AddView(view);
			}
			if (view is ViewGroup group && name != "include")
				foreach (var child in element.Elements())
					Build(child, group, resources);
			return view;
		}

		View InflateFragment(IAttributeSet attrs, Android.Content.Res.Resources resources, ViewGroup parent)
		{
			var className = attrs.GetAttributeValue(null, "name") ?? attrs.GetAttributeValue(null, "class");
			var type = FindType(className) ?? throw new InflateException("no fragment class " + className);
			var activity = Context as Android.Support.V4.App.FragmentActivity ?? throw new InflateException("a <fragment> needs a FragmentActivity");
			var fragment = (Android.Support.V4.App.Fragment)Activator.CreateInstance(type);
			var view = activity.SupportFragmentManager.InflateFragment(fragment, resources.IdOf(attrs.GetAttributeValue(null, "id")), attrs.GetAttributeValue(null, "tag"), parent);
			view.Id = fragment.Id;
			return view;
		}

		static IEnumerable<Type> Types(Assembly assembly)
		{
			try
			{
				return assembly.GetTypes();
			}
			catch (ReflectionTypeLoadException e)
			{
				return e.Types.Where(t => t != null);
			}
		}
	}
}
