// Stand-in for Mono.Android's Android.Graphics and Android.Graphics.Drawables: colours, bitmaps that know
// their size (BitmapFactory reads it from BMP and PNG headers), and a canvas and paint that draw nothing but
// the texts, which the bitmap keeps (the screen shows them).
using System;
using System.Collections.Generic;
using System.Globalization;
using Android.Content.Res;

namespace Android.Graphics
{
	public struct Color
	{
		readonly int argb;

		public Color(int argb)
		{
			this.argb = argb;
		}

		public static Color White => new Color(unchecked((int)0xFFFFFFFF));

		public static Color Argb(int alpha, int red, int green, int blue) => new Color((alpha << 24) | (red << 16) | (green << 8) | blue);

		public override string ToString() => "#" + argb.ToString("X8");
	}

	public class Point : Java.Lang.Object
	{
		public Point()
		{
		}

		public int X { get; set; }
		public int Y { get; set; }
	}

	public class Bitmap : Java.Lang.Object
	{
		readonly Config config;

		internal Bitmap(int width, int height, Config config = null)
		{
			Width = width;
			Height = height;
			this.config = config ?? Config.Argb8888;
		}

		public int Width { get; }
		public int Height { get; }

		/// <summary>The texts drawn onto it, in order.</summary>
		public List<string> Texts { get; } = new List<string>();

		public Config GetConfig() => config;

		public Bitmap Copy(Config config, bool isMutable) => new Bitmap(Width, Height, config);

		public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter) => new Bitmap(dstWidth, dstHeight, src.config);

		public static Bitmap CreateBitmap(Bitmap source, int x, int y, int width, int height) => new Bitmap(width, height, source.config);

		public sealed class Config : Java.Lang.Object
		{
			Config()
			{
			}

			public static Config Argb8888 { get; } = new Config();
		}
	}

	public static class BitmapFactory
	{
		/// <summary>A BMP or PNG (its size read from the header); null for anything else.</summary>
		public static Bitmap DecodeByteArray(byte[] data, int offset, int length)
		{
			if (data == null || length < 26)
				return null;
			var d = new ReadOnlySpan<byte>(data, offset, length);
			if (d[0] == 'B' && d[1] == 'M')
				return new Bitmap(BitConverter.ToInt32(d.Slice(18, 4)), Math.Abs(BitConverter.ToInt32(d.Slice(22, 4))));
			if (d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G')
				return new Bitmap(BigEndian(d.Slice(16, 4)), BigEndian(d.Slice(20, 4)));
			return null;
		}

		/// <summary>A drawable's bitmap: 48x48 (the drawables are placeholders).</summary>
		public static Bitmap DecodeResource(Resources res, int id) => new Bitmap(48, 48);

		static int BigEndian(ReadOnlySpan<byte> b) => (b[0] << 24) | (b[1] << 16) | (b[2] << 8) | b[3];
	}

	[Flags]
	public enum PaintFlags
	{
		AntiAlias = 1
	}

	public class Typeface : Java.Lang.Object
	{
		public static Typeface CreateFromAsset(AssetManager mgr, string path) => new Typeface();
	}

	public class Paint : Java.Lang.Object
	{
		public Paint(PaintFlags flags)
		{
		}

		public Color Color { get; set; }
		public float StrokeWidth { get; set; }
		public float TextSize { get; set; }
		public Align TextAlign { get; set; }

		public Typeface SetTypeface(Typeface typeface) => typeface;

		public enum Align
		{
			Left,
			Right
		}
	}

	/// <summary>Draws nothing but the texts, which its bitmap keeps.</summary>
	public class Canvas : Java.Lang.Object
	{
		readonly Bitmap bitmap;

		public Canvas(Bitmap bitmap)
		{
			this.bitmap = bitmap;
		}

		public void DrawLine(float startX, float startY, float stopX, float stopY, Paint paint)
		{
		}

		public void DrawText(string text, float x, float y, Paint paint)
		{
			bitmap.Texts.Add(text);
		}
	}
}

namespace Android.Graphics.Drawables
{
	/// <summary>A drawable; ResourceId is the drawable resource it came from (0 for a bitmap).</summary>
	public class Drawable : Java.Lang.Object
	{
		public int ResourceId { get; internal set; }
		public virtual int IntrinsicWidth => 48;
		public virtual int IntrinsicHeight => 48;
	}

	public class BitmapDrawable : Drawable
	{
		public BitmapDrawable(Bitmap bitmap)
		{
			Bitmap = bitmap;
		}

		public Bitmap Bitmap { get; }
		public override int IntrinsicWidth => Bitmap.Width;
		public override int IntrinsicHeight => Bitmap.Height;
	}
}
