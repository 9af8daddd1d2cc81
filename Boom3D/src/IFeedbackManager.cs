/*
 * Declares how feedback is sent, with three possible outcomes, and the shape of the mailer's JSON
 * reply.
 */
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Boom3D
{
    public interface IFeedbackManager
    {
        /// <summary>
        /// Async; the result separates a rejected e-mail address (InvalidEmail) from other failures
        /// (Failed).
        /// </summary>
        Task<FeedbackStatus> SendFeedback(FeedbackModel feedback);
    }

    public enum FeedbackStatus
    {
        Success,
        InvalidEmail,
        Failed
    }

    /// <summary>
    /// The feedback mailer's reply: status "1" sent, "0" rejected e-mail.
    /// </summary>
    public class WebResponseResult
    {
        [JsonProperty("status")]
        public string Status { get; set; }

        [JsonProperty("reason")]
        public string Reason { get; set; }
    }
}
