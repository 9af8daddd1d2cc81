/*
 * Wraps each WebStoreServices account call in a Result, so callers test IsSuccess instead of
 * inspecting raw replies. Most calls count a reply as accepted only when its Status is "1" and
 * turn anything else into a failure carrying the reply's code, or NoReply when there is none.
 * LoginAsync and SocialAuthAsync store the returned id and session in Settings.Default.UserInfo
 * through KeepSession. UnregisterKeyAsync reads that saved info back, so it depends on an earlier
 * sign-in having stored it.
 */
using Boom3D;
using Boom3D.Store;
using Foundation.AccountApi;
using Foundation.Common;

namespace Foundation.Core.Services
{
    /// <summary>
    /// The account calls (implemented by UserService).
    /// </summary>
    public interface IUserService
    {
        Task<Result<IUser>> GetUserProfileAsync();
        Task<Result<AccountResponse<LoginStatusCode>>> LoginAsync(string email, string password);
        Task<Result> SignUpAsync(string email, string password, string name, string redirectUri);
        Task<Result<IUserRequestResult>> SocialAuthAsync(SocialUser user);
        Task<Result> LogoutAsync();
        Task<Result<EmailStatus>> GetEmailInfoAsync(string email);
        Task<Result> ResendEmailAsync(string email);
        Task<Result> ResetPasswordAsync(string email);
        Task<Result<AccountResponse<RegisterKeyStatus>>> RegisterKeyAsync(string email, string key);
        Task<Result> UnregisterKeyAsync();
    }

    /// <summary>
    /// The account service's calls (made by Boom3D.Store.WebStoreServices) as results. The service
    /// answers status "1" when it accepts a request; a refusal carries its error code (e.g. 1004
    /// wrong password), and no answer at all gives code NoReply.
    /// </summary>
    public class UserService : IUserService
    {
        public const int NoReply = 0;

        private readonly WebStoreServices _webStoreServices;

        public UserService(WebStoreServices webStoreServices) => _webStoreServices = webStoreServices;

        public async Task<Result<IUser>> GetUserProfileAsync()
        {
            var user = await _webStoreServices.GetUserProfile();
            // A profile with no user id counts as a failure. Its code comes from the reply only
            // when the reply is a User; a null reply or any other implementation gives NoReply.
            return string.IsNullOrEmpty(user?.UserId)
                ? Result<IUser>.Failure((user as User)?.Code ?? NoReply, "no profile")
                : Result<IUser>.Success(user);
        }

        public async Task<Result<AccountResponse<LoginStatusCode>>> LoginAsync(string email, string password)
        {
            var reply = await _webStoreServices.Login(email, password);
            // A null reply fails Accepted and Code gives NoReply, and reply?.Reason keeps that
            // case from throwing.
            if (!Accepted(reply))
                return Result<AccountResponse<LoginStatusCode>>.Failure(Code(reply), reply?.Reason);

            // The session is stored before returning, so calls made right after the login already
            // see it.
            KeepSession(reply);
            // A missing or unparsable status code string becomes LoginStatusCode's default value
            // rather than a failure.
            return Result<AccountResponse<LoginStatusCode>>.Success(new AccountResponse<LoginStatusCode>(Status<LoginStatusCode>(reply), reply.Reason));
        }

        public async Task<Result> SignUpAsync(string email, string password, string name, string redirectUri) =>
            ToResult(await _webStoreServices.Register(email, password, name, redirectUri));

        public async Task<Result<IUserRequestResult>> SocialAuthAsync(SocialUser user)
        {
            // This check must come before user.SocialMediaType is read, which would otherwise
            // throw on null.
            if (user == null)
                return Result<IUserRequestResult>.Failure(NoReply, "no social user");

            // The platform is sent as the lowercased name of the enum member.
            var reply = await _webStoreServices.PostSocialLogin(user, user.SocialMediaType.ToString().ToLowerInvariant());
            if (!Accepted(reply))
                return Result<IUserRequestResult>.Failure(Code(reply), reply?.Reason);

            KeepSession(reply);
            return Result<IUserRequestResult>.Success(reply);
        }

        public async Task<Result> LogoutAsync() => ToResult(await _webStoreServices.Logout());

        public async Task<Result<EmailStatus>> GetEmailInfoAsync(string email)
        {
            var info = await _webStoreServices.CheckBoomAccount(email);
            // Any reply counts as success, whatever its status; only a null reply fails.
            return info == null ? Result<EmailStatus>.Failure(NoReply, "no reply") : Result<EmailStatus>.Success(info.Status);
        }

        public async Task<Result> ResendEmailAsync(string email)
        {
            var reply = await _webStoreServices.ResendEmail(email);
            // Unlike the other calls, this one judges success by Code being 0, not by Status being
            // "1".
            return reply == null || reply.Code != 0 ? Result.Failure(reply?.Code ?? NoReply) : Result.Success();
        }

        /// <summary>
        /// The service's reason text is all the call returns; it carries one only when the mail is
        /// sent, none means a refusal or no answer.
        /// </summary>
        public async Task<Result> ResetPasswordAsync(string email) =>
            string.IsNullOrEmpty(await _webStoreServices.ForgotPassword(email)) ? Result.Failure(NoReply) : Result.Success();

        /// <summary>
        /// Succeeds whenever the service answers; its verdict is the status code (NullResponse
        /// when there was no answer).
        /// </summary>
        public async Task<Result<AccountResponse<RegisterKeyStatus>>> RegisterKeyAsync(string email, string key)
        {
            var reply = await _webStoreServices.UnlockWithKey(email, key);
            // The call never fails: a null reply parses to the default status, with a null reason.
            return Result<AccountResponse<RegisterKeyStatus>>.Success(new AccountResponse<RegisterKeyStatus>(Status<RegisterKeyStatus>(reply), reply?.Reason));
        }

        public async Task<Result> UnregisterKeyAsync()
        {
            var user = Settings.Default.UserInfo;
            // Email, key, id and session all come from the saved user info, so the values stored
            // by KeepSession are the ones sent.
            return ToResult(await _webStoreServices.Unregister(user.EmailId, user.RegistrationKey, user.UserId, user.SessionId));
        }

        private static bool Accepted(IUserRequestResult reply) => reply?.Status == "1";

        /// <summary>
        /// Only a UserRequestResult carries a code, so any other implementation maps to NoReply.
        /// </summary>
        private static int Code(IUserRequestResult reply) => (reply as UserRequestResult)?.Code ?? NoReply;

        private static Result ToResult(IUserRequestResult reply) => Accepted(reply) ? Result.Success() : Result.Failure(Code(reply), reply?.Reason);

        /// <summary>
        /// Enum.TryParse takes a member name or a numeric string; a null or unknown string makes it
        /// return false, which gives default(TStatus).
        /// </summary>
        private static TStatus Status<TStatus>(IUserRequestResult reply) where TStatus : struct, Enum =>
            Enum.TryParse((reply as UserRequestResult)?.StatusCode, out TStatus status) ? status : default;

        /// <summary>
        /// The signed-in user's id and session, which the profile and logout calls send.
        /// </summary>
        private static void KeepSession(IUserRequestResult reply)
        {
            // The id and session are stored only as a pair. A reply that has just one of them
            // leaves the saved pair untouched, so the two never come from different replies.
            if (!string.IsNullOrEmpty(reply.UserId) && !string.IsNullOrEmpty(reply.Session))
            {
                Settings.Default.UserInfo.UserId = reply.UserId;
                Settings.Default.UserInfo.SessionId = reply.Session;
            }
        }
    }
}
