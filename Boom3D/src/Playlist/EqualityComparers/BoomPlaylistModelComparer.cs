/*
 * Compares playlist entries by their Source path alone, so two separate objects pointing at the
 * same location count as equal and hash alike.
 */
using Boom3D.PlaylistApp;
using System.Collections.Generic;

namespace Boom3D.Playlist.EqualityComparers
{
    public class BoomPlaylistModelComparer : IEqualityComparer<PlaylistModel>
    {
        public bool Equals(PlaylistModel x, PlaylistModel y)
        {
            if (ReferenceEquals(x, y)) return true;
            if (x == null || y == null) return false;
            // Title, Id and the other fields play no part; string equality here is ordinal and
            // case-sensitive.
            return x.Source == y.Source;
        }

        public int GetHashCode(PlaylistModel item)
        {
            if (item == null) return 0;
            return item.Source != null ? item.Source.GetHashCode() : 0;
        }

    }
}
