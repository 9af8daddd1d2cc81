/*
 * Plain JSON model for the update-check response; the attribute maps the "DownloadURL" key onto
 * DownloadUrl.
 */
using Newtonsoft.Json;


namespace Boom3D
{
	public class UpdateModel
	{
		[JsonProperty("ResponseStatus")]
		public long ResponseStatus { get; set; }

		[JsonProperty("AppVersionAvailable")]
		public string AppVersionAvailable { get; set; }

		[JsonProperty("DownloadURL")]
		public string DownloadUrl { get; set; }

		[JsonProperty("ReleaseNotes")]
		public string ReleaseNotes { get; set; }
	}


}
