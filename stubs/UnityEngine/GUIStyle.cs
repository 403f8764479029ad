// Part of the stand-in for the Unity engine: an IMGUI style. Nothing is drawn; text sizes are measured
// with a fixed-pitch estimate (a character is half the font size wide, a line 1.2 font sizes high).
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public class GUIStyle {
		private const int DefaultFontSize = 13;

		public GUIStyleState normal { get; set; } = new GUIStyleState();
		public GUIStyleState hover { get; set; } = new GUIStyleState();
		public GUIStyleState onHover { get; set; } = new GUIStyleState();
		public RectOffset padding { get; set; } = new RectOffset();
		public Font font { get; set; }
		public int fontSize { get; set; }
		public FontStyle fontStyle { get; set; }
		public TextClipping clipping { get; set; }
		public bool wordWrap { get; set; }

		public GUIStyle() {
		}

		public GUIStyle(GUIStyle other) {
			normal = other.normal.Copy();
			hover = other.hover.Copy();
			onHover = other.onHover.Copy();
			padding = other.padding.Copy();
			font = other.font;
			fontSize = other.fontSize;
			fontStyle = other.fontStyle;
			clipping = other.clipping;
			wordWrap = other.wordWrap;
		}

		private float CharWidth { get { return (fontSize > 0 ? fontSize : DefaultFontSize) * 0.5f; } }
		private float LineHeight { get { return (fontSize > 0 ? fontSize : DefaultFontSize) * 1.2f; } }

		private static string Text(GUIContent content) {
			return content == null || content.text == null ? string.Empty : content.text;
		}

		// The lines the text takes when wrapped at the given width (whole words; a longer word keeps a line).
		private List<string> Lines(string text, float width) {
			List<string> lines = new List<string>();
			foreach (string paragraph in text.Split('\n')) {
				if (!wordWrap || width <= 0f) {
					lines.Add(paragraph);
					continue;
				}
				// Unity wraps by glyph widths; here by a character count: width 100 at font size
				// 13 with no padding gives 100/6.5, so 15 characters a line.
				int perLine = Math.Max(1, (int)((width - padding.horizontal) / CharWidth));
				string line = string.Empty;
				foreach (string word in paragraph.Split(' ')) {
					string candidate = line.Length == 0 ? word : line + " " + word;
					if (candidate.Length > perLine && line.Length > 0) {
						lines.Add(line);
						line = word;
					} else {
						line = candidate;
					}
				}
				lines.Add(line);
			}
			return lines;
		}

		public Vector2 CalcSize(GUIContent content) {
			List<string> lines = Lines(Text(content), 0f);
			int longest = 0;
			foreach (string l in lines) longest = Math.Max(longest, l.Length);
			return new Vector2(longest * CharWidth + padding.horizontal, lines.Count * LineHeight + padding.vertical);
		}

		public float CalcHeight(GUIContent content, float width) {
			return Lines(Text(content), width).Count * LineHeight + padding.vertical;
		}

		public void CalcMinMaxWidth(GUIContent content, out float minWidth, out float maxWidth) {
			string text = Text(content);
			int longestWord = 0;
			foreach (string word in text.Split(' ', '\n')) longestWord = Math.Max(longestWord, word.Length);
			int longestLine = 0;
			foreach (string line in text.Split('\n')) longestLine = Math.Max(longestLine, line.Length);
			maxWidth = longestLine * CharWidth + padding.horizontal;
			minWidth = wordWrap ? longestWord * CharWidth + padding.horizontal : maxWidth;
		}
	}
}
