using SQLite;

namespace Boom3D
{
    /// <summary>
    /// Row of the OutputDevices table: the output type chosen for one playback device.
    /// </summary>
    [Table("OutputDevices")]
    public class OutputDevicesModel
    {
        [PrimaryKey, Column("Guid")]
        public string Guid { get; set; }

        [Column("OutputDeviceTypeId")]
        public string OutputDeviceTypeId { get; set; }
    }
}
