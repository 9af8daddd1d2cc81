/*
 * Defines the station record shared by the radio view models and mapped by sqlite-net to the
 * FavouriteRadios table, plus a one-column search-history record. RadioContent raises
 * PropertyChanged for the three flags the station lists bind to. It also keeps a Baseline alias
 * that the database ignores.
 */
using SQLite;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Boom3D.RadioApp
{
    //Data Model for Radios class
    [Table("FavouriteRadios")]
    public class RadioContent : INotifyPropertyChanged
    {
        // Data Model Properties
        // Basic Details
        [Column("Type")]
        public string Type { get; set; }

        /// <summary>
        /// Permalink is the primary key, so at most one stored row exists per station. The view
        /// models also match stations to the selection and favourites by it.
        /// </summary>
        [PrimaryKey, Column("Permalink")] // SQLite requires a primary key
        public string Permalink { get; set; }

        [Column("Name")]
        public string Name { get; set; }

        /// <summary>
        /// The [Ignore]d Baseline alias below reads and writes this same value, so only this column
        /// is stored.
        /// </summary>
        [Column("BaseLine")]
        public string BaseLine { get; set; }

        // The catalogue's name for BaseLine
        [Ignore]
        public string Baseline { get => BaseLine; set => BaseLine = value; }

        // Additional Details
        [Column("Description")]
        public string Description { get; set; }

        [Column("Logo")]
        public string Logo { get; set; }

        [Column("SmallLogo")]
        public string SmallLogo { get; set; }

        [Column("Country")]
        public string Country { get; set; }

        [Column("Timezone")]
        public string Timezone { get; set; }

        [Column("Language")]
        public string Language { get; set; }

        [Column("Web")]
        public string Web { get; set; }

        /// <summary>
        /// Kept as the int the catalogue supplies. The view models copy it unchanged.
        /// </summary>
        [Column("TechRating")]
        public int TechRating { get; set; }

        // Stream check reported by the catalogue; not stored
        [Ignore]
        public Monitoring Monitoring { get; set; }

        // For Favourites
        private bool _favouriteStatus = false;
        [Column("FavouriteStatus")]
        public bool FavouriteStatus
        {
            get => _favouriteStatus;
            // Notifies even when the value is unchanged, so every assignment from the view models
            // refreshes the bindings.
            set
            {
                if (value != _favouriteStatus)
                {
                    _favouriteStatus = value;
                }
                NotifyPropertyChanged();
            }
        }

        private bool _currentlyPlaying = false;
        // For Currently Playing
        [Column("CurrentlyPlaying")]
        public bool CurrentlyPlaying
        {
            get => _currentlyPlaying;
            set
            {
                if (value != _currentlyPlaying)
                {
                    _currentlyPlaying = value;
                }
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// IsLoaded starts true. The view models set it false only for the selected station while
        /// the play/pause button is disabled.
        /// </summary>
        private bool _IsLoaded = true;
        // For Loaded State
        [Column("IsLoaded")]
        public bool IsLoaded
        {
            get => _IsLoaded;
            set
            {
                if (value != _IsLoaded)
                {
                    _IsLoaded = value;
                }
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Defaults to false, and none of the three view models sets it.
        /// </summary>
        [Column("IsCustomRadio")]
        [DefaultValue(false)]
        public bool IsCustomRadio { get; set; } = false;

        // INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged = delegate { };
        /// <summary>
        /// PropertyChanged starts as an empty delegate, so invoking it needs no null check.
        /// CallerMemberName supplies the calling property's name when none is passed.
        /// </summary>
        public void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    //Data Model for Search History
    [Table("RadioSearchHistory")]
    public class RadioSearchHistory
    {
        // Data Model Properties
        // Basic Details
        [Column("SearchText")]
        public string Title { get; set; }
 
    }
}
