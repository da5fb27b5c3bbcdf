/*
 * Reads and writes save text on disk. Writes go to a .tmp sibling first and then replace the
 * target, which moves the old target to .bak. The async variants do the file work on the thread
 * pool and return to the main thread.
 */
using System.IO;
using System.Threading;
using Cysharp.Threading.Tasks;

namespace TorneMex.Core.Save.Data
{
    /// <summary>
    /// Atomic file I/O with backup rotation.
    /// Write: content → .tmp file → replace main file, keeping the previous main as .bak.
    /// </summary>
    public static class SaveFileIO
    {
        private const string TempSuffix = ".tmp";
        private const string BackupSuffix = ".bak";

        /// <summary>
        /// Atomic write: write content to .tmp, replace main file (keeping .bak of the previous main).
        /// </summary>
        public static async UniTask WriteAtomicAsync(string path, string content, CancellationToken ct = default)
        {
            EnsureDirectory(path);
            string tmp = path + TempSuffix;

            // Everything after this, including the replace, runs off the main thread; the token
            // only reaches the write call, so once that finishes the replace goes ahead.
            await UniTask.SwitchToThreadPool();
            try
            {
                await File.WriteAllTextAsync(tmp, content, ct);
                ReplaceWithBackup(tmp, path);
            }
            finally
            {
                // In finally so the caller resumes on the main thread even when the write or
                // replace throws or is cancelled.
                await UniTask.SwitchToMainThread();
            }
        }

        /// <summary>
        /// Synchronous atomic write.
        /// </summary>
        public static void WriteAtomicSync(string path, string content)
        {
            EnsureDirectory(path);
            string tmp = path + TempSuffix;
            File.WriteAllText(tmp, content);
            ReplaceWithBackup(tmp, path);
        }

        public static async UniTask<string> TryReadAsync(string path, CancellationToken ct = default)
        {
            // A missing file gives null without leaving the calling thread.
            if (!File.Exists(path))
            {
                return null;
            }

            await UniTask.SwitchToThreadPool();
            try
            {
                return await File.ReadAllTextAsync(path, ct);
            }
            finally
            {
                await UniTask.SwitchToMainThread();
            }
        }

        public static string TryReadSync(string path)
        {
            if (!File.Exists(path))
            {
                return null;
            }

            return File.ReadAllText(path);
        }

        public static bool Exists(string path)
        {
            return File.Exists(path);
        }

        /// <summary>
        /// Only builds the name; .bak holds the target as it was before the most recent replace.
        /// </summary>
        public static string BackupPath(string path) => path + BackupSuffix;

        /// <summary>
        /// Clears the backup and any leftover temp file along with the main file.
        /// </summary>
        public static void Delete(string path)
        {
            DeleteIfExists(path);
            DeleteIfExists(path + BackupSuffix);
            DeleteIfExists(path + TempSuffix);
        }

        private static void DeleteIfExists(string path)
        {
            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }

        private static void EnsureDirectory(string path)
        {
            // A bare file name yields an empty directory, and nothing is created.
            string dir = Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(dir) && !Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }
        }

        private static void ReplaceWithBackup(string tmp, string target)
        {
            // Example: the first write of save.json has no target, so the temp file is simply
            // moved and no .bak exists; every later write overwrites .bak with the previous
            // save.json.
            if (File.Exists(target))
            {
                // File.Replace(source, destination, backup) handles atomic-ish swap with .bak of the destination.
                File.Replace(tmp, target, target + BackupSuffix);
            }
            else
            {
                File.Move(tmp, target);
            }
        }
    }
}
