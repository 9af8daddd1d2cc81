/*
 * Binds six effect toggles (3D surround, ambience, fidelity, night mode, spatial, pitch) to
 * Settings.Effects. Each toggle's command turns the other five off when its own effect is on, so
 * the commands leave only one effect on. Every property setter raises EffectChanged. The class
 * handles that event itself and pushes the change to audioEffectController, reapplying the effects
 * and then the equalizer. Other commands forward speaker, bass and intensity values to the
 * controller, record analytics events, and show a purchase dialog when a disabled effect is used.
 */
using AudioEngine.Audio;
using Foundation.Core;
using JalnoZa.Logger;
using Loc;
using System;
using System.Windows;
using System.Collections.Generic;




namespace Boom3D
{
	public class AudioEffectViewModel : ViewModelBase
	{
		/// <summary>
		/// Assigned once from store.License in the constructor; EffectDisable reads IsActive and
		/// DaysUsed through this reference.
		/// </summary>
		public LicenseInfo LicenseInfo { get; private set; }
		public IStore Store { get; private set; }
		public System.Windows.Input.ICommand SurroundCommand { get; }

		public System.Windows.Input.ICommand AmbienceCommand { get; }

		public System.Windows.Input.ICommand FidelityCommand { get; }

		public System.Windows.Input.ICommand NightModeCommand { get; }

		public System.Windows.Input.ICommand SpatialCommand { get; }
		public System.Windows.Input.ICommand PitchCommand { get; }

		public System.Windows.Input.ICommand UpdateIntensityCommand { get; }

		public System.Windows.Input.ICommand SurroundScreenDoneCommand { get; }

		public System.Windows.Input.ICommand BassSliderCommand { get; }

		public System.Windows.Input.ICommand SpeakerCommand { get; }
		public System.Windows.Input.ICommand EffectDisableCommand { get; }

		/// <summary>
		/// Writes the setting before raising EffectChanged, so the controller reads the new value.
		/// No equality check is made: assigning false to an effect that is already off still
		/// reapplies effects and equalizer.
		/// </summary>
		public bool Is3DSurroundOn
		{
			get
			{
				return Settings.Effects.Is3DSurroundOn;
			}
			set
			{
				Settings.Effects.Is3DSurroundOn = value;
				EffectChanged?.Invoke(this, Effect.T3DSurround);
				OnPropertyChanged(nameof(Is3DSurroundOn));
			}
		}

		public bool IsAmbienceOn
		{
			get
			{
				return Settings.Effects.IsAmbienceOn;
			}
			set
			{
				Settings.Effects.IsAmbienceOn = value;
				EffectChanged?.Invoke(this, Effect.Ambience);
				OnPropertyChanged(nameof(IsAmbienceOn));
			}
		}

		public bool IsFidelityOn
		{
			get
			{
				return Settings.Effects.IsFidelityOn;
			}
			set
			{
				Settings.Effects.IsFidelityOn = value;
				EffectChanged?.Invoke(this, Effect.Fidelity);
				OnPropertyChanged(nameof(IsFidelityOn));
			}
		}

		public bool IsNightModeOn
		{
			get
			{
				return Settings.Effects.IsNightModeOn;
			}
			set
			{
				Settings.Effects.IsNightModeOn = value;
				EffectChanged?.Invoke(this, Effect.NightMode);
				OnPropertyChanged(nameof(IsNightModeOn));
			}
		}

		public bool IsSpatialOn
		{
			get
			{
				return Settings.Effects.IsSpatialOn;
			}
			set
			{
				Settings.Effects.IsSpatialOn = value;
				EffectChanged?.Invoke(this, Effect.Spatial);
				OnPropertyChanged(nameof(IsSpatialOn));
			}
		}

		public bool IsPitchOn
		{
			get
			{
				return Settings.Effects.IsPitchOn;
			}
			set
			{
				Settings.Effects.IsPitchOn = value;
				EffectChanged?.Invoke(this, Effect.Pitch);
				OnPropertyChanged(nameof(IsPitchOn));
			}
		}
		/// <summary>
		/// True if at least one of the six speakers is off. This is not the inverse of
		/// IsAnySpeakerOn: with only the woofer off, both are true.
		/// </summary>
		public bool IsAnySpeakerOff
		{
			get
			{
				return !(Settings.Effects.IsLeftFrontOn && Settings.Effects.IsRightFrontOn && Settings.Effects.IsTweeterOn && Settings.Effects.IsLeftSurroundOn && Settings.Effects.IsRightSurroundOn && Settings.Effects.IsWooferOn);
			}
		}
		public bool IsAnySpeakerOn
		{
			get
			{
				return Settings.Effects.IsLeftFrontOn || Settings.Effects.IsRightFrontOn || Settings.Effects.IsTweeterOn || Settings.Effects.IsLeftSurroundOn || Settings.Effects.IsRightSurroundOn || Settings.Effects.IsWooferOn;
			}
		}

		/// <summary>
		/// The injected instance; every effect property reads and writes Settings.Effects here, not
		/// Settings.Default.
		/// </summary>
		public Settings Settings { get; }

		public event EventHandler<Effect> EffectChanged;

		private readonly JalnoZa.Logger.IAnalytics _analyticsLogger;
		private readonly IDialogService _dialogService;
		private readonly AudioEffectController audioEffectController;

		public AudioEffectViewModel(IAnalytics analyticsLogger, IDialogService dialogService, IStore store, AudioEffectController audioEffectController, Settings settings)
		{
			_analyticsLogger = analyticsLogger;
			_dialogService = dialogService;
			this.audioEffectController = audioEffectController;
			Settings = settings;
			LicenseInfo = store.License;
			Store = store;
			SurroundCommand = new RelayCommand(Surround);
			AmbienceCommand = new RelayCommand(Ambience);
			FidelityCommand = new RelayCommand(Fidility);
			NightModeCommand = new RelayCommand(NightMode);
			SpatialCommand = new RelayCommand(Spatial);
			PitchCommand = new RelayCommand(Pitch);
			UpdateIntensityCommand = new RelayCommand(UpdateIntensity);
			SurroundScreenDoneCommand = new RelayCommand(SurroundScreenDone);
			BassSliderCommand = new RelayCommand(BassSlider);
			SpeakerCommand = new RelayCommand(SpeakerToggle);
			EffectDisableCommand = new RelayCommand(EffectDisable);

			// The self-subscription makes every setter change reach the audio controller.
			EffectChanged += AudioEngine_EffectChanged;
			
		}

		/// <summary>
		/// Effects are set before the equalizer is reinitialized, on every toggle.
		/// </summary>
		private void AudioEngine_EffectChanged(object sender, Effect e)
		{
			OnPropertyChanged();
			audioEffectController.SetEffect();
			audioEffectController.InitEqualizer();	
		}

		/// <summary>
		/// The parameter must be a ToggleImageButton whose Tag converts to an int SurroundSpeaker
		/// value. Any other object leaves toggleButton null, and reading Tag throws. IsOn becomes
		/// volume 1 when on and 0 when off.
		/// </summary>
		private void SpeakerToggle(object obj)
		{
			var toggleButton = obj as Boom3D.Controls.ToggleImageButton;
			var selectedSpeaker = Convert.ToInt32(toggleButton.Tag);
			audioEffectController.SetSpeakerVolume((SurroundSpeaker)selectedSpeaker, Convert.ToInt32(toggleButton.IsOn));
			OnPropertyChanged(nameof(IsAnySpeakerOn));
		}

		/// <summary>
		/// Slider values are dropped unless both the woofer and 3D surround are on; the parameter
		/// goes through double to float, so a boxed double or a numeric string both work.
		/// </summary>
		private void BassSlider(object param)
		{
			if(Settings.Effects.IsWooferOn && Settings.Effects.Is3DSurroundOn)
			{
				audioEffectController.SetBass((float)Convert.ToDouble(param));
			}
		}

		/// <summary>
		/// When surround is on, the chained assignment runs right to left: IsPitchOn, IsSpatialOn,
		/// IsNightModeOn, IsAmbienceOn, then IsFidelityOn. Each goes through its setter, so
		/// EffectChanged fires five times.
		/// </summary>
		private void Surround(object obj)
		{
			OnPropertyChanged(nameof(IsAnySpeakerOff));
			if (Settings.Effects.Is3DSurroundOn)
			{
				IsFidelityOn = IsAmbienceOn = IsNightModeOn = IsSpatialOn = IsPitchOn = false;

				if (Settings.Onboarding.CanShowSurroundHint)
				{
					Settings.Onboarding.CanShowSurroundHint = false;
				}
			}

		}

		/// <summary>
		/// Records each speaker's on/off state and the bass value as one analytics event.
		/// </summary>
		private void SurroundScreenDone(object obj)
		{
			OnPropertyChanged(nameof(IsAnySpeakerOff));
			var analytics = new Dictionary<string, object>
			{
				{ "Left Front" , Settings.Effects.IsLeftFrontOn ? "ON" : "OFF"  },
				{ "Right Front" , Settings.Effects.IsRightFrontOn ? "ON" : "OFF"  },
				{ "Left Surround" , Settings.Effects.IsLeftSurroundOn ? "ON" : "OFF"  },
				{ "Right Surround" , Settings.Effects.IsRightSurroundOn ? "ON" : "OFF"  },
				{ "Tweeter" , Settings.Effects.IsTweeterOn ? "ON" : "OFF"  },
				{ "Woofer" , Settings.Effects.IsWooferOn ? "ON" : "OFF"  },
				{ "Bass Control" , Settings.Effects.BassValue  }
			};
			_analyticsLogger.RecordEvent(LogConstant.Event.SpeakerSettingsClosed, analytics);

		}

		/// <summary>
		/// Same pattern as Surround for the other effects: turning one on switches the remaining
		/// five off through their setters.
		/// </summary>
		private void Ambience(object obj)
		{
			if (Settings.Effects.IsAmbienceOn)
			{
				Is3DSurroundOn = IsFidelityOn = IsSpatialOn = IsNightModeOn = IsPitchOn = false;
			}
 
		}

		private void Fidility(object obj)
		{
			if (Settings.Effects.IsFidelityOn)
			{ 
				Is3DSurroundOn = IsAmbienceOn = IsSpatialOn = IsNightModeOn = IsPitchOn = false;
			}

		}

		private void NightMode(object obj)
		{
			if (Settings.Effects.IsNightModeOn)
			{
				Is3DSurroundOn = IsAmbienceOn = IsFidelityOn = IsSpatialOn = IsPitchOn = false;
			}

		}

		private void Spatial(object obj)
		{
			if (Settings.Effects.IsSpatialOn)
			{ 
				Is3DSurroundOn = IsAmbienceOn = IsFidelityOn = IsNightModeOn = IsPitchOn = false;
			}

		}

		private void Pitch(object obj)
		{
			if (Settings.Effects.IsPitchOn)
			{
				Is3DSurroundOn = IsAmbienceOn = IsFidelityOn = IsNightModeOn = IsSpatialOn = false;
			}

		}

		/// <summary>
		/// A null parameter is ignored. Any other value must be a boxed double, because the
		/// explicit unbox throws InvalidCastException for, say, a boxed int or a string.
		/// </summary>
		private void UpdateIntensity(object obj)
		{
			if(obj == null)
			{
				return;
			}
			var intensityValue = (double)(obj);
			audioEffectController.SetIntensity(intensityValue);
		}

		/// <summary>
		/// The secondary button reads TryText without an active license and LaterText with one.
		/// Only the primary button starts Purchase. Analytics logs secondary as sign-up, primary as
		/// buy and anything else, such as close, as skip. Senders of other types are logged with an
		/// empty control name.
		/// </summary>
		private void EffectDisable(object sender)
		{
			DialogBoxResult result;
			if (!LicenseInfo.IsActive)
			{
				result = _dialogService.ShowDialog(LocStrings.JoinBoomEffectPromptText, DialogBoxButtons.PrimarySecondary, LocStrings.PremiumFeatureText, "", LocStrings.BuyText, LocStrings.TryText, "Close");
			}
			else
			{
				result = _dialogService.ShowDialog(LocStrings.JoinBoomEffectPromptText, DialogBoxButtons.PrimarySecondary, LocStrings.PremiumFeatureText, "", LocStrings.BuyText, LocStrings.LaterText, "Close");
			}
			if(result == DialogBoxResult.PrimaryButton)
			{
				Purchase();
			}
			var controlName = "";
			if (sender is Boom3D.Controls.SurroundButton)
			{
				controlName = "3D Surround";
			}
			else if (sender is Boom3D.Controls.RadialSliderButton radialSliderButton)
			{
				controlName = radialSliderButton.Text;
			}
			else if (sender is Boom3D.Controls.PitchRadialSlider pitchSlider)
			{
				controlName = pitchSlider.Text;
			}
			var analytics = new Dictionary<string, object>
			{
				{ Foundation.Core.LogConstant.Property.Action , result == DialogBoxResult.SecondaryButton ? Foundation.Core.LogConstant.UserAction_SignUp : result == DialogBoxResult.PrimaryButton ? Foundation.Core.LogConstant.UserAction_Buy : Foundation.Core.LogConstant.UserAction_Skip },
				{ Foundation.Core.LogConstant.Property.Preset , controlName }, 
				{ Foundation.Core.LogConstant.Property.Days , LicenseInfo.DaysUsed }, 
			};
			_analyticsLogger.RecordEvent(LogConstant.Event.TrialExpiryPopup, analytics);
		}

		/// <summary>
		/// Lets code in the same assembly make bindings on Store re-read it.
		/// </summary>
		internal void RaiseOnPropertyChanged()
		{
			OnPropertyChanged(nameof(Store));
		}
	}
}
