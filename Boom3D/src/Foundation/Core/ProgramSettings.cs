using System;
using System.IO;
using Newtonsoft.Json;

namespace Foundation.Core
{
    /// <summary>
    /// Program data kept beside the settings file, in a file of its own that Load reads and Save
    /// writes.
    /// </summary>
    public class ProgramSettings
    {
        private readonly string _filePath = Path.Combine(Path.GetDirectoryName(Settings.DefaultFilePath), "program.json");

        public DateTime AquisitionDate { get; set; }

        public void Load()
        {
            if (File.Exists(_filePath))
            {
                JsonConvert.PopulateObject(File.ReadAllText(_filePath), this);
            }
        }

        public void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(_filePath));
            File.WriteAllText(_filePath, JsonConvert.SerializeObject(this, Formatting.Indented));
        }
    }
}
