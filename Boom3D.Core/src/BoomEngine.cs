/*
 * Exposes a native audio engine library to managed code through P/Invoke, holding no state of its
 * own on the managed side. Each public wrapper forwards its arguments unchanged to a matching
 * extern in the private NativeMethods class. Callback registration and the headphone query are
 * public externs called directly. The int-backed enums travel to native code as their ordinal
 * values, and the delegate types fix the signatures native code uses when it calls back into
 * managed code.
 */
using System;
using System.Runtime.InteropServices;

namespace Boom3D.Core
{
	public static class BoomEngine
	{
		private const string BoomEngineDll = "BoomEngine.dll";

		/// <summary>
		/// Members carry implicit values from 0 in declaration order, and that number is what
		/// crosses the native boundary, so reordering or inserting members changes what the engine
		/// receives.
		/// </summary>
		public enum Effect : int
		{
			None,
			Surround,
			Ambience,
			Fidelity,
			Nightshift,
			Spatial,
			PitchShift
		}

		/// <summary>
		/// Off is 0 and On is 1 when passed to the native state setters.
		/// </summary>
		public enum State : int { Off, On }

		public enum EqualizerType : int {
			Basic,
			Advanced
		}

		public enum PlaybackDevice : int
		{
			BuiltInSpeakers,
			OverEarHeadphone,
			InCanalEarphone,
			InEarEarphone,
			BluetoothHeadphone,
			ExternalSpeakers
		}

		public enum Speaker : int
		{
			FrontLeft,
			FrontRight,
			RearLeft,
			RearRight,
			Tweeter,
			Woofer
		}

		/// <summary>
		/// Values run from 0 for Auto up to 23 for Deep, and native code receives them by position,
		/// so new presets must be appended at the end to keep existing numbers stable.
		/// </summary>
		public enum EqualizerId : int
		{
			Auto,
			Music,
			BassBoost,
			Acoustic,
			Sixties,
			Classic,
			DubStep,
			Electronic,
			Flat,
			HipHop,
			House,
			Jazz,
			Loud,
			Party,
			Reggae,
			Soft,
			TrebleBoost,
			Vocals,
			RandB,
			Metal,
			Pop,
			Rock,
			Movie,
			Deep,
		}

		/// <summary>
		/// The marshaller does not keep a delegate alive after this call returns, so if native code
		/// stores the pointer, the caller must hold a reference to the delegate for as long as
		/// callbacks may arrive.
		/// </summary>
		[DllImport("BoomEngine.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern void RegisterVolumeCallback([MarshalAs(UnmanagedType.FunctionPtr)] VolumeCallback callbackPointer);

		[DllImport("BoomEngine.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern void RegisterDeviceCallback([MarshalAs(UnmanagedType.FunctionPtr)] DeviceNotificationCallback callback);

		/// <summary>
		/// Unlike most imports here, this one uses StdCall. Without MarshalAs, the Boolean return
		/// is read as a 4-byte Win32 BOOL.
		/// </summary>
		[DllImport("BoomEngine.dll", CallingConvention = CallingConvention.StdCall)]
		public static extern Boolean IsHeadphonePluggedIn();

		/// <summary>
		/// As with the other registrations, the caller must keep the delegate referenced while
		/// native code may still invoke it.
		/// </summary>
		[DllImport("BoomEngine.dll", CallingConvention = CallingConvention.StdCall)]
		public static extern void RegisterMainThreadCallback([MarshalAs(UnmanagedType.FunctionPtr)] CallOnMainThread call);

		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		public delegate void VolumeCallback(float volume, Boolean mute);

		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		public delegate void DeviceNotificationCallback(int selectedDevice, bool isBoom);

		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		public delegate void CallbackFunction(IntPtr ptr);

		/// <summary>
		/// Receives a native function pointer, marshaled as a CallbackFunction, together with an
		/// opaque pointer that the callback takes as its only argument.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		public delegate void CallOnMainThread([MarshalAs(UnmanagedType.FunctionPtr)] CallbackFunction callback, IntPtr ptr);

		public static void Init()
		{
			NativeMethods.Init();
		}

		public static void Finish()
		{
			NativeMethods.Finish();
		}

		public static int Start()
		{
			return NativeMethods.Start();
		}

		public static void Stop()
		{
			NativeMethods.Stop();
		}

		public static void SetVolume(float volume)
		{
			NativeMethods.SetVolume(volume);
		}

		public static void SetControlledBoostState(State state)
		{
			NativeMethods.SetControlledBoostState(state);
		}

		public static void SetEqualizerState(State state)
		{
			NativeMethods.SetEqualizerState(state);
		}

		public static void SetEqualizerType(EqualizerType type)
		{
			NativeMethods.SetEqualizerType(type);
		}

		/// <summary>
		/// The gains array is passed to native code as a pointer to its first element, with bands
		/// as its element count, and the preset's values are written into it.
		/// </summary>
		public static void GetEqualizerPresetGains(EqualizerType type, EqualizerId preset, float[] gains, int bands)
		{
			NativeMethods.GetEqualizerPresetGains(type, preset, gains, bands);
		}

		/// <summary>
		/// bands tells native code how many elements of equalizerValues to read.
		/// </summary>
		public static void SetEqualizer(float[] equalizerValues, int bands)
		{
			NativeMethods.SetEqualizer(equalizerValues, bands);
		}

		public static void SetEffect(Effect audioEffectId)
		{
			NativeMethods.SetEffect(audioEffectId);
		}

		public static void SetEffectValue(float value)
		{
			NativeMethods.SetEffectValue(value);
		}

		public static void SetSpeakerVolume(Speaker speakerId, float volume)
		{
			NativeMethods.SetSpeakerVolume(speakerId, volume);
		}

		public static void SetBassControl(float value)
		{
			NativeMethods.SetBassControl(value);
		}

		/// <summary>
		/// Casts the enum explicitly because the native import takes a plain int. The number sent
		/// is the enum's ordinal, for example 4 for BluetoothHeadphone.
		/// </summary>
		public static void SetOutputDeviceType(PlaybackDevice type)
		{
			NativeMethods.SetOutputDeviceType((int)type);
		}

		public static float GetVolume()
		{
			return NativeMethods.GetVolume();
		}

		public static int GetOutputDeviceCount()
		{
			return NativeMethods.GetOutputDeviceCount();
		}

		/// <summary>
		/// Returns the name built from the BSTR that native code hands back.
		/// </summary>
		public static string GetOutputDeviceNameAtIndex(int index)
		{
			return NativeMethods.GetOutputDeviceNameAtIndex(index);
		}

		public static int GetDefaultOutputDevice()
		{
			return NativeMethods.GetDefaultOutputDevice();
		}

		public static void SetDefaultOutputDevice(int index)
		{
			NativeMethods.SetDefaultOutputDevice(index);
		}

		public static void SetMute(bool ismute)
		{
			NativeMethods.SetMute(ismute);
		}

		public static bool GetMute()
		{
			return NativeMethods.GetMute();
		}

		private static class NativeMethods
		{
			/// <summary>
			/// Every import from Init through GetMute uses Cdecl, while the device-enumeration
			/// imports at the end use StdCall; each convention must match the native export, or the
			/// stack is left unbalanced on 32-bit targets.
			/// </summary>
			[DllImport("BoomEngine.dll", CallingConvention = CallingConvention.Cdecl)]
			public static extern void Init();

			[DllImport("BoomEngine.dll", CallingConvention = CallingConvention.Cdecl)]
			public static extern void Finish();

			[DllImport("BoomEngine.dll", CallingConvention = CallingConvention.Cdecl)]
			public static extern int Start();

			[DllImport("BoomEngine.dll", CallingConvention = CallingConvention.Cdecl)]
			public static extern void Stop();

			[DllImport("BoomEngine.dll", CallingConvention = CallingConvention.Cdecl)]
			public static extern void SetVolume(float volume);

			/// <summary>
			/// The State enum marshals as its underlying int.
			/// </summary>
			[DllImport("BoomEngine.dll", CallingConvention = CallingConvention.Cdecl)]
			public static extern void SetControlledBoostState(State state);

			[DllImport("BoomEngine.dll", CallingConvention = CallingConvention.Cdecl)]
			public static extern void SetEqualizerState(State state);

			[DllImport("BoomEngine.dll", CallingConvention = CallingConvention.Cdecl)]
			public static extern void SetEqualizerType(EqualizerType eqType);

			[DllImport("BoomEngine.dll", CallingConvention = CallingConvention.Cdecl)]
			public static extern void GetEqualizerPresetGains(EqualizerType eqType, EqualizerId preset, float[] gains, int numBands);

			[DllImport("BoomEngine.dll", CallingConvention = CallingConvention.Cdecl)]
			public static extern void SetEqualizer(float[] equalizerValues, int numBands);

			[DllImport("BoomEngine.dll", CallingConvention = CallingConvention.Cdecl)]
			public static extern void SetEffect(Effect audioEffectId);

			[DllImport("BoomEngine.dll", CallingConvention = CallingConvention.Cdecl)]
			public static extern void SetEffectValue(float value);

			[DllImport("BoomEngine.dll", CallingConvention = CallingConvention.Cdecl)]
			public static extern void SetSpeakerVolume(Speaker speakerId, float value);

			[DllImport("BoomEngine.dll", CallingConvention = CallingConvention.Cdecl)]
			public static extern void SetBassControl(float value);

			[DllImport("BoomEngine.dll", CallingConvention = CallingConvention.Cdecl)]
			public static extern void SetOutputDeviceType(int type);

			[DllImport("BoomEngine.dll", CallingConvention = CallingConvention.Cdecl)]
			public static extern float GetVolume();

			/// <summary>
			/// With no MarshalAs attribute, the Boolean crosses the boundary in both directions as
			/// a 4-byte Win32 BOOL.
			/// </summary>
			[DllImport("BoomEngine.dll", CallingConvention = CallingConvention.Cdecl)]
			public static extern void SetMute(Boolean mute);

			[DllImport("BoomEngine.dll", CallingConvention = CallingConvention.Cdecl)]
			public static extern Boolean GetMute();

			[DllImport("BoomEngine.dll", CallingConvention = CallingConvention.StdCall)]
			public static extern int GetOutputDeviceCount();

			/// <summary>
			/// The marshaller converts the returned BSTR into a managed string and frees the native
			/// BSTR afterwards, so the native side must allocate it as a BSTR.
			/// </summary>
			[DllImport("BoomEngine.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
			[return: MarshalAs(UnmanagedType.BStr)]
			public static extern string GetOutputDeviceNameAtIndex(int index);

			[DllImport("BoomEngine.dll", CallingConvention = CallingConvention.StdCall)]
			public static extern int GetDefaultOutputDevice();

			[DllImport("BoomEngine.dll", CallingConvention = CallingConvention.StdCall)]
			public static extern void SetDefaultOutputDevice(int index);
		}
	}
}
