using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Boom3D.Controls;

namespace Boom3D.Data
{
    /// <summary>
    /// Single shared store of the user's equalizer presets (the Equalizer table). Band values
    /// come as invariant-culture strings, S1 to S31.
    /// </summary>
    public class EqualizerDataAccess
    {
        public static EqualizerDataAccess Instance = new EqualizerDataAccess();

        private EqualizerDataAccess() { }

        /// <summary>
        /// Stores a new preset first in the sort order. Returns 1, or 0 when a preset with this
        /// title exists already.
        /// </summary>
        public int AddRow(int eqIndex, string title, Collection<string> values)
        {
            string query = "INSERT OR IGNORE INTO Equalizer (EQIndex, Title, IsChanged, CustomSortIndex, IsHidden, S1, S2, S3, S4, S5, S6, S7, S8, S9, S10, S11, S12, S13, S14, S15, S16, S17, S18, S19, S20, S21, S22, S23, S24, S25, S26, S27, S28, S29, S30, S31) " +
                "VALUES (?, ?, 1, 0, 0, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?)";
            var args = new object[] { eqIndex, title }.Concat(values).ToArray();
            return DataAccess.CUD(query, args);
        }

        /// <summary>
        /// Moves every other preset one place down, after a preset was stored first.
        /// </summary>
        public void IncrementCustomSortIndex(string title)
        {
            DataAccess.CUD("UPDATE Equalizer SET CustomSortIndex = CustomSortIndex + 1 WHERE Title <> ?", title);
        }

        /// <summary>
        /// Replaces the band values of the preset with this title; returns the rows changed.
        /// </summary>
        public static int UpdateValues(string title, Collection<string> values)
        {
            string query = "UPDATE Equalizer SET S1 = ?, S2 = ?, S3 = ?, S4 = ?, S5 = ?, S6 = ?, S7 = ?, S8 = ?, S9 = ?, S10 = ?, S11 = ?, S12 = ?, S13 = ?, S14 = ?, S15 = ?, S16 = ?, S17 = ?, S18 = ?, S19 = ?, S20 = ?, S21 = ?, S22 = ?, S23 = ?, S24 = ?, S25 = ?, S26 = ?, S27 = ?, S28 = ?, S29 = ?, S30 = ?, S31 = ? WHERE Title = ?";
            return DataAccess.CUD(query, values.Append(title).ToArray<object>());
        }

        /// <summary>
        /// Deletes the preset with this title; returns the rows changed.
        /// </summary>
        public int DeleteRow(string title)
        {
            return DataAccess.CUD("DELETE FROM Equalizer WHERE Title = ?", title);
        }

        /// <summary>
        /// Hides the preset with this title from the preset list, or shows it again.
        /// </summary>
        public int UpdateIsHidden(string title, bool isHidden)
        {
            return DataAccess.CUD("UPDATE Equalizer SET IsHidden = ? WHERE Title = ?", isHidden, title);
        }

        /// <summary>
        /// Stores the order of the presets as listed: each user preset gets its place among the user
        /// presets as CustomSortIndex. The built-in presets are not rows and are skipped.
        /// </summary>
        public void UpdateCustomSortIndex(IEnumerable<DropDownModel> presets)
        {
            int index = 0;
            foreach (DropDownModel preset in presets.Where(p => p.IsChanged))
            {
                DataAccess.CUD("UPDATE Equalizer SET CustomSortIndex = ? WHERE Title = ?", index++, preset.Title);
            }
        }
    }
}
