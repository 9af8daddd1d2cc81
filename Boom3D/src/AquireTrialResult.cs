using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

/// <summary>
/// JSON keys differ from property names, so the attribute strings must match the reply. "code" is
/// read into the TrialResponse enum.
/// </summary>
public class AquireTrialResult
{
    [JsonProperty("isSuccess")]
    public bool IsSuccess { get; set; }

    [JsonProperty("status")]
    public int Status { get; set; }

    [JsonProperty("code")]
    public TrialResponse Response { get; set; }

    [JsonProperty("data")]
    public string Data { get; set; }

    [JsonProperty("isExpired")]
    public bool IsExpired { get; set; }

    [JsonProperty("expiryDate")]
    public int ExpiryDate { get; set; }

    [JsonProperty("email_status")]
    public AcquireTrialEmailStatus EmailStatus { get; set; }

}

/// <summary>
/// Written as the member name, UnVerified or Verified, instead of 0 or 1, so renaming a member
/// changes the JSON. Declared outside any namespace.
/// </summary>
[JsonConverter(typeof(StringEnumConverter))]
public enum AcquireTrialEmailStatus
{
    UnVerified,
    Verified
}

/// <summary>
/// The trial service's answer ("code"), and the states the client derives from it. Null is first,
/// so a missing answer is never Success.
/// </summary>
public enum TrialResponse
{
    Null,
    Success,
    EmailVerified,
    EmailUnverified,
    EmailMismatch,
    Expired,
    NoDeviceRegistered,
    Overdraft,
    InvalidKey,
    ServerError,
    UnknownError,
    ResponseException,
    ErrorReadingContent,
    ErrorWhileParsingResponse
}
