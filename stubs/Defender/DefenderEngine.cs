// Stand-in for the Microsoft Defender engine, which does the scanning on Windows and which this
// machine lacks. Its signatures come from signatures.txt beside the program, a line a threat: the
// name, the severity and the text that marks an infected file, separated by tabs (the EICAR test
// string is the one shipped). A file that holds a signature is detected; removal deletes it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Defender
{
    /// <summary>
    /// A file that holds a signature: the threat's name and severity, and the file's path.
    /// </summary>
    public record Detection(string Name, string Severity, string Path);

    public class DefenderEngine
    {
        private readonly List<(string Name, string Severity, byte[] Marker)> _signatures = new List<(string, string, byte[])>();

        /// <summary>
        /// Loads the signatures; returns false when the file cannot be read or holds none.
        /// </summary>
        public bool LoadSignatures()
        {
            _signatures.Clear();
            try
            {
                foreach (var fields in File.ReadLines(Path.Combine(AppContext.BaseDirectory, "signatures.txt")).Select(x => x.Split('\t')))
                {
                    if (fields.Length == 3)
                    {
                        _signatures.Add((fields[0], fields[1], Encoding.ASCII.GetBytes(fields[2])));
                    }
                }
            }
            catch (IOException)
            {
                return false;
            }
            return _signatures.Count > 0;
        }

        /// <summary>
        /// Reads every file under the folder, reporting each one's path before it is read, and
        /// returns a detection for each signature that a file holds. Folders that cannot be
        /// entered are passed over.
        /// </summary>
        public List<Detection> Scan(string folder, IProgress<string> progress)
        {
            var detections = new List<Detection>();
            var options = new EnumerationOptions { RecurseSubdirectories = true, IgnoreInaccessible = true };
            var overlap = _signatures.Max(x => x.Marker.Length) - 1;
            var buffer = new byte[(1 << 20) + overlap];
            foreach (var path in Directory.EnumerateFiles(folder, "*", options))
            {
                progress.Report(path);
                detections.AddRange(FindSignatures(path, buffer, overlap).Select(x => new Detection(x.Name, x.Severity, path)));
            }
            return detections;
        }

        /// <summary>
        /// Removes a detected file; throws when it cannot be deleted.
        /// </summary>
        public void Remove(string path)
        {
            File.Delete(path);
        }

        /// <summary>
        /// Reads the file in blocks, keeping the last overlap bytes of each block so that a
        /// signature that spans two blocks is still found.
        /// </summary>
        private List<(string Name, string Severity, byte[] Marker)> FindSignatures(string path, byte[] buffer, int overlap)
        {
            var found = new List<(string Name, string Severity, byte[] Marker)>();
            using var stream = File.OpenRead(path);
            int kept = 0, read;
            while ((read = stream.Read(buffer, kept, buffer.Length - kept)) > 0)
            {
                var filled = kept + read;
                found.AddRange(_signatures.Where(x => !found.Contains(x) && buffer.AsSpan(0, filled).IndexOf(x.Marker) >= 0));
                kept = Math.Min(overlap, filled);
                buffer.AsSpan(filled - kept, kept).CopyTo(buffer);
            }
            return found;
        }
    }
}
