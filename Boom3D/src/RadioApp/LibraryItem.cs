using SQLite;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Boom3D.RadioApp
{
    /// <summary>
    /// An entry of the library panel. User playlists are also rows of the UserPlaylist table;
    /// Type and PageName are set after they are read.
    /// </summary>
    [Table("UserPlaylist")]
    public class LibraryItem : INotifyPropertyChanged
    {
        private string _title;
        private bool _isEditable;

        [PrimaryKey, AutoIncrement, Column("Id")]
        public int Id { get; set; }

        [Column("Title")]
        public string Title
        {
            get => _title;
            set { _title = value; NotifyPropertyChanged(); }
        }

        [Column("CustomPlaylistSortIndex")]
        public int CustomPlaylistSortIndex { get; set; }

        [Ignore]
        public LibraryType Type { get; set; }

        [Ignore]
        public PageType PageName { get; set; }

        /// <summary>
        /// True while the title is being renamed in place.
        /// </summary>
        [Ignore]
        public bool IsEditable
        {
            get => _isEditable;
            set { _isEditable = value; NotifyPropertyChanged(); }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    public enum LibraryType
    {
        Radio,
        DefaultPlaylist,
        Explore,
        UserPlaylist
    }

    /// <summary>
    /// The page a library entry opens.
    /// </summary>
    public enum PageType
    {
        AllSongsPlaylist,
        RecentlyAddedPlaylist,
        RecentlyPlayedPlaylist,
        MostPlayedPlaylist,
        UserPlaylist,
        LocalRadio,
        FavouritesRadio,
        CountryRadio,
        PopularRadio,
        MoodsRadio,
        MusicGenreRadio,
        ShowsOnAirRadio,
        SpecialSelectionRadio,
        SpotlightRadio,
        TagsRadio,
        TopicRadio
    }
}
