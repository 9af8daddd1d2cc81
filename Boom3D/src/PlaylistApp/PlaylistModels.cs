/*
 * Defines the SQLite-mapped rows used by the playlist: a track record stored in the BoomPlaylist
 * table, a subclass stored in UpNextPlaylist that adds an index, a single-ID row type, and a row
 * holding saved search text. The Table and Column attributes set the table and column names, and
 * Ignore-marked members are not stored. The track record rebuilds a WPF thumbnail from its
 * album-art bytes on every read of AlbumImage. When no art is stored, it falls back to a packaged
 * default image.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.Serialization.Json;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Audio;
using Boom3D.Helpers;
using SQLite;

namespace Boom3D.PlaylistApp
{
    [Table("BoomPlaylist")]
    public class PlaylistModel : IAudioFile, INotifyPropertyChanged
    {
        /// <summary>
        /// Backing fields for FavouriteStatus and CurrentlyPlaying; their setters store a value
        /// only when it differs from the current one.
        /// </summary>
        private bool _favouriteStatus, _currentlyPlaying;
        /// <summary>
        /// Holds the MemoryStream from the latest thumbnail decode; GetImageFromStream disposes any
        /// earlier one before it creates the next.
        /// </summary>
        private MemoryStream stream;

        [Column("Title")]
        public string Title { get; set; }

        [PrimaryKey, AutoIncrement]
        [DefaultValue(0)]
        [Column("Id")]
        public virtual int Id { get; set; }

        /// <summary>
        /// Stored in the Location column; BoomPlaylistModelComparer treats this path as the entry's
        /// identity.
        /// </summary>
        [Column("Location")]
        public string Source { get; set; }

        [Column("Artist")]
        public string Artist { get; set; }

        [Column("Comments")]
        public string Comments { get; set; }

        [Column("Year")]
        public string Year { get; set; }

        [Column("Album")]
        public string Album { get; set; }

        [Column("AlbumArt")]
        public byte[] AlbumArt { get; set; }

        [Column("Time")]
        public string Time { get; set; }

        [Column("ShortTime")]
        public string ShortTime
        {
            get
            {
                // Derived from Time on every read: "00:03:25" gives "03:25", and since only the
                // minutes and seconds fields are formatted, "01:02:03" gives "02:03".
                var timeFormat = "{0:mm\\:ss}";
                // If Time is null or does not parse, duration stays TimeSpan.Zero and the result
                // is "00:00".
                TimeSpan.TryParse(Time, out var duration);
                return string.Format(timeFormat, duration);
            }
            // Assignments are discarded, because the value is always computed from Time.
            set
            {

            }

        }

        [Column("AddedTime")]
        public DateTime AddedTime { get; set; }

        [Column("LastPlayedTime")]
        public DateTime LastPlayedTime { get; set; }

        [Column("PlayCount")]
        public int PlayCount { get; set; }

        /// <summary>
        /// Marked Ignore, so it is not stored and starts as ExceptionCode.None on every loaded row.
        /// </summary>
        [Ignore]
        public ExceptionCode Exception { get; set; } = ExceptionCode.None;

        /// <summary>
        /// Starts with an empty delegate, so the event can be raised without a null check.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged = delegate { };

        [Column("PlaylistContainer")]
        public string PlaylistContainer { get; set; }

        [Column("IsNextFrom")]
        public bool IsNextFrom { get; set; }

        [Column("IsUpNext")]
        public bool IsUpNext { get; set; }

        [Ignore]
        public ImageSource AlbumImage
        {
            get
            {
                // Not cached: each read decodes and resizes AlbumArt again and returns a new
                // BitmapImage.
                return GetImageFromStream(this.AlbumArt);
            }

            set { }
        }

        [Column("ImageArt40")]
        public byte[] ImageArt40 { get; set; }

        [Column("FavouriteStatus")]
        public bool FavouriteStatus
        {
            get
            {
                return _favouriteStatus;
            }
            set
            {
                if (value != _favouriteStatus)
                {
                    _favouriteStatus = value;
                }
            }
        }

        [Column("CurrentlyPlaying")]
        public bool CurrentlyPlaying
        {
            get
            {
                return _currentlyPlaying;
            }
            set
            {
                if (value != _currentlyPlaying)
                {
                    _currentlyPlaying = value;
                }
            }
        }

        /// <summary>
        /// Defaults to true for new instances.
        /// </summary>
        private bool _IsLoaded = true;
        [Column("IsLoaded")]
        public bool IsLoaded
        {
            get
            {
                return _IsLoaded;
            }
            set
            {
                if (value != _IsLoaded)
                {
                    _IsLoaded = value;
                }
            }
        }

        public TimeSpan AudioDuration { get; set; }
        public TimeSpan CurrentPosition { get; set; }

        public string Description
        {
            get;
            set;
        }

        private ImageSource GetImageFromStream(byte[] blob)
        {
            // Null and zero-length art both take the default-image path below.
            if (blob != null && blob.Length != 0)
            {
                DisposeMediaStream();
                // The bytes first pass through LibraryHelper.Resize with 40, and the stream is
                // opened read-only.
                stream = new MemoryStream(LibraryHelper.Resize(blob, 40), false);
                BitmapImage bi = new BitmapImage();
                bi.BeginInit();
                // OnLoad makes EndInit read the whole image, which is why the stream can be closed
                // and disposed straight after.
                bi.CacheOption = BitmapCacheOption.OnLoad;
                bi.StreamSource = stream;
                bi.EndInit();
                stream.Close();
                stream.Dispose();
                return bi;
            }

            // Fallback image loaded from the application's resources by pack URI.
            return new BitmapImage(new Uri("pack://application:,,,/Boom3D;component/Playlist/Assets/default_album_art.png", UriKind.RelativeOrAbsolute));
        }

        private void DisposeMediaStream()
        {
            if (stream != null)
            {
                stream.Close();
                stream.Dispose();
                stream = null;
            }

        }
    }

    /// <summary>
    /// Same columns as PlaylistModel, stored in the UpNextPlaylist table; Id is redeclared with
    /// only DefaultValue and Column attributes.
    /// </summary>
    [Table("UpNextPlaylist")]
    public class UpNextBoomPlaylistModel : PlaylistModel
    {
        [DefaultValue(0)]
        [Column("Id")]
        public override int Id { get; set; }

        /// <summary>
        /// Position of the entry within the up-next list.
        /// </summary>
        [Column("PlaylistIndex")]
        public int PlaylistIndex { get; set; }
    }

    public class LastRowID
    {
        [Column("ID")]
        public int ID { get; set; }
    }


    /// <summary>
    /// One row per saved search, with Title mapped to the SearchText column.
    /// </summary>
    [Table("PlaylistSearchHistory")]
    public class PlaylistSearchHistory
    {
        [Column("SearchText")]
        public string Title { get; set; }
    }

}
