/*
 * A ScriptableObject that holds the serialized glyph rectangles of a bitmap font. The first read
 * of Height or GlyphMap builds a lookup by character and a font height.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class FontData : ScriptableObject {
	[System.Serializable]
		public class Glyph {
			public Rect uv;
			public Rect vert;
			public float width;
			public int charCode;
		}

		public static readonly char[] BreakableChars = {' ', '\t', '\r', '\n'};

		public Glyph[] glyphs;
		
		[System.NonSerialized]
		Dictionary<char, Glyph> glyphMap;

		[System.NonSerialized]
		float height = 0;

		[System.NonSerialized]
		bool initialized = false;

		public float Height {
			get {
				if (!initialized) {
					initialize();
				}
				return height;
			}
		}

		public Dictionary<char, Glyph> GlyphMap {
			get {
				if (!initialized) {
					initialize();
				}
				return glyphMap;
			}
		}

		/// <summary>
		/// Throws if glyphs is unset. A later glyph with the same char code replaces an earlier
		/// one. Height is the negated lowest vert.yMin and never drops below 0; a lowest yMin of
		/// -12 gives 12.
		/// </summary>
		void initialize() {
			if (glyphs == null) {
				throw new UnityException("Glyphs are not set.");
			}
			height = 0.0f;
			glyphMap = new Dictionary<char, Glyph>();
			foreach (Glyph glyph in glyphs) {
				glyphMap[(char)glyph.charCode] = glyph;
				height = Mathf.Min(height, glyph.vert.yMin);
			}
			height = -height;
			initialized = true;
		}
}
