/*
 * Maps a row of the SQLite Equalizer table to an object the equalizer drop-down binds to. Built-in
 * presets are also created in memory with this type, and their band columns stay zero.
 * DropDownItemsViewModel reads the rows with SELECT * ordered by CustomSortIndex, and the columns
 * are filled by name. Values gathers the band gains in band order.
 */
using System.Collections.ObjectModel;
using System.Windows.Media;
using SQLite;

namespace Boom3D.Controls
{
    /// <summary>
    /// An equalizer preset of the drop-down. User presets are rows of the Equalizer table, with
    /// their 31 band gains in S1 to S31.
    /// </summary>
    [Table("Equalizer")]
    public class DropDownModel
    {
        /// <summary>
        /// Title is the primary key, so the table holds at most one row per preset name.
        /// </summary>
        [PrimaryKey, Column("Title")]
        public string Title { get; set; }

        /// <summary>
        /// The text shown for the preset.
        /// </summary>
        public string Text => Title;

        /// <summary>
        /// As DropDownItemsViewModel numbers them, 0 is the default preset and 1 to 25 are the
        /// engine's built-in presets.
        /// </summary>
        [Column("EQIndex")]
        public int EQIndex { get; set; }

        /// <summary>
        /// True for a preset saved from the sliders, whose gains are its own Values rather than
        /// the engine's preset of EQIndex.
        /// </summary>
        [Column("IsChanged")]
        public bool IsChanged { get; set; }

        /// <summary>
        /// This only orders the user rows. Built-in entries keep 0 and are appended after the user
        /// rows.
        /// </summary>
        [Column("CustomSortIndex")]
        public int CustomSortIndex { get; set; }

        [Column("IsHidden")]
        public bool IsHidden { get; set; }

        /// <summary>
        /// Ignore keeps the brushes out of the table, so rows read from it have null brushes until
        /// they are set.
        /// </summary>
        [Ignore]
        public Brush Icon { get; set; }

        [Ignore]
        public Brush SelectedIcon { get; set; }

        public Brush IconBrush => Icon;

        /// <summary>
        /// A new collection is built on each read, so editing it leaves S1 to S31 unchanged. Index
        /// 0 holds S1 and index 30 holds S31.
        /// </summary>
        public Collection<double> Values => new Collection<double> { S1, S2, S3, S4, S5, S6, S7, S8, S9, S10, S11, S12, S13, S14, S15, S16, S17, S18, S19, S20, S21, S22, S23, S24, S25, S26, S27, S28, S29, S30, S31 };

        [Column("S1")]
        public double S1 { get; set; }

        [Column("S2")]
        public double S2 { get; set; }

        [Column("S3")]
        public double S3 { get; set; }

        [Column("S4")]
        public double S4 { get; set; }

        [Column("S5")]
        public double S5 { get; set; }

        [Column("S6")]
        public double S6 { get; set; }

        [Column("S7")]
        public double S7 { get; set; }

        [Column("S8")]
        public double S8 { get; set; }

        [Column("S9")]
        public double S9 { get; set; }

        [Column("S10")]
        public double S10 { get; set; }

        [Column("S11")]
        public double S11 { get; set; }

        [Column("S12")]
        public double S12 { get; set; }

        [Column("S13")]
        public double S13 { get; set; }

        [Column("S14")]
        public double S14 { get; set; }

        [Column("S15")]
        public double S15 { get; set; }

        [Column("S16")]
        public double S16 { get; set; }

        [Column("S17")]
        public double S17 { get; set; }

        [Column("S18")]
        public double S18 { get; set; }

        [Column("S19")]
        public double S19 { get; set; }

        [Column("S20")]
        public double S20 { get; set; }

        [Column("S21")]
        public double S21 { get; set; }

        [Column("S22")]
        public double S22 { get; set; }

        [Column("S23")]
        public double S23 { get; set; }

        [Column("S24")]
        public double S24 { get; set; }

        [Column("S25")]
        public double S25 { get; set; }

        [Column("S26")]
        public double S26 { get; set; }

        [Column("S27")]
        public double S27 { get; set; }

        [Column("S28")]
        public double S28 { get; set; }

        [Column("S29")]
        public double S29 { get; set; }

        [Column("S30")]
        public double S30 { get; set; }

        [Column("S31")]
        public double S31 { get; set; }
    }
}
