/*
 * Declares what the app needs of an account: the signed-in user and licence as read-only
 * properties, a sign-in event, and asynchronous calls for checking an email, signing in or up,
 * password recovery, logout, purchase state, key registration and trials. ISocialAccount repeats
 * just the two social sign-ins.
 */
using Boom3D.Store;
using Foundation.AccountApi;
using Foundation.Common;
using Google.Apis.Auth.OAuth2;

namespace Boom3D
{
    /// <summary>
    /// The signed-in user and the account calls (implemented by Store.BaseUserAccount).
    /// </summary>
    public interface IUserAccount
    {
        LicenseInfo License { get; }

        IUser User { get; }

        /// <summary>
        /// Carries no arguments, so a handler that needs the new account reads User or License.
        /// </summary>
        event Action LoginSuccess;

        Task<EmailStatus> CheckAccount(string email);

        Task<Result> Login(string email, string password);

        Task<Result> SignUp(string email, string password, string name);

        Task<Result> ForgotPassword(string email);

        Task<Result> ResendVerificationEmail(string email);

        Task<Result> FacebookLogin();

        Task<Result> GoogleLogin(UserCredential userCredential);

        Task<Result> Logout();

        Task<PurchaseState> GetPurchaseState();

        Task<bool> UpdateUserAsync();

        Task<RegisterKeyStatus> RegisterKey(string email, string key);

        Task<T> AquireTrial<T>(string email = "", string key = "");

        Task<T> GetTrialStatus<T>(string emailId = "", string key = "");
    }

    /// <summary>
    /// Sign-in through a social account (implemented by Store.BaseUserAccount).
    /// </summary>
    public interface ISocialAccount
    {
        Task<Result> FacebookLogin();

        Task<Result> GoogleLogin(UserCredential userCredential);
    }
}
