// Stand-in for the Windows Runtime: secondary tiles, kept in a file in the app's local folder so a
// later start finds them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Windows.Foundation;
using Windows.Storage;

namespace Windows.UI.StartScreen
{
    public enum TileOptions { ShowNameOnLogo = 1 }

    public sealed class SecondaryTile
    {
        private static readonly object Sync = new object();

        /// <summary>
        /// shortName, tileOptions and logoReference are ignored in this stub.
        /// </summary>
        public SecondaryTile(string tileId, string shortName, string displayName, string arguments, TileOptions tileOptions, Uri logoReference)
        {
            TileId = tileId;
            DisplayName = displayName;
            Arguments = arguments;
        }

        public string TileId { get; private set; }
        public string DisplayName { get; private set; }
        public string Arguments { get; private set; }

        private static string StorePath
        {
            get { return Path.Combine(ApplicationData.Current.LocalFolder.Path, "SecondaryTiles.txt"); }
        }

        private static List<string> Lines()
        {
            return File.Exists(StorePath) ? File.ReadAllLines(StorePath).ToList() : new List<string>();
        }

        public static IAsyncOperation<IReadOnlyList<SecondaryTile>> FindAllAsync()
        {
            lock (Sync)
            {
                return AsyncOperation<IReadOnlyList<SecondaryTile>>.Run(() => Lines().Select(line => line.Split('\t'))
                    .Select(f => new SecondaryTile(f[0], f[1], f[1], f[2], TileOptions.ShowNameOnLogo, null)).ToList());
            }
        }

        /// <summary>
        /// Pins at once and always reports true, where the Windows Runtime asks the user and
        /// reports false if the user declines.
        /// </summary>
        public IAsyncOperation<bool> RequestCreateAsync()
        {
            lock (Sync)
            {
                File.AppendAllLines(StorePath, new[] { TileId + "\t" + DisplayName + "\t" + Arguments });
                Console.WriteLine("[tile] pinned " + DisplayName + " " + Arguments);
                return AsyncOperation<bool>.Run(() => true);
            }
        }

        public IAsyncOperation<bool> RequestDeleteAsync()
        {
            lock (Sync)
            {
                File.WriteAllLines(StorePath, Lines().Where(line => line.Split('\t')[0] != TileId));
                Console.WriteLine("[tile] removed " + DisplayName + " " + Arguments);
                return AsyncOperation<bool>.Run(() => true);
            }
        }
    }
}
