// Part of the stand-in for the Unity engine: form data for a POST: url-encoded fields, or multipart when
// it holds a file.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

namespace UnityEngine {
	public sealed class WWWForm {
		private sealed class Part {
			public string name;
			public byte[] data;
			public string fileName;
			public string mimeType;
		}

		private readonly List<Part> m_parts = new List<Part>();
		private readonly string m_boundary = "----UnityStandInBoundary" + System.Guid.NewGuid().ToString("N");
		private bool m_multipart;

		public void AddField(string fieldName, string value) {
			m_parts.Add(new Part { name = fieldName, data = Encoding.UTF8.GetBytes(value ?? string.Empty) });
		}

		public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType) {
			// A missing file name becomes file.dat. Unity names it after the field with .dat
			// appended.
			m_parts.Add(new Part { name = fieldName, data = contents ?? new byte[0], fileName = fileName ?? "file.dat", mimeType = mimeType ?? "application/octet-stream" });
			m_multipart = true;
		}

		public Hashtable headers {
			get {
				Hashtable h = new Hashtable();
				h["Content-Type"] = m_multipart ? "multipart/form-data; boundary=\"" + m_boundary + "\"" : "application/x-www-form-urlencoded";
				return h;
			}
		}

		public byte[] data {
			get {
				MemoryStream s = new MemoryStream();
				if (!m_multipart) {
					for (int i = 0; i < m_parts.Count; i++) {
						if (i > 0) s.WriteByte((byte)'&');
						Write(s, WebUtility.UrlEncode(m_parts[i].name) + "=" + WebUtility.UrlEncode(Encoding.UTF8.GetString(m_parts[i].data)));
					}
					return s.ToArray();
				}
				foreach (Part p in m_parts) {
					Write(s, "--" + m_boundary + "\r\n");
					Write(s, "Content-Disposition: form-data; name=\"" + p.name + "\"" + (p.fileName != null ? "; filename=\"" + p.fileName + "\"" : "") + "\r\n");
					Write(s, "Content-Type: " + (p.mimeType ?? "text/plain; charset=\"utf-8\"") + "\r\n\r\n");
					s.Write(p.data, 0, p.data.Length);
					Write(s, "\r\n");
				}
				Write(s, "--" + m_boundary + "--\r\n");
				return s.ToArray();
			}
		}

		private static void Write(Stream s, string text) {
			byte[] b = Encoding.UTF8.GetBytes(text);
			s.Write(b, 0, b.Length);
		}
	}
}
