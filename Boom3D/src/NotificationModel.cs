/*
 * Root of the notifications response: Json.NET maps the "notifications" array into Notifications.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Boom3D;
public class NotificationModel
{
	#region Public Members

	[JsonProperty("notifications")]
	public List<NotificationViewModel> Notifications { get; set; }

	#endregion
}
