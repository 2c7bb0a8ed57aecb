namespace GameUpdateService.Models
{
    using System.Collections.Generic;
    using System.IO;
    using System.Text;

    /// <summary>
    /// The update manifest FileInfoMap_{GameId}.dat: UTF-8 text, one line a file,
    /// FileName, FileSize, FileHash (MD5 as hex) and FileHashCheck, separated by tabs.
    /// </summary>
    public class FileInfoMap
    {
        private readonly List<KeyValuePair<string, FileInfoMapEntry>> _Entries =
            new List<KeyValuePair<string, FileInfoMapEntry>>();

        /// <summary>
        /// Reads the manifest at the path; a line it cannot read throws.
        /// </summary>
        public void ParseInfoMap(string path)
        {
            _Entries.Clear();
            foreach (var line in File.ReadAllLines(path, Encoding.UTF8))
            {
                if (string.IsNullOrWhiteSpace(line))
                {
                    continue;
                }

                var fields = line.Split('\t');
                var entry = new FileInfoMapEntry
                {
                    FileName = fields[0],
                    FileSize = long.Parse(fields[1]),
                    FileHash = fields[2],
                    FileHashCheck = int.Parse(fields[3]),
                };
                _Entries.Add(new KeyValuePair<string, FileInfoMapEntry>(entry.FileName, entry));
            }
        }

        public List<KeyValuePair<string, FileInfoMapEntry>> GetList()
        {
            return new List<KeyValuePair<string, FileInfoMapEntry>>(_Entries);
        }
    }

    public class FileInfoMapEntry
    {
        public string FileName { get; set; }

        public long FileSize { get; set; }

        public string FileHash { get; set; }

        /// <summary>
        /// 1 when the file is checked in the repair pass.
        /// </summary>
        public int FileHashCheck { get; set; }
    }
}
