/*
 * Pins and unpins Start screen secondary tiles linked by their launch arguments. Create pins a
 * tile whose arguments are the given uri, and DeleteLast later finds a tile by those same
 * arguments. Both swallow every exception and return no result.
 */
using System;
using Windows.UI.StartScreen;
using System.Linq;

namespace GarlaZa.Common
{
	internal class ShellTileHelper
	{
		public async static void DeleteLast(string uri)
		{
            try
            {
                var secondaryTiles = await SecondaryTile.FindAllAsync();
                // Only the first tile with matching arguments is removed; if none match, nothing
                // happens.
                var tile = secondaryTiles.FirstOrDefault(t => t.Arguments == uri);

                if (tile != null)
                    await tile.RequestDeleteAsync();
            }
            catch (InvalidOperationException) { }
            catch (Exception) { }
        }

        public async static void Create (string backgroundImageUri, string title, string uri)
		{
			try {
				// A new GUID per call means the same uri can pin several tiles, so lookup uses
				// arguments rather than the id.
				string tileId = Guid.NewGuid().ToString();

				var tile = new SecondaryTile(
				    tileId,
				    title,
				    title,
				    uri,
				    TileOptions.ShowNameOnLogo,
				    new Uri(backgroundImageUri));

				await tile.RequestCreateAsync();
			}
            catch (InvalidOperationException) { }
            catch (Exception) { }
        }
    }
}
