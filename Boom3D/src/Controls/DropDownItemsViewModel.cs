using System.Collections.ObjectModel;
using Boom3D.Data;

namespace Boom3D.Controls
{
    /// <summary>
    /// The presets the equalizer drop-down lists: the user's presets from the Equalizer table,
    /// newest first as their CustomSortIndex orders them, then the default preset (EQIndex 0) and
    /// the engine's built-in presets, whose EQIndex is the engine's preset number.
    /// </summary>
    public class DropDownItemsViewModel
    {
        /// <summary>
        /// Names of the engine's presets 1 to 25, in the engine's order.
        /// </summary>
        private static readonly string[] BuiltInTitles =
        {
            "Music", "Bass Boost", "Acoustic", "Sixties", "Classical", "Dubstep", "Electronic", "Flat", "Hip Hop",
            "House", "Jazz", "Loud", "Party", "Reggae", "Soft", "Treble Boost", "Vocals", "RnB", "Metal", "Pop",
            "Rock", "Movie", "Deep", "Lounge", "Games"
        };

        public DropDownItemsViewModel(bool isExpired)
        {
            IsExpired = isExpired;
            var userPresets = DataAccess.GetDataByQuery<DropDownModel>("SELECT * FROM Equalizer ORDER BY CustomSortIndex")
                ?? new System.Collections.Generic.List<DropDownModel>();

            EQPresets = new ObservableCollection<DropDownModel>(userPresets);
            EQPresets.Add(new DropDownModel { Title = Constants.DefualtPresetTitle, EQIndex = 0 });
            for (int i = 0; i < BuiltInTitles.Length; i++)
            {
                EQPresets.Add(new DropDownModel { Title = BuiltInTitles[i], EQIndex = i + 1 });
            }
        }

        public bool IsExpired { get; }

        public ObservableCollection<DropDownModel> EQPresets { get; }
    }
}
