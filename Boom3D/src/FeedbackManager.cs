using System.Collections.Generic;
using System.Net.NetworkInformation;
using System.Threading.Tasks;

namespace Boom3D
{
    class FeedbackManager : IFeedbackManager
    {
        private readonly IWebClient _webClient;

        public FeedbackManager(IWebClient webClient)
        {
            _webClient = webClient;
        }
        public async Task<FeedbackStatus> SendFeedback(FeedbackModel feedback)
        {
            var response = await PostFeedback(feedback);

            // A null response gives Failed.
            if (response != null)
            {
                // The server returns status as a string. "1" means sent and "0" means a rejected
                // email; any other value falls through to Failed.
                if (response.Status == "1")
                    return FeedbackStatus.Success;
                else if (response.Status == "0")
                    return FeedbackStatus.InvalidEmail;
            }

            return FeedbackStatus.Failed;
        }

        private async Task<WebResponseResult> PostFeedback(FeedbackModel feedback)
        {
            // Set the request paramaters
            var paramaters = new Dictionary<string, object>
            {
                { "subject", $"Windows Feedback {App.StrAppVersion}" },
                { "email", feedback.Email },
                { "message", feedback.Description },
                { "faqsource", "app" },
                { "toemail", "feedback@vendor.example" },
                { "deviceinfo", feedback.DeviceInfo}
            };

            // Post the feedback
            return await _webClient.PostAsync<WebResponseResult>(paramaters, Constants.FeedbackUrl);
        }
    }
}
