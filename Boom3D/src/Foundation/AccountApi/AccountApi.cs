namespace Foundation.AccountApi
{
    /// <summary>
    /// What the account service knows of an e-mail address (check account). The service answers
    /// with the member name; NullResponse is first, so a lookup that got no answer reads as it.
    /// </summary>
    public enum EmailStatus
    {
        NullResponse,
        NoNetwork,
        BadRequest,
        NotExist,
        NotExistConfirmed,
        NoAccount,
        NotRegister,
        Found,
        ExistNotConfirmed,
        ExistConfirmedNotPwd,
        ExistWithoutPass,
        PasswordMissing,
        ExpiredRequestPasswordReset,
        ExistConfirmedFacebook,
        ExistConfirmedGoogle,
        HasFacebookAccount,
        HasGmailAccount,
        AppPurchasedAndSignedIn,
        AppPurchasedNotSignedIn,
        Mac_Purchased_NotRegister,
        Boom_AA_Purchased,
        Boom_Trial_NotPurchased
    }

    /// <summary>
    /// The licence server's answer to a key registration. NullResponse is first, so an answer
    /// without a status never reads as Ok.
    /// </summary>
    public enum RegisterKeyStatus
    {
        NullResponse,
        Ok,
        Success,
        BadRequest,
        NoAccount,
        Blocked,
        BlockedOverdraft,
        Overdraft,
        Refunded,
        ServerError
    }

    /// <summary>
    /// The login answer's status; an answer without one is not ValidationSucceed.
    /// </summary>
    public enum LoginStatusCode
    {
        ValidationSucceed = 1
    }

    public enum SocialMediaType
    {
        Facebook,
        GOOGLE
    }

    /// <summary>
    /// Values of a purchase's status (Boom3D.Purchase.Status).
    /// </summary>
    public static class PurchaseStatus
    {
        public const int Unknown = 0;
        public const int Refunded = 2;
    }

    /// <summary>
    /// An account service answer that carries a status code (login, key registration).
    /// </summary>
    public class AccountResponse<TStatus> where TStatus : struct, System.Enum
    {
        public AccountResponse(TStatus statusCode, string reason)
        {
            StatusCode = statusCode;
            Reason = reason;
        }

        public TStatus StatusCode { get; }

        public string Reason { get; }
    }
}
