using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Audio;

/// <summary>
/// Reads what the player shows about a local file from its tags.
/// </summary>
public static class AudioFileInfoManager
{
    /// <summary>
    /// Runs on a pool thread. A file without readable tags still gets its path as Source and its
    /// file name as Title.
    /// </summary>
    public static Task<IPlayerData> GetInfo(string path)
    {
        return Task.Run<IPlayerData>(() =>
        {
            var info = new PlayerData
            {
                Source = path,
                Title = Path.GetFileNameWithoutExtension(path)
            };

            try
            {
                using var file = TagLib.File.Create(path);
                if (!string.IsNullOrWhiteSpace(file.Tag.Title))
                {
                    info.Title = file.Tag.Title;
                }
                info.Description = file.Tag.FirstPerformer;
                info.AlbumArt = file.Tag.Pictures.FirstOrDefault()?.Data?.Data;
                info.AudioDuration = file.Properties?.Duration ?? TimeSpan.Zero;
            }
            catch (Exception)
            {
            }

            return info;
        });
    }
}

/// <summary>
/// The file a player has loaded and how far it has played.
/// </summary>
public class PlayerData : IPlayerData
{
    public TimeSpan AudioDuration { get; set; }
    public string Description { get; set; }
    public int Id { get; set; }
    public string Source { get; set; }
    public string Title { get; set; }
    public byte[] AlbumArt { get; set; }
    public TimeSpan CurrentPosition { get; set; }
}
