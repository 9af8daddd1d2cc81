using Newtonsoft.Json;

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
