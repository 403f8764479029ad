// Part of the stand-in for the Unity engine: recognises image bytes (PNG, JPEG, GIF) and reads their size;
// writes PNG files. Pixels of downloaded images are not decoded.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine {
	internal static class ImageBytes {
		internal static bool TryReadSize(byte[] b, out int width, out int height) {
			width = height = 0;
			if (b == null) return false;
			// PNG: signature, then the IHDR chunk with width and height (big-endian)
			if (b.Length >= 24 && b[0] == 0x89 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G') {
				width = (b[16] << 24) | (b[17] << 16) | (b[18] << 8) | b[19];
				height = (b[20] << 24) | (b[21] << 16) | (b[22] << 8) | b[23];
				return true;
			}
			// GIF: logical screen size (little-endian)
			if (b.Length >= 10 && b[0] == 'G' && b[1] == 'I' && b[2] == 'F') {
				width = b[6] | (b[7] << 8);
				height = b[8] | (b[9] << 8);
				return true;
			}
			// JPEG: the first start-of-frame segment
			if (b.Length >= 4 && b[0] == 0xFF && b[1] == 0xD8) {
				int i = 2;
				while (i + 9 < b.Length) {
					if (b[i] != 0xFF) { i++; continue; }
					int marker = b[i + 1];
					if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC) {
						height = (b[i + 5] << 8) | b[i + 6];
						width = (b[i + 7] << 8) | b[i + 8];
						return true;
					}
					int len = (b[i + 2] << 8) | b[i + 3];
					i += 2 + len;
				}
				width = height = 8;
				return true;
			}
			return false;
		}

		// An RGBA, 8 bits a channel, PNG; rows from the top (textures count rows from the bottom).
		internal static byte[] EncodePng(int width, int height, Color32[] pixels) {
			MemoryStream raw = new MemoryStream();
			for (int y = height - 1; y >= 0; y--) {
				raw.WriteByte(0);
				for (int x = 0; x < width; x++) {
					Color32 c = pixels[y * width + x];
					raw.WriteByte(c.r); raw.WriteByte(c.g); raw.WriteByte(c.b); raw.WriteByte(c.a);
				}
			}
			MemoryStream z = new MemoryStream();
			using (ZLibStream zs = new ZLibStream(z, CompressionLevel.Optimal, true)) {
				raw.Position = 0;
				raw.CopyTo(zs);
			}
			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
			byte[] ihdr = new byte[13];
			WriteBE(ihdr, 0, width);
			WriteBE(ihdr, 4, height);
			ihdr[8] = 8;  // bit depth
			ihdr[9] = 6;  // RGBA
			Chunk(png, "IHDR", ihdr);
			Chunk(png, "IDAT", z.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		private static void WriteBE(byte[] b, int at, int v) {
			b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v;
		}

		private static void Chunk(Stream s, string type, byte[] data) {
			byte[] len = new byte[4];
			WriteBE(len, 0, data.Length);
			s.Write(len, 0, 4);
			byte[] body = new byte[4 + data.Length];
			for (int i = 0; i < 4; i++) body[i] = (byte)type[i];
			Array.Copy(data, 0, body, 4, data.Length);
			s.Write(body, 0, body.Length);
			byte[] crc = new byte[4];
			WriteBE(crc, 0, (int)Crc(body));
			s.Write(crc, 0, 4);
		}

		private static uint Crc(byte[] data) {
			uint c = 0xFFFFFFFF;
			foreach (byte d in data) {
				c ^= d;
				for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
			}
			return c ^ 0xFFFFFFFF;
		}
	}
}
