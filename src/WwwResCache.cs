using UnityEngine;
using System.IO;
using System.Collections.Generic;
using System;
using System.Security.Cryptography;
using System.Text;

public class WwwResCache
{
    protected const string CACHE_DIR = "WwwResCache";
    protected const string INDEX_NAME = "index.bin";
    /// <summary>
    /// 300 MiB, i.e. 314,572,800 bytes; LimitSize evicts while TotalSize is above this.
    /// </summary>
    protected const long CACHE_MAX_SIZE = 300L * 1024L * 1024L;
    protected const string URL_PROTOCOL_LOCAL = "file://";

    protected string m_strLocalDir;
    /// <summary>
    /// Set before the index is loaded, so a failed load and the Reset that follows happen only on
    /// the first call.
    /// </summary>
    protected bool m_bInitialized = false;

    protected Index m_index = new Index();

    /// <summary>
    /// Records are never deleted from the file or the dictionary; a removed entry keeps its slot
    /// with size 0, which keeps each entry's id equal to its record position and lets a later add
    /// of the same hash reuse it.
    /// </summary>
    protected class Index : IDisposable
    {
        protected const int SIZEOF_ENTRY = Entry.SIZEOF;

        protected string m_strFilename;

        /// <summary>
        /// Opened by Load and kept open for the life of the index so each entry write can seek into
        /// it.
        /// </summary>
        protected Stream m_stream;
        protected BinaryWriter m_writer;

        protected Dictionary<ulong, Entry> m_entries = new Dictionary<ulong, Entry>();

        /// <summary>
        /// Sum of Size over all entries; removed entries count as 0, and updates clamp it at zero.
        /// </summary>
        protected long m_nTotalSize;

        public Index() {}

        /// <summary>
        /// Writer is closed before the stream and both are nulled, so a second call does nothing.
        /// </summary>
        public void Dispose()
        {
            if (m_writer != null)
            {
                m_writer.Close();
                m_writer = null;
            }

            if (m_stream != null)
            {
                m_stream.Close();
                m_stream = null;
            }
        }

        public long TotalSize {
            get {
                return m_nTotalSize;
            }
        }

        /// <summary>
        /// OpenOrCreate makes a missing file an empty index. Returns false when the length is not a
        /// whole number of records, a record fails its position check, a hash repeats, or an
        /// exception is thrown; Init then calls Reset.
        /// </summary>
        public bool Load(string strFilename)
        {
            m_entries.Clear();
            m_nTotalSize = 0;

            bool bRet = true;
            try
            {
                m_stream = new FileStream(strFilename, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.Read);
                m_writer = new BinaryWriter(m_stream);

                // With 20-byte records a 50-byte file is rejected, while a 60-byte file yields
                // three entries.
                if ((m_stream.Length % SIZEOF_ENTRY) != 0)
                {
                    Log.Error(string.Format("Invalid filesize {0} for \"{1}\" (should be a multiple of {2})", m_stream.Length, strFilename, SIZEOF_ENTRY));
                    return false;
                }

                BinaryReader reader = new BinaryReader(m_stream);
                int nCount = (int)m_stream.Length / SIZEOF_ENTRY;

                m_entries = new Dictionary<ulong, Entry>(nCount);
                for (int i = 0; i < nCount; ++i)
                {
                    // Records are read in sequence without seeking, so entry i must start at byte
                    // i * 20; Read checks this.
                    var e = new Entry(i);
                    if (!e.Read(reader, false))
                        return false;

                    if (m_entries.ContainsKey(e.Hash))
                    {
                        Log.Error(string.Format("Hash {0:X016} already exists", e.Hash));
                        return false;
                    }

                    // Removed entries add nothing here but stay in the dictionary so their hash
                    // keeps its record slot.
                    m_nTotalSize += e.Size;
                    m_entries.Add(e.Hash, e);
                }
            }
            catch (System.Exception ex)
            {
                Log.Error(string.Format("Failed to access file \"{0}\" with error: {1}", strFilename, ex.ToString()));
                bRet = false;
            }

            return bRet;
        }

        /// <summary>
        /// Returns null for an unknown hash, a removed entry (size 0), or a different revision. A
        /// hit rewrites only the last-use field so FindLRU sees it as recently used; a failed write
        /// also gives null.
        /// </summary>
        public Entry Find(ulong nHash, uint nRevNum, string strFilename = null)
        {
            Entry e;

            if (!m_entries.TryGetValue(nHash, out e))
                return null;

            // 文件已被删除或已过期
            if (e.Size == 0 || e.RevNum != nRevNum)
                return null;

            // 更新 last_use
            if (!e.Write(m_writer, Entry.WriteFlag.UpdateUse))
                return null;

            return e;
        }

        /// <summary>
        /// An unknown hash gets a new record through Add; a known one, including a removed one, is
        /// rewritten in its own slot with the new revision and size.
        /// </summary>
        public Entry UpdateRevision(ulong nHash, uint nRevNum, uint nFileSize, string strFilename = null)
        {
            Entry e;
            if (!m_entries.TryGetValue(nHash, out e))
                return Add(nHash, nRevNum, nFileSize, strFilename);

            uint nOldSize = e.Size;

            e.RevNum = nRevNum;
            e.Size = nFileSize;

            if (!e.Write(m_writer, Entry.WriteFlag.UpdateRev))
                return null;

            // Long arithmetic lets the change be negative: replacing a 1000-byte file with a
            // 400-byte one subtracts 600 instead of wrapping as uint.
            m_nTotalSize += (long)nFileSize - (long)nOldSize;
            if (m_nTotalSize < 0) m_nTotalSize = 0;

            return e;
        }

        public Entry Remove(ulong nHash)
        {
            Entry e;
            if (!m_entries.TryGetValue(nHash, out e))
                return null;

            Remove(e);

            return e;
        }

        /// <summary>
        /// Marks the entry removed by writing size 0 into its record; the record, hash and revision
        /// stay.
        /// </summary>
        public bool Remove(Entry e)
        {
            uint nOldSize = e.Size;
            e.Size = 0;

            if (!e.Write(m_writer, Entry.WriteFlag.UpdateRev))
                return false;
            
            m_nTotalSize -= nOldSize;
            if (m_nTotalSize < 0) m_nTotalSize = 0;

            return true;
        }

        /// <summary>
        /// Linear scan over every entry, skipping removed ones; returns null when none has a size.
        /// Last use is in whole seconds, so ties keep the first one met in dictionary order.
        /// </summary>
        public Entry FindLRU()
        {
            Entry eRet = null;

            foreach (var e in m_entries.Values)
            {
                if (e.Size <= 0)
                    continue;

                if (eRet == null || e.LastUse < eRet.LastUse)
                    eRet = e;
            }

            return eRet;
        }

        protected Entry Add(ulong nHash, uint nRevNum, uint nFileSize, string strFilename = null)
        {
            // The entry count equals the record count because entries never leave the dictionary,
            // so the new record goes right after the last one.
            var e = new Entry(m_entries.Count);
            e.Hash = nHash;
            e.RevNum = nRevNum;
            e.Size = nFileSize;

            if (!e.Write(m_writer, Entry.WriteFlag.Full))
                return null;

            // The dictionary gains the entry only after its record is written.
            m_entries.Add(e.Hash, e);

            m_nTotalSize += nFileSize;

            return e;
        }
    }

    /// <summary>
    /// One index record: 8-byte hash, 4-byte revision, 4-byte size and 4-byte last use, written by
    /// BinaryWriter in that order.
    /// </summary>
    protected class Entry
    {
        public enum WriteFlag
        {
            Full = 0, // hash, version, filesize, last_use
            UpdateRev = 1, // version, filesize, last_use
            UpdateUse = 2, // last_use
        };

        /// <summary>
        /// Byte offsets within a record: Hash 0, RevNum 8, Size 12, LastUse 16, and Total 20 as the
        /// record size.
        /// </summary>
        public enum Offset
        {
            Hash = 0,
            RevNum = Hash + sizeof(ulong),
            Size = RevNum + sizeof(uint),
            LastUse = Size + sizeof(uint),
            Total = LastUse + sizeof(uint)
        };

        public const int SIZEOF = (int)Offset.Total;

        protected ulong m_nHash;
        protected uint m_nRevNum;
        protected uint m_nSize;
        protected uint m_nLastUse;

        /// <summary>
        /// Record position in the index file; the record starts at byte m_nId * 20.
        /// </summary>
        protected int m_nId;

        public Entry(int nId)
        {
            m_nId = nId;
        }

        public ulong Hash {
            get { return m_nHash; }
            set { m_nHash = value; }
        }

        public string HashString {
            get { return string.Format("{0:X016}", m_nHash); }
        }

        public uint RevNum {
            get { return m_nRevNum; }
            set { m_nRevNum = value; }
        }

        public uint Size {
            get { return m_nSize; }
            set { m_nSize = value; }
        }

        public uint LastUse {
            get { return m_nLastUse; }
        }

        public int Id {
            get { return m_nId; }
        }

        /// <summary>
        /// Without a forced seek the reader must already sit at this record's start, as in Load's
        /// sequential pass.
        /// </summary>
        public bool Read(BinaryReader br, bool bForceSeek = false) {
            if (bForceSeek)
                br.BaseStream.Seek(m_nId * SIZEOF, SeekOrigin.Begin);

            if (!PreCheckIntegrity(br.BaseStream))
                return false;

            m_nHash = br.ReadUInt64();
            m_nRevNum = br.ReadUInt32();
            m_nSize = br.ReadUInt32();
            m_nLastUse = br.ReadUInt32();

            if (!PostCheckIntegrity(br.BaseStream))
                return false;

            return true;
        }

        /// <summary>
        /// Seeks to the record start, checks the position, stamps last use with the current time,
        /// then writes the fields the flag names. Each flag ends by writing last use at offset 16
        /// and flushing.
        /// </summary>
        public bool Write(BinaryWriter bw, WriteFlag nFlag = WriteFlag.Full) {
            bw.Seek(m_nId * SIZEOF, SeekOrigin.Begin);

            if (!PreCheckIntegrity(bw.BaseStream))
                return false;

            // Every write refreshes last use, so adding, updating or removing an entry also marks
            // it recently used.
            UpdateLastUse();

            switch (nFlag)
            {
                case WriteFlag.Full:
                    bw.Write(m_nHash);
                    bw.Write(m_nRevNum);
                    bw.Write(m_nSize);
                    break;

                case WriteFlag.UpdateRev:
                    // Skips the 8-byte hash so the writer lands on the revision at offset 8.
                    bw.Seek((int)Offset.RevNum - (int)Offset.Hash, SeekOrigin.Current);
                    bw.Write(m_nRevNum);
                    bw.Write(m_nSize);
                    break;

                case WriteFlag.UpdateUse:
                    // Skips hash, revision and size (16 bytes) to reach last use.
                    bw.Seek((int)Offset.LastUse - (int)Offset.Hash, SeekOrigin.Current);
                    break;

                default:
                    break;
            }

            bw.Write(m_nLastUse);
            bw.Flush();

            if (!PostCheckIntegrity(bw.BaseStream))
                return false;

            return true;
        }

        /// <summary>
        /// Any fraction of a second is dropped by the cast to uint.
        /// </summary>
        protected void UpdateLastUse() {
            // 因为移植性方面的关系,这里不用 ticks 而是用
            double dTimeNow = Utils.DateTimeToUnixTimeStamp(DateTime.UtcNow);
            m_nLastUse = (uint)dTimeNow;
        }

        /// <summary>
        /// The stream must sit exactly on this entry's record start. For id 3 that is byte 60; at
        /// byte 40 the expected id is 2 and the check fails.
        /// </summary>
        protected bool CheckIntegrity(Stream s) {
            if (m_nId < 0)
            {
                Log.Error(string.Format("Index integrity check failed; invalid id {0} (hash:{1:X016})", m_nId, m_nHash));
                return false;
            }

            long nPos = s.Position;
            if ((nPos % SIZEOF) != 0)
            {
                Log.Error(string.Format("Index integrity check failed; invalid offset {0} for entry id {1} (hash:{2:X016})", nPos, m_nId, m_nHash));
                return false;
            }

            int nOffset = (int)nPos / SIZEOF;
            if (nOffset != m_nId)
            {
                Log.Error(string.Format("Index integrity check failed; invalid id {0} (hash:{1:X016}) at offset {2} (expected id {3})", m_nId, m_nHash, nPos, nOffset));
                return false;
            }

            return true;
        }

        protected bool PreCheckIntegrity(Stream s) {
            return CheckIntegrity(s);
        }

        protected bool PostCheckIntegrity(Stream s) {
            return true;
        }
    }

    /// <summary>
    /// Runs once, when the static m_cache is created, so the directory exists before any call.
    /// </summary>
    protected WwwResCache() {
        m_strLocalDir = Path.Combine(Application.temporaryCachePath, CACHE_DIR);
        Directory.CreateDirectory(m_strLocalDir);
    }

    // 读取接口,调用时使用原生的 url
    public static string GetLocalUrl(string strRemoteUrl) {
        return m_cache._GetLocalUrl(strRemoteUrl);
    }

    // add 和 remove 的外部接口
    public static void AddData(string strRemoteUrl, byte[] data) {
        m_cache._AddData(strRemoteUrl, data);
    }

    public static void RemoveEntry(string strRemoteUrl) {
        m_cache._RemoveEntry(strRemoteUrl);
    }

    /// <summary>
    /// Called at the start of every instance entry point; a failed load wipes the cache directory
    /// and starts an empty index.
    /// </summary>
    protected void Init() {
        if (m_bInitialized)
            return;

        m_bInitialized = true;

        string strIndexFile = Path.Combine(m_strLocalDir, INDEX_NAME);
        if (!m_index.Load(strIndexFile))
            Reset();
    }

    protected bool ParseRevision(string strUrl, out string strDomain, out string strRelPath, out uint nRevNum) {
        strDomain = null;
        strRelPath = null;
        nRevNum = 0U;

        int i = strUrl.IndexOf("://");
        if (i < 0)
            return false;

        int n = strUrl.IndexOf("/", i + 3);
        if (n < 0)
            return false;

        strDomain = strUrl.Substring(0, n);
        string strUrlRes = strUrl.Substring(n + 1);

        string strDir = Path.GetDirectoryName(strUrlRes);
        string strFileName = Path.GetFileNameWithoutExtension(strUrlRes);
        string strFileExt = Path.GetExtension(strUrlRes);

        string strBaseName;

        // LastIndexOf means "a_r1_r2" splits into base "a_r1" and revision 2.
        int _rIndex = strFileName.LastIndexOf("_r");

        if (_rIndex >= 0)
        {
            strBaseName = strFileName.Substring(0, _rIndex);
            string strRevNum = strFileName.Substring(_rIndex + 2);

            if (!uint.TryParse(strRevNum, out nRevNum))
                return false;
        }
        else
        {
            strBaseName = strFileName;
            nRevNum = 0;
        }

        // The domain is left out of the key, so the same path on different hosts maps to the same
        // entry.
        strRelPath = strDir + "/" + strBaseName + strFileExt;
        return true;
    }

    /// <summary>
    /// CRC32 of the ASCII bytes fills the low 32 bits and CRC32 of the reversed bytes the high 32
    /// bits. Encoding.ASCII turns non-ASCII characters into '?', so paths differing only there get
    /// the same hash.
    /// </summary>
    protected static ulong CalcHash64(string str) {
        byte[] arrayA = Encoding.ASCII.GetBytes(str);
        byte[] arrayB = new byte[arrayA.Length];
        // The copy is needed because Array.Reverse works in place.
        Array.Copy(arrayA, arrayB, arrayA.Length);
        Array.Reverse(arrayB);

        uint r1 = CalcCrc32(arrayA);
        uint r2 = CalcCrc32(arrayB);

        ulong ret = ((ulong)r2) << 32;
        ret |= r1;

        return ret;
    }

    protected static uint CalcCrc32(byte[] data) {
        return CalcCrc32_SharpZipLib(data);
    }

    protected static uint CalcCrc32_SharpZipLib(byte[] data) {
        var sum = new ICSharpCode.SharpZipLib.Checksum.Crc32();
        sum.Update(data);
        return (uint)sum.Value;
    }

    protected string _GetLocalUrl(string strRemoteUrl) {
        Init();

        string strDomain, strRelPath;
        uint nRevNum;
        if (!ParseRevision(strRemoteUrl, out strDomain, out strRelPath, out nRevNum))
            return string.Empty;

        ulong nHash = CalcHash64(strRelPath);

        Entry e = m_index.Find(nHash, nRevNum);
        if (e == null)
            return string.Empty;

        // The file name is the hash as 16 hex digits, the same name GetLocalPath builds.
        string s = URL_PROTOCOL_LOCAL + m_strLocalDir + "/" + e.HashString;

        // 将所有 '\\' 替换为 '/'
        s = s.Replace('\\', '/');
        return s;
    }

    /// <summary>
    /// Writes the data over any earlier file for the same path, then updates the index. A failed
    /// file write removes any earlier index entry for the path.
    /// </summary>
    protected void _AddData(string strRemoteUrl, byte[] data) {
        Init();

        string strDomain, strRelPath;
        uint nRevNum;
        if (!ParseRevision(strRemoteUrl, out strDomain, out strRelPath, out nRevNum))
            return;

        ulong nHash = CalcHash64(strRelPath);
        string strLocalPath = GetLocalPath(nHash);
        long nLen = 0;

        try
        {
            // FileMode.Create truncates any earlier file for this path.
            using (FileStream fs = new FileStream(strLocalPath, FileMode.Create, FileAccess.Write, FileShare.Read))
            {
                BinaryWriter wr = new BinaryWriter(fs);
                wr.Write(data);
                wr.Flush();

                nLen = fs.Length;
                fs.Close();
            }
        }
        catch (System.Exception)
        {
            // The old file may already be truncated, so its index entry is marked removed.
            m_index.Remove(nHash);
            return;
        }

        Entry e = m_index.UpdateRevision(nHash, nRevNum, (uint)nLen);

        // index 更新失败了, 放弃整个 cache, 也不添加 entry
        if (e == null)
            Reset();

        // The new entry has the newest last use, so others go first; an entry larger than the
        // limit on its own is evicted as well.
        LimitSize();
    }

    /// <summary>
    /// The revision is parsed but not used: the file and index entry for the path are removed
    /// whatever revision the URL names. File deletion errors are ignored.
    /// </summary>
    public void _RemoveEntry(string strRemoteUrl) {
        Init();

        string strDomain, strRelPath;
        uint nRevNum;
        if (!ParseRevision(strRemoteUrl, out strDomain, out strRelPath, out nRevNum))
            return;

        ulong nHash = CalcHash64(strRelPath);

        string strLocalPath = GetLocalPath(nHash);
        try
        {
            File.Delete(strLocalPath);
        }
        catch (System.Exception)
        {
        }

        Entry e = m_index.Remove(nHash);
        // Not in the index, so there is nothing more to remove.
        if (e == null)
            return;
    }

    /// <summary>
    /// Each pass deletes the least recently used file and marks its entry removed, lowering
    /// TotalSize. At 310 MiB with a 20 MiB oldest entry, one pass leaves 290 MiB. Stops when under
    /// the limit, when no entry has a size, or after a failed index write triggers Reset.
    /// </summary>
    protected void LimitSize() {
        bool bContinue = true;
        while (bContinue && m_index.TotalSize > CACHE_MAX_SIZE)
        {
            var e = m_index.FindLRU();
            if (e != null && e.Size > 0)
            {
                string strLocalPath = GetLocalPath(e.Hash);
                try
                {
                    File.Delete(strLocalPath);
                }
                catch (System.Exception)
                {
                }

                if (!m_index.Remove(e))
                {
                    bContinue = false;
                    Reset();
                }
            }
            else
            {
                bContinue = false;
            }
        }
    }

    /// <summary>
    /// Closes the index, deletes every file directly in the cache directory including index.bin,
    /// then loads a new empty index file. The first failed deletion ends the loop and is logged.
    /// </summary>
    protected void Reset() {
        m_index.Dispose();

        try
        {
            string[] strFiles = Directory.GetFiles(m_strLocalDir, "*.*");
            foreach (string strPath in strFiles)
            {
                File.Delete(strPath);
            }
        }
        catch (System.Exception ex)
        {
            Log.Error(string.Format("Failed to reset cache directory \"{0}\" with error: {1}", m_strLocalDir, ex.ToString()));
        }

        m_index = new Index();

        string strIndexFile = Path.Combine(m_strLocalDir, INDEX_NAME);
        m_index.Load(strIndexFile);
    }

    protected string GetLocalPath(ulong nHash) {
        // For hash 0x1F the file name is "000000000000001F".
        return Path.Combine(m_strLocalDir, string.Format("{0:X016}", nHash));
    }

    /// <summary>
    /// Built during static initialization; its index is loaded lazily by Init.
    /// </summary>
    protected static WwwResCache m_cache = new WwwResCache();
}
