/*
 * Wraps the native BoomEngine.dll audio library in a static C# facade that controls playback,
 * volume, equalizer, effects and output-device selection. Callers run Init first; it sets
 * IsDriverInitialized only when the native init reports zero. Each public method then either
 * forwards to an import in the private NativeMethods class or is itself a direct import, as the
 * callback registrations are. Only some wrappers check IsDriverInitialized and quietly do nothing
 * before a successful Init; the others call straight into the library.
 */
using System;
using System.Runtime.InteropServices;

namespace Boom3D
{
    public static class BoomEngine
    {
        /// <summary>
        /// Sent to the library as a plain int through SetOutputDeviceType, so the native side sees
        /// the numbers, not the names, and they must stay stable.
        /// </summary>
        public enum PlaybackDevice
        {
            BuiltInSpeakers = 0,
            OverEarHeadphone = 1,
            InCanalEarphone = 2,
            InEarEarphone = 3,
            BluetoothHeadphone = 4,
            ExternalSpeakers = 5,
            SurfaceHeadphone = 6
        }

        public enum EqualizerType
        {
            Basic = 0,
            Advanced = 1
        }

        /// <summary>
        /// Marshaled by its numeric value into SetEffect; the trailing comma after PitchShift is
        /// legal C# and adds no member.
        /// </summary>
        public enum Effect
        {
            None = 0,
            Surround = 1,
            Ambience = 2,
            Fidelity = 3,
            Nightshift = 4,
            Spatial = 5,
            PitchShift = 6,
        }

        /// <summary>
        /// Passed by its int value to SetSpeakerVolume to pick which channel's gain changes.
        /// </summary>
        public enum Speaker
        {
            FrontLeft = 0,
            FrontRight = 1,
            RearLeft = 2,
            RearRight = 3,
            Tweeter = 4,
            Woofer = 5
        }

        /// <summary>
        /// Reaches the equalizer and controlled-boost switches as 0 or 1.
        /// </summary>
        public enum State
        {
            Off = 0,
            On = 1
        }

        /// <summary>
        /// Only Auto has an explicit value, and each later member takes the previous value plus one
        /// (Music 1, BassBoost 2, up to Games 25). Inserting or reordering a member therefore
        /// changes the id the library receives for every preset after it.
        /// </summary>
        public enum EqualizerId
        {
            Auto = 0,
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
            Launge,
            Games
        }

        /// <summary>
        /// Native code calls this with the stdcall convention. The registered delegate instance
        /// must stay referenced from managed code for as long as the library may call it, because
        /// the marshaled function pointer does not keep the delegate alive against garbage
        /// collection.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void VolumeCallback(float volume, bool mute);

        /// <summary>
        /// Follows the same stdcall and lifetime rules as VolumeCallback and receives an int device
        /// value plus a flag.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void DeviceNotificationCallback(int selectedDevice, bool isBoom);

        /// <summary>
        /// The library hands this handler a native function pointer, marshaled as a
        /// CallbackFunction delegate, together with an opaque pointer to be passed back to that
        /// function.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void CallOnMainThread([MarshalAs(UnmanagedType.FunctionPtr)] CallbackFunction callback, IntPtr ptr);
        /// <summary>
        /// Receives only the opaque pointer that arrived alongside it in CallOnMainThread.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void CallbackFunction(IntPtr ptr);
        /// <summary>
        /// The registration exports are declared cdecl while the delegates they take are stdcall;
        /// these describe two different calls, and each must match its native side.
        /// </summary>
        [DllImport(BoomEngineDll, EntryPoint = "RegisterVolumeCallback", CallingConvention = CallingConvention.Cdecl)]
        public static extern void RegisterVolumeCallback([MarshalAs(UnmanagedType.FunctionPtr)] BoomEngine.VolumeCallback callbackPointer);

        [DllImport(BoomEngineDll, EntryPoint = "RegisterDeviceCallback", CallingConvention = CallingConvention.Cdecl)]
        public static extern void RegisterDeviceCallback([MarshalAs(UnmanagedType.FunctionPtr)] BoomEngine.DeviceNotificationCallback callback);

        /// <summary>
        /// The bool return uses the default 4-byte Win32 BOOL marshaling, and this import runs
        /// without any IsDriverInitialized check.
        /// </summary>
        [DllImport(BoomEngineDll, EntryPoint = "IsHeadphonePluggedIn", CallingConvention = CallingConvention.StdCall)]
        public static extern bool IsHeadphonePluggedIn();

        [DllImport(BoomEngineDll, EntryPoint = "RegisterMainThreadCallback", CallingConvention = CallingConvention.StdCall)]
        
        public static extern void RegisterMainThreadCallback([MarshalAs(UnmanagedType.FunctionPtr)] BoomEngine.CallOnMainThread call);

        /// <summary>
        /// Only a successful Init in this class sets this to true, and nothing here resets it,
        /// including Finish. The setter is public, so other code can change it as well.
        /// </summary>
        public static bool IsDriverInitialized { get; set; }

        /// <summary>
        /// Returns true only when the native Init returns 0. Any exception is swallowed and
        /// reported as false, leaving the flag unchanged; this includes the DllNotFoundException or
        /// EntryPointNotFoundException raised when the library cannot be loaded on this first call.
        /// </summary>
        public static bool Init()
        {
            try
            {
                // Calls Init with its default tag of 0.
                if (NativeMethods.Init() == 0)
                {
                    IsDriverInitialized = true;
                    return true;
                }
                else return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Returns the native Start result, or 1 without touching the library when Init has not
        /// succeeded. Callers cannot tell that 1 from a native 1.
        /// </summary>
        public static int Start()
        {
            if (IsDriverInitialized)
            {
                return NativeMethods.Start();
            }
            else return 1;
        }

        /// <summary>
        /// This wrapper and the other guarded ones return quietly before a successful Init, so a
        /// call made too early is dropped rather than reported.
        /// </summary>
        public static void Finish()
        {
            if (IsDriverInitialized)
            {
                NativeMethods.Finish();
            }
        }

        public static void Stop()
        {
            if (IsDriverInitialized)
            {
                NativeMethods.Stop();
            }
        }

        public static void SetVolume(float volume)
        {
            if (IsDriverInitialized)
            {
                NativeMethods.SetVolume(volume);
            }
        }

        /// <summary>
        /// This call has no IsDriverInitialized guard. If the library cannot be loaded, this
        /// wrapper and the other unguarded ones throw the interop load exception to the caller
        /// instead of doing nothing.
        /// </summary>
        public static void SetControlledBoostState(State state)
        {
            NativeMethods.SetControlledBoostState(state);
        }
  
        public static void SetEqualizerState(State state)
        {
            if (IsDriverInitialized)
            {
                NativeMethods.SetEqualizerState(state);
            }
        }

        public static void SetEqualizerType(EqualizerType type)
        {
            NativeMethods.SetEqualizerType(type);
        }

        /// <summary>
        /// The library fills gains in place: a float array is blittable, so the marshaler pins it
        /// and native code writes straight into the caller's buffer. bands is passed as the count
        /// and should not exceed gains.Length. Before Init succeeds, the array is left as it was.
        /// </summary>
        public static void GetEqualizerPresetGains(EqualizerType type, EqualizerId preset, float[] gains, int bands)
        {
            if (IsDriverInitialized)
            {
                NativeMethods.GetEqualizerPresetGains(type, preset, gains, bands);
            }
        }

        /// <summary>
        /// The array is pinned for the call and read as bands floats, so equalizerValues needs at
        /// least that many elements.
        /// </summary>
        public static void SetEqualizer(float[] equalizerValues, int bands)
        {
            NativeMethods.SetEqualizer(equalizerValues, bands);
        }

        public static void SetEffect(BoomEngine.Effect audioEffectId)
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
        /// The enum is cast to int because the native export takes an int.
        /// </summary>
        public static void SetOutputDeviceType(PlaybackDevice type)
        {
            if (IsDriverInitialized)
            {
                NativeMethods.SetOutputDeviceType((int)type);
            }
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
        /// index is forwarded without a range check against GetOutputDeviceCount.
        /// </summary>
        public static string GetOutputDeviceIdAtIndex(int index)
        {
            return NativeMethods.GetOutputDeviceIdAtIndex(index);
        }


        public static string GetOutputDeviceNameAtIndex(int index)
        {
            return NativeMethods.GetOutputDeviceNameAtIndex(index);
        }
        /// <summary>
        /// Returns an int of the same kind SetDefaultOutputDevice accepts, with no init check on
        /// either call.
        /// </summary>
        public static int GetDefaultOutputDevice()
        {
            return NativeMethods.GetDefaultOutputDevice();
        }
        public static void SetDefaultOutputDevice(int index)
        {
            NativeMethods.SetDefaultOutputDevice(index);
        }
        /// <summary>
        /// The bool is marshaled as a 4-byte BOOL.
        /// </summary>
        public static void SetMute(bool ismute)
        {
            NativeMethods.SetMute(ismute);
        }

        public static bool GetMute()
        {
            return NativeMethods.GetMute();
        }

        /// <summary>
        /// The loader resolves this name on the first call into any import, not when the class
        /// loads, which is why Init can catch a missing library.
        /// </summary>
        private const string BoomEngineDll = "BoomEngine.dll";

        /// <summary>
        /// Keeps the raw imports private so callers go through the wrappers above. The playback and
        /// effect entry points use cdecl and the device enumeration ones use stdcall, and each
        /// attribute must match how the library exports that function.
        /// </summary>
        private static class NativeMethods
        {
            /// <summary>
            /// The C# compiler fills in the optional tag at the call site, so the library always
            /// receives an explicit value.
            /// </summary>
            [DllImport(BoomEngineDll, EntryPoint = "Init", CallingConvention = CallingConvention.Cdecl)]
            public static extern long Init(int tag = 0);

            [DllImport(BoomEngineDll, EntryPoint = "Finish", CallingConvention = CallingConvention.Cdecl)]
            public static extern void Finish();

            [DllImport(BoomEngineDll, EntryPoint = "Start", CallingConvention = CallingConvention.Cdecl)]
            public static extern int Start();

            [DllImport(BoomEngineDll, EntryPoint = "Stop", CallingConvention = CallingConvention.Cdecl)]
            public static extern void Stop();

            [DllImport(BoomEngineDll, EntryPoint = "SetVolume", CallingConvention = CallingConvention.Cdecl)]
            public static extern void SetVolume(float volume);

            [DllImport(BoomEngineDll, EntryPoint = "SetControlledBoostState", CallingConvention = CallingConvention.Cdecl)]
            public static extern void SetControlledBoostState(State state);

            [DllImport(BoomEngineDll, EntryPoint = "SetEqualizerState", CallingConvention = CallingConvention.Cdecl)]
            public static extern void SetEqualizerState(State state);

            [DllImport(BoomEngineDll, EntryPoint = "SetEqualizerType", CallingConvention = CallingConvention.Cdecl)]
            public static extern void SetEqualizerType(EqualizerType eqType);

            /// <summary>
            /// Each float[] parameter here is marshaled as a pointer to its first element.
            /// </summary>
            [DllImport(BoomEngineDll, EntryPoint = "GetEqualizerPresetGains", CallingConvention = CallingConvention.Cdecl)]
            public static extern void GetEqualizerPresetGains(EqualizerType eqType, EqualizerId preset, float[] gains, int numBands);

            [DllImport(BoomEngineDll, EntryPoint = "SetEqualizer", CallingConvention = CallingConvention.Cdecl)]
            public static extern void SetEqualizer(float[] equalizerValues, int numBands);

            [DllImport(BoomEngineDll, EntryPoint = "SetEffect", CallingConvention = CallingConvention.Cdecl)]
            public static extern void SetEffect(Effect audioEffectId);

            [DllImport(BoomEngineDll, EntryPoint = "SetEffectValue", CallingConvention = CallingConvention.Cdecl)]
            public static extern void SetEffectValue(float value);

            [DllImport(BoomEngineDll, EntryPoint = "SetSpeakerVolume", CallingConvention = CallingConvention.Cdecl)]
            public static extern void SetSpeakerVolume(Speaker speakerId, float value);

            [DllImport(BoomEngineDll, EntryPoint = "SetBassControl", CallingConvention = CallingConvention.Cdecl)]
            public static extern void SetBassControl(float value);

            [DllImport(BoomEngineDll, EntryPoint = "SetOutputDeviceType", CallingConvention = CallingConvention.Cdecl)]
            public static extern void SetOutputDeviceType(int type);

            [DllImport(BoomEngineDll, EntryPoint = "GetVolume", CallingConvention = CallingConvention.Cdecl)]
            public static extern float GetVolume();

            [DllImport(BoomEngineDll, EntryPoint = "SetMute", CallingConvention = CallingConvention.Cdecl)]
            public static extern void SetMute(bool mute);

            [DllImport(BoomEngineDll, EntryPoint = "GetMute", CallingConvention = CallingConvention.Cdecl)]
            public static extern bool GetMute();

            [DllImport(BoomEngineDll, EntryPoint = "GetOutputDeviceCount", CallingConvention = CallingConvention.StdCall)]
            public static extern int GetOutputDeviceCount();

            /// <summary>
            /// With the BStr return attribute, the marshaler builds the managed string from the
            /// returned BSTR and frees the BSTR afterwards.
            /// </summary>
            [DllImport(BoomEngineDll, EntryPoint = "GetOutputDeviceNameAtIndex", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
            [return: MarshalAs(UnmanagedType.BStr)]
            public static extern string GetOutputDeviceNameAtIndex(int index);

            [DllImport(BoomEngineDll, EntryPoint = "GetDefaultOutputDevice", CallingConvention = CallingConvention.StdCall)]
            public static extern int GetDefaultOutputDevice();

            [DllImport(BoomEngineDll, EntryPoint = "SetDefaultOutputDevice", CallingConvention = CallingConvention.StdCall)]
            public static extern void SetDefaultOutputDevice(int index);

            [DllImport(BoomEngineDll, EntryPoint = "GetOutputDeviceIdAtIndex", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
            [return: MarshalAs(UnmanagedType.BStr)]
            public static extern string GetOutputDeviceIdAtIndex(int index);
        }
    }
}
