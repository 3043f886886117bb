/*
 * Wraps a Xamarin.Forms.Font together with TextDecorations, so the custom views receive both in
 * one value. The static factories and the With methods build new instances from their Forms
 * equivalents. GetFont returns the inner font for the views' Font setters to apply.
 */
using System;
using Xamarin.Forms;

namespace Portation
{
	public class Font
	{
		Xamarin.Forms.Font font = Xamarin.Forms.Font.Default;

		public Font(Xamarin.Forms.Font font)
		{
			this.font = font;
		}
		public Font(Xamarin.Forms.Font font, TextDecorations textDecorations)
		{
			this.font = font;
			this.TextDecorations = textDecorations;
		}

		/// <summary>
		/// Builds a fresh instance on every read, with TextDecorations set to None.
		/// </summary>
		public static Font Default => new Font(Xamarin.Forms.Font.Default);
		public bool IsDefault => font.IsDefault;
		public FontAttributes FontAttributes => font.FontAttributes;
		public bool UseNamedSize => font.UseNamedSize;
		public NamedSize NamedSize => font.NamedSize;
		public double FontSize => font.FontSize;
		public string FontFamily => font.FontFamily;
		/// <summary>
		/// Only the two-argument constructor sets this; otherwise it stays None.
		/// </summary>
		public TextDecorations TextDecorations { get; private set; } = TextDecorations.None;

		[Obsolete]
		public static Font BoldSystemFontOfSize(double size) => new Font(Xamarin.Forms.Font.BoldSystemFontOfSize(size));

		[Obsolete]
		public static Font BoldSystemFontOfSize(NamedSize size) => new Font(Xamarin.Forms.Font.BoldSystemFontOfSize(size));
		public static Font OfSize(string name, double size) => new Font(Xamarin.Forms.Font.OfSize(name, size));
		public static Font OfSize(string name, NamedSize size) => new Font(Xamarin.Forms.Font.OfSize(name, size));
		public static Font SystemFontOfSize(double size) => new Font(Xamarin.Forms.Font.SystemFontOfSize(size));
		public static Font SystemFontOfSize(NamedSize size) => new Font(Xamarin.Forms.Font.SystemFontOfSize(size));
		public static Font SystemFontOfSize(double size, FontAttributes attributes) => new Font(Xamarin.Forms.Font.SystemFontOfSize(size, attributes));
		public static Font SystemFontOfSize(NamedSize size, FontAttributes attributes) => new Font(Xamarin.Forms.Font.SystemFontOfSize(size, attributes));
		public static Font SystemFontOfSize(double size, FontAttributes attributes, TextDecorations textDecorations) => new Font(Xamarin.Forms.Font.SystemFontOfSize(size, attributes), textDecorations);
		public static Font SystemFontOfSize(NamedSize size, FontAttributes attributes, TextDecorations textDecorations) => new Font(Xamarin.Forms.Font.SystemFontOfSize(size, attributes), textDecorations);

		/// <summary>
		/// Equality needs both the inner font and the decorations to match. The hash uses only the
		/// font, which is consistent because equal instances share it.
		/// </summary>
		public override bool Equals(object obj) => obj is Font other && (other.font.Equals(font) && other.TextDecorations == TextDecorations);
		public override int GetHashCode() => font.GetHashCode();
		public override string ToString() => font.ToString();

		/// <summary>
		/// WithAttributes and WithSize return instances with TextDecorations None;
		/// WithAttributesAndTextDecorations is the one that carries decorations into the result.
		/// </summary>
		public Font WithAttributes(FontAttributes fontAttributes) => new Font(font.WithAttributes(fontAttributes));

		public Font WithAttributesAndTextDecorations(FontAttributes fontAttributes, TextDecorations textDecorations) => new Font(font.WithAttributes(fontAttributes), textDecorations);

		public Font WithSize(NamedSize size) => new Font(font.WithSize(size));
		public Font WithSize(double size) => new Font(font.WithSize(size));

		/// <summary>
		/// Handles null: two nulls compare equal through the lifted comparisons, while null against
		/// an instance compares unequal.
		/// </summary>
		public static bool operator ==(Font left, Font right) => left?.font == right?.font && left?.TextDecorations == right?.TextDecorations;

		public static bool operator !=(Font left, Font right) => left?.font != right?.font || left?.TextDecorations != right?.TextDecorations;

		/// <summary>
		/// The custom views pass this to SetValue on their font property.
		/// </summary>
		public Xamarin.Forms.Font GetFont() {
			return font;
		}
	}
}
