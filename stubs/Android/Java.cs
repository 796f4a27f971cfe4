// Stand-in for the Java side of Mono.Android: Java.Lang (Object, Class, Exception), Java.IO (File,
// IOException), Java.Util (Locale), Java.Interop (Export) and Android.Runtime (JNI ownership, [Register],
// JavaCast, ResourceIdManager). Nothing crosses to a Java VM: these are plain .NET objects.
using System;
using System.Globalization;

namespace Java.Lang
{
	public class Object : Android.Runtime.IJavaObject, IDisposable
	{
		public Object()
		{
		}

		public void Dispose()
		{
			Dispose(true);
		}

		protected virtual void Dispose(bool disposing)
		{
		}
	}

	public sealed class Class : Object
	{
		Class(Type type)
		{
			Type = type;
		}

		public Type Type { get; }

		public static Class FromType(Type type) => new Class(type);
	}

	public class Exception : System.Exception
	{
		public Exception()
		{
		}

		public Exception(string message) : base(message)
		{
		}
	}
}

namespace Java.IO
{
	public class File : Java.Lang.Object
	{
		public File(string path)
		{
			Path = path;
		}

		public string Path { get; }

		public string AbsolutePath => System.IO.Path.GetFullPath(Path);
	}

	public class IOException : Java.Lang.Exception
	{
		public IOException(string message) : base(message)
		{
		}
	}
}

namespace Java.Util
{
	public class Locale : Java.Lang.Object
	{
		readonly string name;

		Locale(string name)
		{
			this.name = name;
		}

		/// <summary>The current culture as Java names it ("de_AT"); en_US under the invariant culture.</summary>
		public static Locale Default
		{
			get
			{
				var culture = CultureInfo.CurrentCulture.Name;
				return new Locale(string.IsNullOrEmpty(culture) ? "en_US" : culture.Replace('-', '_'));
			}
		}

		public override string ToString() => name;
	}
}

namespace Java.Interop
{
	[AttributeUsage(AttributeTargets.Method)]
	public sealed class ExportAttribute : Attribute
	{
	}
}

namespace Android.Runtime
{
	public enum JniHandleOwnership
	{
	}

	public interface IJavaObject : IDisposable
	{
	}

	/// <summary>The Java name of a class or member; the inflater also finds custom views by it.</summary>
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface | AttributeTargets.Method | AttributeTargets.Constructor | AttributeTargets.Property | AttributeTargets.Field)]
	public sealed class RegisterAttribute : Attribute
	{
		public RegisterAttribute(string name)
		{
			Name = name;
		}

		public string Name { get; }
	}

	public static class Extensions
	{
		public static TResult JavaCast<TResult>(this IJavaObject instance) where TResult : class, IJavaObject
		{
			if (instance == null)
				return null;
			return instance as TResult ?? throw new InvalidCastException(instance.GetType().FullName + " is not " + typeof(TResult).FullName);
		}
	}

	public static class ResourceIdManager
	{
		/// <summary>Xamarin links library resource ids here; the ids of the stand-in never change.</summary>
		public static void UpdateIdValues()
		{
		}
	}
}
