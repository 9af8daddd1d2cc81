using System.Collections.Generic;

namespace Boom3D.Controls
{
    /// <summary>
    /// The presets export file; the lowercase names are its JSON keys.
    /// </summary>
    public class JSONPresetModel
    {
        public List<Preset> presets { get; set; }
    }

    public class Preset
    {
        public string name { get; set; }

        public BasicEQValues basic { get; set; }

        public AdvancedEQValues advanced { get; set; }
    }

    /// <summary>
    /// The ten bands of the basic equalizer.
    /// </summary>
    public class BasicEQValues
    {
        public double S1 { get; set; }
        public double S2 { get; set; }
        public double S3 { get; set; }
        public double S4 { get; set; }
        public double S5 { get; set; }
        public double S6 { get; set; }
        public double S7 { get; set; }
        public double S8 { get; set; }
        public double S9 { get; set; }
        public double S10 { get; set; }
    }

    /// <summary>
    /// The 31 bands of the advanced equalizer: the basic ten and S11-S31.
    /// </summary>
    public class AdvancedEQValues : BasicEQValues
    {
        public double S11 { get; set; }
        public double S12 { get; set; }
        public double S13 { get; set; }
        public double S14 { get; set; }
        public double S15 { get; set; }
        public double S16 { get; set; }
        public double S17 { get; set; }
        public double S18 { get; set; }
        public double S19 { get; set; }
        public double S20 { get; set; }
        public double S21 { get; set; }
        public double S22 { get; set; }
        public double S23 { get; set; }
        public double S24 { get; set; }
        public double S25 { get; set; }
        public double S26 { get; set; }
        public double S27 { get; set; }
        public double S28 { get; set; }
        public double S29 { get; set; }
        public double S30 { get; set; }
        public double S31 { get; set; }
    }

    /// <summary>
    /// Outcome of saving a preset under a title: None when it was stored, or the choice made
    /// when the title was taken (replace it, enter a new title, or cancel).
    /// </summary>
    public enum Status
    {
        New,
        Replace,
        Cancel,
        None
    }
}
