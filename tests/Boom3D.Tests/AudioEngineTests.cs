using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using Audio;
using AudioEngine.Audio;
using AudioEngine.Audio.Interfaces;
using Xunit;

namespace Boom3D.Tests;

public class AudioEngineTests
{
    /// <summary>
    /// Records what reaches the native session; Start answers with the given status.
    /// </summary>
    private sealed class RecordingSession(int startStatus) : IBoomSession
    {
        public List<string> Calls { get; } = [];
        public int SetAudioBufferCount(int bufferCount) { Calls.Add($"BufferCount {bufferCount}"); return 0; }
        public int Start() => startStatus;
        public void Stop() { }
        public int Resume() => 0;
        public void Suspend() { }
        public void SetOutputDeviceType(int deviceType) => Calls.Add($"OutputDeviceType {deviceType}");
        public void SetEffect(int effect) => Calls.Add($"Effect {effect}");
        public void SetEffectIntensity(float intensity) { }
        public void EnableEqualizer(bool enable) { }
        public void SetEqualizerGains(float[] gains, int bandCount) => Calls.Add($"Gains {bandCount}");
        public void Set3DSpeakerVolume(int speakerId, float volume) => Calls.Add($"Speaker {speakerId} {volume}");
        public void SetBass(float bass) { }
        public void SetPreAmp(float intensity) { }
        public void SetChannelVolume(int channelId, float volume) { }
        public void SetStereoBalance(float balance) { }
        public void SetErrorCallback(ErrorCallback call) { }
    }

    [Fact]
    public void Session_sends_the_engine_numbers_for_settings_effects_and_speakers()
    {
        var native = new RecordingSession(0);
        var session = new BoomSession(native, null);

        // The settings keep the device type as its index in the device list.
        session.PlaybackDeviceType = (PlaybackDeviceType)2;
        session.PlaybackDeviceType = PlaybackDeviceType.Speaker;
        session.PlaybackDeviceType = PlaybackDeviceType.ExternalSpeakers;
        session.CurrentEffect = Effect.Surround3D;
        session.CurrentEffect = Effect.T3DSurround;
        session.CurrentEffect = Effect.NightMode;
        session.CurrentEffect = Effect.Pitch;
        session.SetSpeakerVolume(SurroundSpeaker.Woofer, 0);
        session.EqualizerGains = new float[31];
        session.BufferCount = (int)(45.0 / 10);

        Assert.Equal(
        [
            "OutputDeviceType 2", "OutputDeviceType 0", "OutputDeviceType 5",
            "Effect 1", "Effect 1", "Effect 4", "Effect 6",
            "Speaker 5 0", "Gains 31", "BufferCount 4"
        ], native.Calls);
    }

    [Fact]
    public void Session_start_throws_the_engine_status_unless_it_is_zero()
    {
        new BoomSession(new RecordingSession(0), null).Start();

        var failed = Assert.Throws<EngineInitializationFailedException>(
            () => new BoomSession(new RecordingSession(2004287480), null).Start());
        Assert.Equal(2004287480, failed.ErrorCode);
    }

    [Fact]
    public void GetAudioId_keeps_the_endpoint_part_of_a_device_interface_id()
    {
        const string endpoint = "{0.0.0.00000000}.{867a4782-16d4-4cad-a323-c81e079da63f}";

        Assert.Equal(endpoint, $@"\\?\SWD#MMDEVAPI#{endpoint}#{{e6327cad-dcec-4949-ae8a-991e976a79d2}}".GetAudioId());
        Assert.Equal("", @"\\?\BTHENUM#{0000110b-0000-1000-8000-00805f9b34fb}_LOCALMFG&0002".GetAudioId());
    }

    [Fact]
    public void Msix_icon_is_the_manifest_logo_or_its_first_qualified_file()
    {
        var dir = Directory.CreateTempSubdirectory().FullName;
        try
        {
            Assert.Null(new MsixIconService().TryExtractIcon(dir));

            File.WriteAllText(Path.Combine(dir, "AppxManifest.xml"),
                """
                <Package xmlns="http://schemas.microsoft.com/appx/manifest/foundation/windows10"
                         xmlns:uap="http://schemas.microsoft.com/appx/manifest/uap/windows10">
                  <Properties><Logo>Assets\StoreLogo.png</Logo></Properties>
                  <Applications><Application><uap:VisualElements Square44x44Logo="Assets\Small.png" /></Application></Applications>
                </Package>
                """);
            Directory.CreateDirectory(Path.Combine(dir, "Assets"));
            Assert.Null(new MsixIconService().TryExtractIcon(dir));

            foreach (var name in new[] { "Small.scale-200.png", "Small.scale-100.png", "StoreLogo.png" })
            {
                File.WriteAllBytes(Path.Combine(dir, "Assets", name), [0]);
            }
            Assert.Equal(Path.Combine(dir, "Assets", "Small.scale-100.png"), new MsixIconService().TryExtractIcon(dir)?.Path);

            File.WriteAllBytes(Path.Combine(dir, "Assets", "Small.png"), [0]);
            Assert.Equal(Path.Combine(dir, "Assets", "Small.png"), new MsixIconService().TryExtractIcon(dir)?.Path);
        }
        finally
        {
            Directory.Delete(dir, true);
        }
    }

    [Fact]
    public async Task File_info_comes_from_the_tags_or_falls_back_to_the_file_name()
    {
        var dir = Directory.CreateTempSubdirectory().FullName;
        try
        {
            // One second of 8 kHz 8-bit mono silence.
            var wav = Path.Combine(dir, "track01.wav");
            using (var writer = new BinaryWriter(File.Create(wav)))
            {
                writer.Write(Encoding.ASCII.GetBytes("RIFF")); writer.Write(36 + 8000); writer.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
                writer.Write(16); writer.Write((short)1); writer.Write((short)1); writer.Write(8000); writer.Write(8000); writer.Write((short)1); writer.Write((short)8);
                writer.Write(Encoding.ASCII.GetBytes("data")); writer.Write(8000); writer.Write(new byte[8000]);
            }

            var untagged = await AudioFileInfoManager.GetInfo(wav);
            Assert.Equal(("track01", wav, 1.0), (untagged.Title, untagged.Source, untagged.AudioDuration.TotalSeconds));

            using (var file = TagLib.File.Create(wav))
            {
                file.Tag.Title = "Morning";
                file.Tag.Performers = ["Quartet"];
                file.Save();
            }
            var tagged = await AudioFileInfoManager.GetInfo(wav);
            Assert.Equal(("Morning", "Quartet", 1.0), (tagged.Title, tagged.Description, tagged.AudioDuration.TotalSeconds));

            var notAudio = Path.Combine(dir, "notes.mp3");
            File.WriteAllText(notAudio, "not audio");
            var unreadable = await AudioFileInfoManager.GetInfo(notAudio);
            Assert.Equal(("notes", notAudio, TimeSpan.Zero), (unreadable.Title, unreadable.Source, unreadable.AudioDuration));
        }
        finally
        {
            Directory.Delete(dir, true);
        }
    }
}
