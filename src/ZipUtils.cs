using System.Collections.Generic;
using System.IO;
using System.Text;
using ICSharpCode.SharpZipLib.Zip;

/// <summary>
/// Unpacks the zipped data files: each downloaded .zip holds its XML text as one entry. Entries are
/// read as UTF-8 text (a byte-order mark is dropped).
/// </summary>
public static class ZipUtils
{
	/// <summary>
	/// Text of the first file in the archive, or null when the bytes are empty or not a zip archive.
	/// </summary>
	public static string UnzipFileFromByteArray(byte[] _bytes)
	{
		List<string> files = Unzip(_bytes, true);
		return (files != null && files.Count > 0) ? files[0] : null;
	}

	/// <summary>
	/// Texts of every file in the archive, in archive order; null when the bytes cannot be read as a
	/// zip archive.
	/// </summary>
	public static List<string> UnzipFilesFromByteArray(byte[] _bytes)
	{
		return Unzip(_bytes, false);
	}

	private static List<string> Unzip(byte[] _bytes, bool _firstOnly)
	{
		if (_bytes == null || _bytes.Length == 0)
		{
			return null;
		}
		List<string> files = new List<string>();
		try
		{
			using (ZipInputStream zip = new ZipInputStream(new MemoryStream(_bytes)))
			{
				ZipEntry entry;
				while ((entry = zip.GetNextEntry()) != null)
				{
					if (!entry.IsFile)
					{
						continue;
					}
					MemoryStream data = new MemoryStream();
					zip.CopyTo(data);
					data.Position = 0;
					using (StreamReader reader = new StreamReader(data, Encoding.UTF8, true))
					{
						files.Add(reader.ReadToEnd());
					}
					if (_firstOnly)
					{
						break;
					}
				}
			}
		}
		catch (ZipException e)
		{
			Log.Error("ZipUtils: cannot unzip data (" + e.Message + ")", Log.LOGTYPE_LOAD);
			return null;
		}
		catch (IOException e)
		{
			Log.Error("ZipUtils: cannot unzip data (" + e.Message + ")", Log.LOGTYPE_LOAD);
			return null;
		}
		return files;
	}
}
