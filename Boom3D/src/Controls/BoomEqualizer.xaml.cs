/*
 * Drives a 31-slider graphic equalizer: a basic mode shows only every third slider (S3, S6 … S30,
 * ten bands), and an advanced mode shows all 31. Preset or saved gains come in through
 * UpdateSliderValues, which takes them from GetEQValues and writes them to the sliders. User drags
 * go out through Sliders_ValueChanged, which sets IsSliderValueChanged and fires the commands and
 * events. Switching IsAdvanced either reloads the stored Model or converts the current slider
 * values between the 10- and 31-band layouts, and every accepted change redraws the shadow mask.
 * The static GetBandValuesFor exposes the current gains as a float array through the last
 * constructed instance.
 */
using Boom3D.Data;
using Boom3D.Dialogs;
using Boom3D.Helpers;
using Boom3D.Properties;
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Input;

namespace Boom3D.Controls
{
    /// <summary>
    /// Interaction logic for BoomEqualizer.xaml
    /// </summary>
    public partial class BoomEqualizer : UserControl
    {
        #region fields 

        /// <summary>
        /// Gain bounds of the sliders. IsChanging compares against them exactly, and the difference
        /// calculations add 12 to them.
        /// </summary>
        private double MaxValue = 12;
        private double MinValue = -12;

        /// <summary>
        /// Last model passed to UpdateSliderValues. It is kept so that a mode switch can reload its
        /// values without the caller passing it again.
        /// </summary>
        private DropDownModel Model;

        /// <summary>
        /// Most recently constructed control. The static GetBandValuesFor reads slider values
        /// through it, and each new instance replaces the previous one.
        /// </summary>
        private static BoomEqualizer Instance;

        /// <summary>
        /// Previous wave value. WaveSliderChanged stores it just before GetWave uses it to compute
        /// the shift.
        /// </summary>
        private double pvalue;
        #endregion fields

        #region Events 

        /// <summary>
        /// Raised only for slider changes made while the pointer is over the slider and not blocked
        /// by IsExpired.
        /// </summary>
        public event RoutedPropertyChangedEventHandler<double> SliderValueChanged;
        /// <summary>
        /// Raised when Enter is pressed in a slider's dB popup, after DBPopupCommand has run.
        /// </summary>
        public event KeyEventHandler DbValueChanged;
        /// <summary>
        /// Raised when the pointer enters a slider thumb, before the SliderKnobMouseOver command
        /// executes.
        /// </summary>
        public event MouseEventHandler EqualizerSliderThumbEnter;
        #endregion Events

        #region Constructor 

        /// <summary>
        /// Loads the XAML and registers this control as the static Instance. It then shows the
        /// visual state for the default IsAdvanced value (false, so the normal layout) and draws an
        /// initial mask.
        /// </summary>
        public BoomEqualizer()
        {
            // Must come first, because the S1–S31 sliders, MainGrid and shadowpath used by the
            // later calls exist only after the XAML is loaded.
            InitializeComponent();
            Instance = this;
            UpdateSlidersAndMask();
        }
        #endregion Constructor

        #region Private Methods

        /// <summary>
        /// Shifts the visible sliders by however far a separate wave control moved, from oldValue
        /// to newValue. Example: the wave goes from 2 to 5, so a slider at 1 becomes 4 and one at
        /// -3 becomes 0. In basic mode only the ten visible sliders move, and the hidden advanced
        /// sliders keep their values. The shift counts as an edit, so IsSliderValueChanged is set
        /// afterwards.
        /// </summary>
        public void WaveSliderChanged(double newValue, double oldValue)
        {
            // Must be stored before the GetWave calls, which read pvalue as the old wave position.
            pvalue = oldValue;
            // Animation is off while the values are shifted, so the sliders jump straight to their
            // new positions; it is turned back on at the end.
            ToggleSliderAnimation(false);
            S3.AnimatedValue = GetWave(newValue, S3.AnimatedValue);
            S6.AnimatedValue = GetWave(newValue, S6.AnimatedValue);
            S9.AnimatedValue = GetWave(newValue, S9.AnimatedValue);
            S12.AnimatedValue = GetWave(newValue, S12.AnimatedValue);
            S15.AnimatedValue = GetWave(newValue, S15.AnimatedValue);
            S18.AnimatedValue = GetWave(newValue, S18.AnimatedValue);
            S21.AnimatedValue = GetWave(newValue, S21.AnimatedValue);
            S24.AnimatedValue = GetWave(newValue, S24.AnimatedValue);
            S27.AnimatedValue = GetWave(newValue, S27.AnimatedValue);
            S30.AnimatedValue = GetWave(newValue, S30.AnimatedValue);

            // The other 21 sliders are shown only in advanced mode, so they are shifted only
            // there.
            if (IsAdvanced)
            {
                S1.AnimatedValue = GetWave(newValue, S1.AnimatedValue);
                S2.AnimatedValue = GetWave(newValue, S2.AnimatedValue);
                S4.AnimatedValue = GetWave(newValue, S4.AnimatedValue);
                S5.AnimatedValue = GetWave(newValue, S5.AnimatedValue);
                S7.AnimatedValue = GetWave(newValue, S7.AnimatedValue);
                S8.AnimatedValue = GetWave(newValue, S8.AnimatedValue);
                S10.AnimatedValue = GetWave(newValue, S10.AnimatedValue);
                S11.AnimatedValue = GetWave(newValue, S11.AnimatedValue);
                S13.AnimatedValue = GetWave(newValue, S13.AnimatedValue);
                S14.AnimatedValue = GetWave(newValue, S14.AnimatedValue);
                S16.AnimatedValue = GetWave(newValue, S16.AnimatedValue);
                S17.AnimatedValue = GetWave(newValue, S17.AnimatedValue);
                S19.AnimatedValue = GetWave(newValue, S19.AnimatedValue);
                S20.AnimatedValue = GetWave(newValue, S20.AnimatedValue);
                S22.AnimatedValue = GetWave(newValue, S22.AnimatedValue);
                S23.AnimatedValue = GetWave(newValue, S23.AnimatedValue);
                S25.AnimatedValue = GetWave(newValue, S25.AnimatedValue);
                S26.AnimatedValue = GetWave(newValue, S26.AnimatedValue);
                S28.AnimatedValue = GetWave(newValue, S28.AnimatedValue);
                S29.AnimatedValue = GetWave(newValue, S29.AnimatedValue);
                S31.AnimatedValue = GetWave(newValue, S31.AnimatedValue);
            }

            IsSliderValueChanged = true;
            ToggleSliderAnimation(true);
        }

        /// <summary>
        /// Sets the animation flag on all 31 sliders at once, visible or not.
        /// </summary>
        private void ToggleSliderAnimation(bool isOn)
        {
            S1.IsAnimationOn = isOn;
            S2.IsAnimationOn = isOn;
            S3.IsAnimationOn = isOn;
            S4.IsAnimationOn = isOn;
            S5.IsAnimationOn = isOn;
            S6.IsAnimationOn = isOn;
            S7.IsAnimationOn = isOn;
            S8.IsAnimationOn = isOn;
            S9.IsAnimationOn = isOn;
            S10.IsAnimationOn = isOn;
            S11.IsAnimationOn = isOn;
            S12.IsAnimationOn = isOn;
            S13.IsAnimationOn = isOn;
            S14.IsAnimationOn = isOn;
            S15.IsAnimationOn = isOn;
            S16.IsAnimationOn = isOn;
            S17.IsAnimationOn = isOn;
            S18.IsAnimationOn = isOn;
            S19.IsAnimationOn = isOn;
            S20.IsAnimationOn = isOn;
            S21.IsAnimationOn = isOn;
            S22.IsAnimationOn = isOn;
            S23.IsAnimationOn = isOn;
            S24.IsAnimationOn = isOn;
            S25.IsAnimationOn = isOn;
            S26.IsAnimationOn = isOn;
            S27.IsAnimationOn = isOn;
            S28.IsAnimationOn = isOn;
            S29.IsAnimationOn = isOn;
            S30.IsAnimationOn = isOn;
            S31.IsAnimationOn = isOn;
        }

        /// <summary>
        /// Returns true as soon as any of the 31 sliders, including those hidden in basic mode,
        /// sits exactly at +12 or -12. The comparison is exact on doubles, so 11.99 does not count.
        /// </summary>
        public bool IsChanging()
        {
            if (S1.AnimatedValue == MaxValue || S1.AnimatedValue == MinValue ||
                S2.AnimatedValue == MaxValue || S2.AnimatedValue == MinValue ||
                S3.AnimatedValue == MaxValue || S3.AnimatedValue == MinValue ||
                S4.AnimatedValue == MaxValue || S4.AnimatedValue == MinValue ||
                S5.AnimatedValue == MaxValue || S5.AnimatedValue == MinValue ||
                S6.AnimatedValue == MaxValue || S6.AnimatedValue == MinValue ||
                S7.AnimatedValue == MaxValue || S7.AnimatedValue == MinValue ||
                S8.AnimatedValue == MaxValue || S8.AnimatedValue == MinValue ||
                S9.AnimatedValue == MaxValue || S9.AnimatedValue == MinValue ||
                S10.AnimatedValue == MaxValue || S10.AnimatedValue == MinValue ||
                S11.AnimatedValue == MaxValue || S11.AnimatedValue == MinValue ||
                S12.AnimatedValue == MaxValue || S12.AnimatedValue == MinValue ||
                S13.AnimatedValue == MaxValue || S13.AnimatedValue == MinValue ||
                S14.AnimatedValue == MaxValue || S14.AnimatedValue == MinValue ||
                S15.AnimatedValue == MaxValue || S15.AnimatedValue == MinValue ||
                S16.AnimatedValue == MaxValue || S16.AnimatedValue == MinValue ||
                S17.AnimatedValue == MaxValue || S17.AnimatedValue == MinValue ||
                S18.AnimatedValue == MaxValue || S18.AnimatedValue == MinValue ||
                S19.AnimatedValue == MaxValue || S19.AnimatedValue == MinValue ||
                S20.AnimatedValue == MaxValue || S20.AnimatedValue == MinValue ||
                S21.AnimatedValue == MaxValue || S21.AnimatedValue == MinValue ||
                S22.AnimatedValue == MaxValue || S22.AnimatedValue == MinValue ||
                S23.AnimatedValue == MaxValue || S23.AnimatedValue == MinValue ||
                S24.AnimatedValue == MaxValue || S24.AnimatedValue == MinValue ||
                S25.AnimatedValue == MaxValue || S25.AnimatedValue == MinValue ||
                S26.AnimatedValue == MaxValue || S26.AnimatedValue == MinValue ||
                S27.AnimatedValue == MaxValue || S27.AnimatedValue == MinValue ||
                S28.AnimatedValue == MaxValue || S28.AnimatedValue == MinValue ||
                S29.AnimatedValue == MaxValue || S29.AnimatedValue == MinValue ||
                S30.AnimatedValue == MaxValue || S30.AnimatedValue == MinValue ||
                S31.AnimatedValue == MaxValue || S31.AnimatedValue == MinValue)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Both branches compute value + newValue - pvalue, which moves the slider by the same
        /// amount the wave moved. Example: pvalue 4, newValue -2 and value 3 give 3 - 2 - 4 = -3.
        /// </summary>
        private double GetWave(double newValue, double value)
        {
            if (newValue > 0)
            {
                return value + (newValue - pvalue);
            }
            else
                return value + newValue - pvalue;
        }

        #endregion Private Methods 

        #region Properties 
        /// <summary>
        /// Band gains last loaded by UpdateSliderValues. When set there, it holds at least 31
        /// entries in slider order, with S1 at index 0.
        /// </summary>
        public Collection<double> Values
        {
            get { return (Collection<double>)GetValue(ValuesProperty); }
            set { SetValue(ValuesProperty, value); }
        }

        // Using a DependencyProperty as the backing store for Values.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty ValuesProperty =
            DependencyProperty.Register("Values", typeof(Collection<double>), typeof(BoomEqualizer));

        /// <summary>
        /// Registered under the name EqualizerHighestDifference, which is the name bindings use. It
        /// holds 24 minus the highest band gain (see GetSliderHighestValue).
        /// </summary>
        public static readonly DependencyProperty EqualizerTopValueProperty =
            DependencyProperty.Register("EqualizerHighestDifference", typeof(double), typeof(BoomEqualizer), new PropertyMetadata(0d));
        public double EqualizerHighestDifference
        {
            get { return (double)GetValue(EqualizerTopValueProperty); }
            set { SetValue(EqualizerTopValueProperty, value); }
        }

        /// <summary>
        /// Registered under the name EqualizerLowestDifference. It holds the negated lowest band
        /// gain (see GetSliderLowestValue).
        /// </summary>
        public static readonly DependencyProperty EqualizerLowestValueProperty =
            DependencyProperty.Register("EqualizerLowestDifference", typeof(double), typeof(BoomEqualizer), new PropertyMetadata(0d));
        public double EqualizerLowestDifference
        {
            get { return (double)GetValue(EqualizerLowestValueProperty); }
            set { SetValue(EqualizerLowestValueProperty, value); }
        }

        /// <summary>
        /// Loads a model's gains into the sliders. Values is cleared before it is set so the
        /// dependency property always registers a change, even when GetEQValues returns the same
        /// collection instance it already held. A null model leaves Values null and the sliders
        /// untouched. The collection must have at least 31 entries, or the indexing below throws.
        /// </summary>
        public void UpdateSliderValues(DropDownModel model)
        {
            Model = model;
            Values = null;
            Values = GetEQValues(model);

            if (Values == null)
                return;

            // Both extremes are taken over every entry, including the zero-filled slots of basic
            // presets.
            var topValue = GetSliderHighestValue(Values);
            var lowestValue = GetSliderLowestValue(Values);

            EqualizerHighestDifference = topValue;
            EqualizerLowestDifference = lowestValue;
                

            // Index i goes to slider S(i+1). In basic presets the non-zero entries sit at indexes
            // 2, 5 … 29, which are S3, S6 … S30.
            S1.AnimatedValue = Values[0];
            S2.AnimatedValue = Values[1];
            S3.AnimatedValue = Values[2];
            S4.AnimatedValue = Values[3];
            S5.AnimatedValue = Values[4];
            S6.AnimatedValue = Values[5];
            S7.AnimatedValue = Values[6];
            S8.AnimatedValue = Values[7];
            S9.AnimatedValue = Values[8];
            S10.AnimatedValue = Values[9];
            S11.AnimatedValue = Values[10];
            S12.AnimatedValue = Values[11];
            S13.AnimatedValue = Values[12];
            S14.AnimatedValue = Values[13];
            S15.AnimatedValue = Values[14];
            S16.AnimatedValue = Values[15];
            S17.AnimatedValue = Values[16];
            S18.AnimatedValue = Values[17];
            S19.AnimatedValue = Values[18];
            S20.AnimatedValue = Values[19];
            S21.AnimatedValue = Values[20];
            S22.AnimatedValue = Values[21];
            S23.AnimatedValue = Values[22];
            S24.AnimatedValue = Values[23];
            S25.AnimatedValue = Values[24];
            S26.AnimatedValue = Values[25];
            S27.AnimatedValue = Values[26];
            S28.AnimatedValue = Values[27];
            S29.AnimatedValue = Values[28];
            S30.AnimatedValue = Values[29];
            S31.AnimatedValue = Values[30];
        }

        /// <summary>
        /// Chooses where the gains come from. Once the sliders have been edited, or the model
        /// reports changes, the model's own Values are used as they are. Otherwise the engine
        /// preset at model.EQIndex is read: 31 values in advanced mode, or 10 basic values spread
        /// to every third slot.
        /// </summary>
        private Collection<double> GetEQValues(DropDownModel model)
        {
            if (model == null)
                return null;

            if (IsSliderValueChanged || model.IsChanged)
                return model.Values;

            // This initial array is replaced by whichever preset call runs below.
            float[] EQValues = new float[31];
            if (IsAdvanced)
            {
                // The returned array must hold at least 31 values, one per slider.
                EQValues = AudioEngine.Audio.Presets.GetAdvanced(model.EQIndex);

                return new Collection<double>
                {
                    EQValues[0],
                    EQValues[1],
                    EQValues[2],
                    EQValues[3],
                    EQValues[4],
                    EQValues[5],
                    EQValues[6],
                    EQValues[7],
                    EQValues[8],
                    EQValues[9],
                    EQValues[10],
                    EQValues[11],
                    EQValues[12],
                    EQValues[13],
                    EQValues[14],
                    EQValues[15],
                    EQValues[16],
                    EQValues[17],
                    EQValues[18],
                    EQValues[19],
                    EQValues[20],
                    EQValues[21],
                    EQValues[22],
                    EQValues[23],
                    EQValues[24],
                    EQValues[25],
                    EQValues[26],
                    EQValues[27],
                    EQValues[28],
                    EQValues[29],
                    EQValues[30],
                };
            }

            // Needs at least 10 values. Each value lands at slot 3k+2 (sliders S3, S6 … S30), and
            // every other slot is 0, so the hidden advanced sliders read as flat. Example: a basic
            // value of 4 at index 0 ends up at slot 2 and drives S3.
            EQValues = AudioEngine.Audio.Presets.GetBasic(model.EQIndex);

            return new Collection<double>
            {
                0,
                0,
                EQValues[0],
                0,
                0,
                EQValues[1],
                0,
                0,
                EQValues[2],
                0,
                0,
                EQValues[3],
                0,
                0,
                EQValues[4],
                0,
                0,
                EQValues[5],
                0,
                0,
                EQValues[6],
                0,
                0,
                EQValues[7],
                0,
                0,
                EQValues[8],
                0,
                0,
                EQValues[9],
                0,
            };

        }

        /// <summary>
        /// Finds the largest value, starting from index 0, so an empty collection throws. Returns
        /// MaxValue - top + 12, which is 24 - top. Example: a top gain of 6 gives 18, and a band
        /// pinned at 12 gives 12.
        /// </summary>
        public double GetSliderHighestValue(Collection<double> Values)
        {
            double topValue = Values[0];
            foreach (var item in Values)
            {
                if (item > topValue)
                    topValue = item;
            }

            return MaxValue - topValue + 12;
        }

        /// <summary>
        /// Finds the smallest value the same way and returns MinValue - lowest + 12, which works
        /// out to -lowest. Example: a lowest gain of -6 gives 6, and a lowest gain of 3 gives -3.
        /// </summary>
        public double GetSliderLowestValue(Collection<double> Values)
        {
            double lowestValue = Values[0];
            foreach (var item in Values)
            {
                if (item < lowestValue)
                    lowestValue = item;
            }

            return MinValue - lowestValue + 12;
        }

        /// <summary>
        /// Formats all 31 slider values with one decimal place in the invariant culture, so the
        /// separator is always a period whatever the user's locale. Example: 3 becomes "3.0" and
        /// -1.5 stays "-1.5". AddOrUpdateEqualizer stores this form.
        /// </summary>
        private Collection<string> GetSliderValues()
        {
            return new Collection<string>
            {
                $"{S1.AnimatedValue.ToString("0.0", CultureInfo.InvariantCulture)}",
                $"{S2.AnimatedValue.ToString("0.0", CultureInfo.InvariantCulture)}",
                $"{S3.AnimatedValue.ToString("0.0", CultureInfo.InvariantCulture)}",
                $"{S4.AnimatedValue.ToString("0.0", CultureInfo.InvariantCulture)}",
                $"{S5.AnimatedValue.ToString("0.0", CultureInfo.InvariantCulture)}",
                $"{S6.AnimatedValue.ToString("0.0", CultureInfo.InvariantCulture)}",
                $"{S7.AnimatedValue.ToString("0.0", CultureInfo.InvariantCulture)}",
                $"{S8.AnimatedValue.ToString("0.0", CultureInfo.InvariantCulture)}",
                $"{S9.AnimatedValue.ToString("0.0", CultureInfo.InvariantCulture)}",
                $"{S10.AnimatedValue.ToString("0.0", CultureInfo.InvariantCulture)}",
                $"{S11.AnimatedValue.ToString("0.0", CultureInfo.InvariantCulture)}",
                $"{S12.AnimatedValue.ToString("0.0", CultureInfo.InvariantCulture)}",
                $"{S13.AnimatedValue.ToString("0.0", CultureInfo.InvariantCulture)}",
                $"{S14.AnimatedValue.ToString("0.0", CultureInfo.InvariantCulture)}",
                $"{S15.AnimatedValue.ToString("0.0", CultureInfo.InvariantCulture)}",
                $"{S16.AnimatedValue.ToString("0.0", CultureInfo.InvariantCulture)}",
                $"{S17.AnimatedValue.ToString("0.0", CultureInfo.InvariantCulture)}",
                $"{S18.AnimatedValue.ToString("0.0", CultureInfo.InvariantCulture)}",
                $"{S19.AnimatedValue.ToString("0.0", CultureInfo.InvariantCulture)}",
                $"{S20.AnimatedValue.ToString("0.0", CultureInfo.InvariantCulture)}",
                $"{S21.AnimatedValue.ToString("0.0", CultureInfo.InvariantCulture)}",
                $"{S22.AnimatedValue.ToString("0.0", CultureInfo.InvariantCulture)}",
                $"{S23.AnimatedValue.ToString("0.0", CultureInfo.InvariantCulture)}",
                $"{S24.AnimatedValue.ToString("0.0", CultureInfo.InvariantCulture)}",
                $"{S25.AnimatedValue.ToString("0.0", CultureInfo.InvariantCulture)}",
                $"{S26.AnimatedValue.ToString("0.0", CultureInfo.InvariantCulture)}",
                $"{S27.AnimatedValue.ToString("0.0", CultureInfo.InvariantCulture)}",
                $"{S28.AnimatedValue.ToString("0.0", CultureInfo.InvariantCulture)}",
                $"{S29.AnimatedValue.ToString("0.0", CultureInfo.InvariantCulture)}",
                $"{S30.AnimatedValue.ToString("0.0", CultureInfo.InvariantCulture)}",
                $"{S31.AnimatedValue.ToString("0.0", CultureInfo.InvariantCulture)}",
            };
        }

        /// <summary>
        /// True selects the 31-band layout and false the 10-band layout. Every change goes through
        /// OnIsAdvancedChanged.
        /// </summary>
        public bool IsAdvanced
        {
            get { return (bool)GetValue(IsAdvancedProperty); }
            set { SetValue(IsAdvancedProperty, value); }
        }

        public static readonly DependencyProperty IsAdvancedProperty =
            DependencyProperty.Register("IsAdvanced", typeof(bool), typeof(BoomEqualizer), new PropertyMetadata(false, OnIsAdvancedChanged));

        private static void OnIsAdvancedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as BoomEqualizer).OnIsAdvancedChanged();
        }

        /// <summary>
        /// Switches the visual state first, so the mask is drawn for the new layout. If the sliders
        /// have been edited, their current values are converted to the other layout. Otherwise the
        /// stored Model is reloaded, which reads the preset for the new mode.
        /// </summary>
        private void OnIsAdvancedChanged()
        {
            UpdateSlidersAndMask();

            if (IsSliderValueChanged)
                ReEvaluateSliderValues();
            else
                UpdateSliderValues(Model);
        }

        /// <summary>
        /// Runs after IsAdvanced has already flipped, so IsAdvanced being true means converting
        /// from basic to advanced. Going to advanced, each basic value v becomes 25v/16 on its own
        /// slider and 5v/8 on both neighbours. Going to basic, each visible slider takes the
        /// 0.3/0.4/0.3 weighted mean of itself and its two neighbours. The two conversions undo
        /// each other: v = 8 gives neighbours 5 and a centre of 12.5, and 0.3·5 + 0.4·12.5 + 0.3·5
        /// = 8.
        /// </summary>
        private void ReEvaluateSliderValues()
        {
            if (IsAdvanced)
            {
                // S3 is the centre of the triple S2–S4, and the pattern repeats in steps of three
                // up to S29–S31. S1 belongs to no triple and keeps its value.
                GetNeighboringValues(S3.AnimatedValue, out var s2Value, out var s3Value);

                S2.AnimatedValue = S4.AnimatedValue = s2Value;
                S3.AnimatedValue = s3Value;

                GetNeighboringValues(S6.AnimatedValue, out var s5Value, out var s6Value);

                S5.AnimatedValue = S7.AnimatedValue = s5Value;
                S6.AnimatedValue = s6Value;

                GetNeighboringValues(S9.AnimatedValue, out var s8Value, out var s9Value);

                S8.AnimatedValue = S10.AnimatedValue = s8Value;
                S9.AnimatedValue = s9Value;

                GetNeighboringValues(S12.AnimatedValue, out var s11Value, out var s12Value);

                S11.AnimatedValue = S13.AnimatedValue = s11Value;
                S12.AnimatedValue = s12Value;

                GetNeighboringValues(S15.AnimatedValue, out var s14Value, out var s15Value);

                S14.AnimatedValue = S16.AnimatedValue = s14Value;
                S15.AnimatedValue = s15Value;

                GetNeighboringValues(S18.AnimatedValue, out var s17Value, out var s18Value);

                S17.AnimatedValue = S19.AnimatedValue = s17Value;
                S18.AnimatedValue = s18Value;

                GetNeighboringValues(S21.AnimatedValue, out var s20Value, out var s21Value);

                S20.AnimatedValue = S22.AnimatedValue = s20Value;
                S21.AnimatedValue = s21Value;

                GetNeighboringValues(S24.AnimatedValue, out var s23Value, out var s24Value);

                S23.AnimatedValue = S25.AnimatedValue = s23Value;
                S24.AnimatedValue = s24Value;

                GetNeighboringValues(S27.AnimatedValue, out var s26Value, out var s27Value);

                S26.AnimatedValue = S28.AnimatedValue = s26Value;
                S27.AnimatedValue = s27Value;

                GetNeighboringValues(S30.AnimatedValue, out var s29Value, out var s30Value);

                S29.AnimatedValue = S31.AnimatedValue = s29Value;
                S30.AnimatedValue = s30Value;
            }
            else
            {
                // S1 takes no part in any average.
                S3.AnimatedValue = GetBasicAverage(S2.AnimatedValue, S3.AnimatedValue, S4.AnimatedValue);
                S6.AnimatedValue = GetBasicAverage(S5.AnimatedValue, S6.AnimatedValue, S7.AnimatedValue);
                S9.AnimatedValue = GetBasicAverage(S8.AnimatedValue, S9.AnimatedValue, S10.AnimatedValue);
                S12.AnimatedValue = GetBasicAverage(S11.AnimatedValue, S12.AnimatedValue, S13.AnimatedValue);
                S15.AnimatedValue = GetBasicAverage(S14.AnimatedValue, S15.AnimatedValue, S16.AnimatedValue);
                S18.AnimatedValue = GetBasicAverage(S17.AnimatedValue, S18.AnimatedValue, S19.AnimatedValue);
                S21.AnimatedValue = GetBasicAverage(S20.AnimatedValue, S21.AnimatedValue, S22.AnimatedValue);
                S24.AnimatedValue = GetBasicAverage(S23.AnimatedValue, S24.AnimatedValue, S25.AnimatedValue);
                S27.AnimatedValue = GetBasicAverage(S26.AnimatedValue, S27.AnimatedValue, S28.AnimatedValue);
                S30.AnimatedValue = GetBasicAverage(S29.AnimatedValue, S30.AnimatedValue, S31.AnimatedValue);
            }
        }

        /// <summary>
        /// Weighted mean whose weights sum to 1, so a flat triple keeps its value. Example: 2, 5, 2
        /// gives 0.6 + 2 + 0.6 = 3.2.
        /// </summary>
        private static double GetBasicAverage(double leftValue, double middleValue, double rightValue)
        {
            return (0.3 * leftValue) +
                    (0.4 * middleValue) +
                    (0.3 * rightValue);
        }

        /// <summary>
        /// Splits one basic gain into a centre gain and two neighbour gains whose GetBasicAverage
        /// is the original value, since 0.3·(5/8) + 0.4·(25/16) + 0.3·(5/8) = 1. Example: a value
        /// of 4 gives neighbours of 2.5 and a centre of 6.25. The centre is larger than the input,
        /// so any input above 7.68 gives a centre beyond MaxValue.
        /// </summary>
        private static void GetNeighboringValues(double value, out double nValue, out double sliderValue)
        {
            nValue = (5d * value) / 8d;
            sliderValue = (25d * value) / 16d;
        }

        /// <summary>
        /// Changing it only refreshes the visual state and the mask; this control never reads its
        /// value.
        /// </summary>
        public int SelectedIndex
        {
            get { return (int)GetValue(SelectedIndexProperty); }
            set { SetValue(SelectedIndexProperty, value); }
        }

        public static readonly DependencyProperty SelectedIndexProperty =
            DependencyProperty.Register("SelectedIndex", typeof(int), typeof(BoomEqualizer), new PropertyMetadata(OnSelectedIndexChanged));

        private static void OnSelectedIndexChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as BoomEqualizer).OnSelectedIndexChanged();
        }

        private void OnSelectedIndexChanged()
        {
            UpdateSlidersAndMask();
        }

        /// <summary>
        /// Marks that the sliders hold edits rather than an untouched preset. It sends GetEQValues
        /// to the model's Values and makes OnIsAdvancedChanged convert instead of reload. This
        /// control only ever sets it to true.
        /// </summary>
        public bool IsSliderValueChanged
        {
            get { return (bool)GetValue(IsSliderValueChangedProperty); }
            set { SetValue(IsSliderValueChangedProperty, value); }
        }

        public static readonly DependencyProperty IsSliderValueChangedProperty = DependencyProperty.Register("IsSliderValueChanged", typeof(bool), typeof(BoomEqualizer), new PropertyMetadata(false));

        /// <summary>
        /// Bindable, with a default of true; nothing in this control reads it.
        /// </summary>
        public bool IsEQOn
        {
            get { return (bool)GetValue(IsEQOnProperty); }
            set { SetValue(IsEQOnProperty, value); }
        }

        public static readonly DependencyProperty IsEQOnProperty = DependencyProperty.Register("IsEQOn", typeof(bool), typeof(BoomEqualizer), new PropertyMetadata(true));

        /// <summary>
        /// Static entry point for the gains. With a live instance it returns that instance's slider
        /// values. Without one it returns an all-zero array of 31 entries when bands is 31, and of
        /// 10 entries for any other count.
        /// </summary>
        public static float[] GetBandValuesFor(int bands)
        {
            if (Instance != null)
                return Instance.GetBandListFor(bands);

            if (bands == 31)
                return new float[31];
            else
                return new float[10];
        }

        /// <summary>
        /// Any bands value other than 31 gives the 10 basic sliders, every third one starting at
        /// S3. The double values are narrowed to float.
        /// </summary>
        public float[] GetBandListFor(int bands)
        {
            if (bands == 31)
            {
                return new float[31]
                {
                    (float)S1.AnimatedValue,
                    (float)S2.AnimatedValue,
                    (float)S3.AnimatedValue,
                    (float)S4.AnimatedValue,
                    (float)S5.AnimatedValue,
                    (float)S6.AnimatedValue,
                    (float)S7.AnimatedValue,
                    (float)S8.AnimatedValue,
                    (float)S9.AnimatedValue,
                    (float)S10.AnimatedValue,
                    (float)S11.AnimatedValue,
                    (float)S12.AnimatedValue,
                    (float)S13.AnimatedValue,
                    (float)S14.AnimatedValue,
                    (float)S15.AnimatedValue,
                    (float)S16.AnimatedValue,
                    (float)S17.AnimatedValue,
                    (float)S18.AnimatedValue,
                    (float)S19.AnimatedValue,
                    (float)S20.AnimatedValue,
                    (float)S21.AnimatedValue,
                    (float)S22.AnimatedValue,
                    (float)S23.AnimatedValue,
                    (float)S24.AnimatedValue,
                    (float)S25.AnimatedValue,
                    (float)S26.AnimatedValue,
                    (float)S27.AnimatedValue,
                    (float)S28.AnimatedValue,
                    (float)S29.AnimatedValue,
                    (float)S30.AnimatedValue,
                    (float)S31.AnimatedValue,
                };
            }

            return new float[10]
            {
                (float)S3.AnimatedValue,
                (float)S6.AnimatedValue,
                (float)S9.AnimatedValue,
                (float)S12.AnimatedValue,
                (float)S15.AnimatedValue,
                (float)S18.AnimatedValue,
                (float)S21.AnimatedValue,
                (float)S24.AnimatedValue,
                (float)S27.AnimatedValue,
                (float)S30.AnimatedValue,
            };
        }

        /// <summary>
        /// Executed with the slider as its parameter on each accepted user slider change.
        /// </summary>
        public ICommand ValueChangedCommand
        {
            get { return (ICommand)GetValue(ValueChangedCommandProperty); }
            set { SetValue(ValueChangedCommandProperty, value); }
        }

        public static readonly DependencyProperty ValueChangedCommandProperty = DependencyProperty.Register("ValueChangedCommand", typeof(ICommand), typeof(BoomEqualizer), new PropertyMetadata(null));

        /// <summary>
        /// Executed with the sending slider when Enter is pressed in that slider's popup.
        /// </summary>
        public ICommand DBPopupCommand
        {
            get { return (ICommand)GetValue(DBPopupCommandProperty); }
            set { SetValue(DBPopupCommandProperty, value); }
        }

        public static readonly DependencyProperty DBPopupCommandProperty = DependencyProperty.Register("DBPopupCommand", typeof(ICommand), typeof(BoomEqualizer), new PropertyMetadata(null));
        /// <summary>
        /// Set to true when the user picks the primary button of the premium prompt that IsExpired
        /// triggers.
        /// </summary>
        public bool JoinBoomVisibility
        {
            get { return (bool)GetValue(JoinBoomVisibilityProperty); }
            set { SetValue(JoinBoomVisibilityProperty, value); }
        }

        public static readonly DependencyProperty JoinBoomVisibilityProperty = DependencyProperty.Register("JoinBoomVisibility", typeof(bool), typeof(BoomEqualizer));

        /// <summary>
        /// Executed with the slider whenever the pointer enters its thumb.
        /// </summary>
        public ICommand SliderKnobMouseOver
        {
            get { return (ICommand)GetValue(SliderKnobMouseOverProperty); }
            set { SetValue(SliderKnobMouseOverProperty, value); }
        }

        public static readonly DependencyProperty SliderKnobMouseOverProperty = DependencyProperty.Register("SliderKnobMouseOver", typeof(ICommand), typeof(BoomEqualizer), new PropertyMetadata(null));

        /// <summary>
        /// When true, user edits are refused: the premium prompt appears and the slider is set back
        /// to its old value.
        /// </summary>
        public bool IsExpired
        {
            get { return (bool)GetValue(IsExpiredProperty); }
            set { SetValue(IsExpiredProperty, value); }
        }

        public static readonly DependencyProperty IsExpiredProperty = DependencyProperty.Register("IsExpired", typeof(bool), typeof(BoomEqualizer), new PropertyMetadata(false));



        #endregion Properties

        #region Events

        /// <summary>
        /// Shared ValueChanged handler for all sliders. Only changes made while the pointer is over
        /// the slider count as user edits. Changes made in code, such as preset loads or wave
        /// shifts, go straight to redrawing the mask.
        /// </summary>
        private void Sliders_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            EqualizerSlider slider = sender as EqualizerSlider;

            if (slider.IsMouseOver)
            {
                if (IsExpired)
                {
                    DialogBox dialogBox = new DialogBox(Loc.LocStrings.JoinBoomEffectPromptText, DialogBoxButtons.PrimarySecondary, Loc.LocStrings.PremiumFeatureText, Loc.LocStrings.BuyText, Loc.LocStrings.LaterText);
                    // Marks the event handled so it routes no further.
                    e.Handled = true;
                    if (dialogBox.ShowDialog() == DialogBoxResult.PrimaryButton)
                        JoinBoomVisibility = true;

                    // Restores the value from before the change. This path returns before
                    // UpdateMask runs.
                    slider.AnimatedValue = e.OldValue;

                    return;
                }

                // Set before the listeners are notified. From here on, GetEQValues and mode
                // switches treat the sliders as edited.
                IsSliderValueChanged = true;

                ValueChangedCommand?.Execute(sender);

                SliderValueChanged?.Invoke(sender, e);
            }

            // Runs for every change that was not blocked, whether made by the user or by code.
            UpdateMask();
        }

        /// <summary>
        /// Rebuilds the shadow geometry from the current mode and the Value of all 31 sliders. Any
        /// exception from the helper is swallowed, and the previous shadow stays in place.
        /// </summary>
        private void UpdateMask()
        {
            try
            {
                var geometry = LibraryHelper.CreateandGetMask(IsAdvanced,
                                                      S1.Value, S2.Value, S3.Value, S4.Value, S5.Value,
                                                      S6.Value, S7.Value, S8.Value, S9.Value, S10.Value,
                                                      S11.Value, S12.Value, S13.Value, S14.Value, S15.Value,
                                                      S16.Value, S17.Value, S18.Value, S19.Value, S20.Value,
                                                      S21.Value, S22.Value, S23.Value, S24.Value, S25.Value,
                                                      S26.Value, S27.Value, S28.Value, S29.Value, S30.Value,
                                                      S31.Value);
                shadowpath.Data = geometry;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Saves the current slider values under title at newIndex. A result of 0 from AddRow opens
        /// a Replace/New/Cancel prompt. Replace overwrites the stored values and returns
        /// Status.Replace if a row changed. New returns Status.New, and the alternate button or
        /// closing the dialog returns Status.Cancel. Every other path increments the custom sort
        /// index for the title and returns Status.None.
        /// </summary>
        public Status AddOrUpdateEqualizer(string title, int newIndex)
        {
            var sliderValues = GetSliderValues();

            // Removes double quotes only at the two ends, so "\"Rock\"" becomes Rock. The trimmed
            // title is the one used for storage and in the prompt.
            title = title.Trim('"');

            int res = EqualizerDataAccess.Instance.AddRow(newIndex, title, sliderValues);

            if (res == 0)
            {
                DialogBoxResult result = new DialogBox(string.Format(Loc.LocStrings.EqReplaceBodyText, title), DialogBoxButtons.PrimarySecondaryAlternate, Loc.LocStrings.WarningText, Loc.LocStrings.ReplaceText, Loc.LocStrings.NewText, Loc.LocStrings.CancelText).ShowDialog();

                if (result == DialogBoxResult.PrimaryButton)
                {
                    // When the update changes no row, control falls through to the sort-index
                    // increment and returns Status.None.
                    if (EqualizerDataAccess.UpdateValues(title, sliderValues) > 0)
                        return Status.Replace;
                }
                else if (result == DialogBoxResult.AlternateButton || result == DialogBoxResult.CloseButton)
                    return Status.Cancel;
                else if (result == DialogBoxResult.SecondaryButton)
                    return Status.New;
            }

            EqualizerDataAccess.Instance.IncrementCustomSortIndex(title);

            return Status.None;
        }

        /// <summary>
        /// Moves MainGrid to the visual state that matches IsAdvanced, with transitions, then
        /// redraws the mask for that layout.
        /// </summary>
        private void UpdateSlidersAndMask()
        {
            if (IsAdvanced)
            {
                VisualStateManager.GoToElementState(MainGrid, "VisualStateAdvanced", true);
            }
            else
            {
                VisualStateManager.GoToElementState(MainGrid, "VisualStateNormal", true);
            }

            UpdateMask();
        }

        private void S_SliderThumbMouseEnter(object sender, MouseEventArgs e)
        {
            EqualizerSliderThumbEnter?.Invoke(sender, e);
            SliderKnobMouseOver?.Execute(sender);
        }

        /// <summary>
        /// Puts the hovered slider above its siblings; S_MouseLeave sets its z-index back to 0.
        /// </summary>
        private void S_MouseEnter(object sender, MouseEventArgs e)
        {
            Panel.SetZIndex(sender as EqualizerSlider, 1);
        }

        private void S_MouseLeave(object sender, MouseEventArgs e)
        {
            Panel.SetZIndex(sender as EqualizerSlider, 0);
        }

        private void S_PopupKeyDown(object sender, KeyEventArgs e)
        {
            // Key.Enter and Key.Return share one value in WPF, so both names match the same key.
            if (e.Key == Key.Enter || e.Key == Key.Return)
            {
                DBPopupCommand?.Execute(sender);
                DbValueChanged?.Invoke(sender, e);
            }
        }

        #endregion
    }
}
