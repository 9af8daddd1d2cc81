using Boom3D.PlaylistApp;
using Loc;
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Controls;
using FileInfo = System.IO.FileInfo;
using Image = System.Drawing.Image;
using ImageFormat = System.Drawing.Imaging.ImageFormat;

namespace Boom3D.Helpers
{
    /// <summary>
    /// The audio-file part of LibraryHelper: tags and art of a song file, and the network check.
    /// </summary>
    public static partial class LibraryHelper
    {
        public static byte[] Resize(byte[] data, int width)
        {
            using (MemoryStream stream = new MemoryStream(data))
            {
                System.Drawing.Image img = System.Drawing.Image.FromStream(stream);
                // Keeps the aspect ratio using integer maths. Multiplying before dividing limits
                // truncation: 1920×1080 at width 480 gives 480*1080/1920 = 270.
                int height = width * img.Height / img.Width;
                Image thumb = img.GetThumbnailImage(width, height, null, IntPtr.Zero);
                using (var bitmapStream = new MemoryStream())
                {
                    // The output is always JPEG, whatever the input format was.
                    thumb.Save(bitmapStream, ImageFormat.Jpeg);
                    return bitmapStream.ToArray();
                }
            }
        }

        /// <summary>
        /// Never throws for file problems; the outcome is reported through PlaylistModel.Exception.
        /// </summary>
        internal static async Task<PlaylistModel> GetAudioFileInfo(string file)
        {
            var fileName = Uri.UnescapeDataString(file); // providing "%XX" HEX escape. space = %20, '#'=%23 and etc
            PlaylistModel playlistModel = new PlaylistModel();
            try
            {
                var storeFile = await Windows.Storage.StorageFile.GetFileFromPathAsync(file);
                if (file != null)
                {
                    var musicProperties = await storeFile.Properties.GetMusicPropertiesAsync();
                    var duration = musicProperties.Duration;

                    PlaylistModel iPod_file = new PlaylistModel
                    {
                        Title = string.IsNullOrEmpty(musicProperties.Title) ? new FileInfo(fileName).Name : musicProperties.Title,
                        Artist = string.IsNullOrEmpty(musicProperties.Artist) ? LocStrings.UnknownArtistText : musicProperties.Artist,
                        Album = musicProperties.Album,
                        Year = musicProperties.Year.ToString(),
                        Time = duration.ToString(),
                        Comments = "",
                        AddedTime = DateTime.Now,
                        LastPlayedTime = new DateTime(),
                        Source = fileName,
                        AlbumArt = await LibraryHelper.GetThumbnailBytesAsync(storeFile),
                        CurrentlyPlaying = false,
                        PlayCount = 0,
                        PlaylistContainer = ""
                    };
                    // This is assigned before the duration check on purpose. A zero-length file
                    // then comes back with its tags filled in as well as the CorruptFileException
                    // code.
                    playlistModel = iPod_file;

                    // A zero duration is treated as an unplayable file.
                    if (duration.TotalSeconds == 0)
                    {
                        throw new CorruptFileException();
                    }
                    storeFile = null;
                }

            }
            catch (FileNotFoundException)
            {
                playlistModel.Exception = ExceptionCode.FileNotFoundException;
            }
            catch (IOException)
            {
                playlistModel.Exception = ExceptionCode.IOException;
            }
            catch (CorruptFileException)
            {
                playlistModel.Exception = ExceptionCode.CorruptFileException;
            }
            catch (Exception)
            {
                // Any other failure returns an empty model carrying only the generic code. Callers
                // check Exception rather than catching.
                playlistModel.Exception = ExceptionCode.Exception;
            }

            return playlistModel;

        }

        public static async Task<byte[]> GetThumbnailBytesAsync(Windows.Storage.StorageFile file)
        {
            // Asks for the music-style thumbnail, typically the embedded cover art, and copies it
            // into a byte array.
            Windows.Storage.FileProperties.StorageItemThumbnail thumbnail = await file.GetThumbnailAsync(Windows.Storage.FileProperties.ThumbnailMode.MusicView);
            Windows.Storage.Streams.IRandomAccessStream randomAccessStream = thumbnail;

            return ReadFully(randomAccessStream.AsStream());
        }

        public static bool IsInternetAvailable()
        {
            int Desc;
            return NativeMethods.InternetGetConnectedState(out Desc, 0);
        }

        public static byte[] ReadFully(Stream input)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                // Copies from the stream's current position to its end.
                input.CopyTo(ms);
                return ms.ToArray();
            }
        }

        public static ScrollViewer GetScroll(ListBox listBox)
        {
            // This depends on the ListBox template holding a part named "Bd" that is a Border
            // wrapping a ScrollViewer. Any other template throws NullReferenceException.
            return (listBox.Template.FindName("Bd", listBox) as Border).Child as ScrollViewer;
        }
    }

    /// <summary>
    /// Used inside GetAudioFileInfo to route zero-duration files to their own error code.
    /// </summary>
    public class CorruptFileException : Exception
    {
        public CorruptFileException()
        {
        }
    }
}
