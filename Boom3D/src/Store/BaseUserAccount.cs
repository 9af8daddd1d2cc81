/*
 * Base class for user accounts. It owns a LicenseInfo and works out the purchase state and trial
 * expiry from the signed-in user. Login, sign-up, key registration and trial calls are virtual,
 * and their base versions throw NotImplementedException. GetPurchaseState maps the user's
 * purchases to a PurchaseState and updates License.IsPurchased along the way. The protected
 * helpers TryExtendTrial, GetExtendedTrialDays and ResetUserToDefault adjust the license's trial
 * dates for subclasses, and the reset also clears the stored user settings.
 */
using Foundation.AccountApi;
using Foundation.Common;
using Foundation.Core;
using Google.Apis.Auth.OAuth2;

namespace Boom3D.Store;

public abstract class BaseUserAccount : NotifyPropertyChanged, IUserAccount, ISocialAccount
{
    /// <summary>
    /// Trial License info
    /// </summary>
    public LicenseInfo License { get; }

    public BaseUserAccount()
    {
        // Each account creates its own LicenseInfo, and stores built from this account read it
        // through userAccount.License.
        License = new LicenseInfo();
    }
    /// <summary>
    /// User account info
    /// </summary>
    public IUser? User { get; internal set; }
    public virtual event Action? LoginSuccess;
    public virtual Task<EmailStatus> CheckAccount(string email)
    {
        throw new NotImplementedException();
    }
    public virtual Task<Result> FacebookLogin()
    {
        throw new NotImplementedException();
    }
    public virtual Task<Result> ForgotPassword(string email)
    {
        throw new NotImplementedException();
    }

    /// <summary>
    /// This will corelate the stored user(installed product) profile with latest user(logged in) profile.
    /// </summary>
    public virtual Task<PurchaseState> GetPurchaseState()
    {
        // The checks run in order on a worker task, and each one returns as soon as it matches. A
        // missing user returns Error and leaves IsPurchased unchanged.
        return Task.Run(() =>
        {
            if (User == null)
            {
                return PurchaseState.Error;
            }

            if (User.Purchases == null
                || !User.Purchases.Any())
            {
                License.IsPurchased = false;
                return PurchaseState.NotPurchased;
            }

            // Any active purchase counts as Purchased, whatever its product id.
            if (User?.ActivePurchase != null)
            {
                License.IsPurchased = true;
                return PurchaseState.Purchased;
            }

            // Only purchases for the two listed product ids with a known status are considered. If
            // more than one matches, SingleOrDefault throws, and the returned task faults.
            if (User.Purchases?.Where(p => p.AppProductId == "com.jalnoza.boom3dwindweb" || p.AppProductId == "com.jalnoza.boom3dwindkey")?
                                .SingleOrDefault(p => p.Status != PurchaseStatus.Unknown) is Purchase purchase)
            {
                if (purchase.Status == PurchaseStatus.Refunded)
                {
                    License.IsPurchased = false;
                    return PurchaseState.Refund;
                }
                else if (purchase.Overdraft)
                {
                    License.IsPurchased = false;
                    return PurchaseState.Overdraft;
                }
            }
            // A matching purchase that is neither refunded nor overdrawn, or no match at all, ends
            // here as Error.
            License.IsPurchased = false;
            return PurchaseState.Error;
        });
    }

    public virtual Task<bool> UpdateUserAsync()
    {
        throw new NotImplementedException();
    }

    public virtual Task<Result> GoogleLogin(UserCredential userCredential)
    {
        throw new NotImplementedException();
    }
    public virtual Task<Result> Login(string email, string password)
    {
        throw new NotImplementedException();
    }
    public virtual Task<RegisterKeyStatus> RegisterKey(string email, string key)
    {
        throw new NotImplementedException();
    }
    public virtual Task<Result> Logout()
    {
        throw new NotImplementedException();
    }
    public virtual Task<Result> ResendVerificationEmail(string email)
    {
        throw new NotImplementedException();
    }
    public virtual Task<Result> SignUp(string email, string password, string name)
    {
        throw new NotImplementedException();
    }
    protected void TryExtendTrial()
    {
        var extraDays = GetExtendedTrialDays();

        // The first join starts the trial from now: for example, with 14 extra days the expiry is
        // set 14 days after JoinedDate. An account that has joined and is logged in keeps its
        // current expiry.
        if (!License.HasJoined)
        {
            License.JoinedDate = DateTime.Now;
            License.ExpiryDate = License.JoinedDate.AddDays(extraDays);
        }
        else if (License.HasJoined && !License.IsLoggedIn)
        {
            // If the user joined within 15 days of acquiring the app, days already used are added
            // back. For example, with 14 extra days and DaysUsed 3, the expiry is JoinedDate plus
            // 16 days; a later join gives JoinedDate plus 14.
            License.ExpiryDate = License.JoinedDate.Date < License.AquisitionDateTime.Date.AddDays(15) ?
                License.JoinedDate.AddDays(extraDays + License.DaysUsed - 1) : License.JoinedDate.AddDays(extraDays);
        }
    }

    protected double GetExtendedTrialDays()
    {
        double extraDays = License.ExtendTrialDays;

        // The standard trial days are added only while the default trial is still running and the
        // user is not logged in. For example, ExtendTrialDays 7 and TrialDays 7 give 14, but only
        // 7 once the default trial has expired.
        if (!License.IsDefaultTrialExpired && !License.IsLoggedIn)
        {
            extraDays += License.TrialDays;
        }
        return extraDays;
    }

    /// <summary>
    /// The expiry is reset to the default trial counted from the acquisition time, and the stored
    /// user info is cleared and saved so it is not loaded again.
    /// </summary>
    protected void ResetUserToDefault()
    {
        User = null;
        License.IsPurchased = false;
        License.ExpiryDate = License.AquisitionDateTime.AddDays(License.DefaultTrialDays);

        Settings.Default.UserInfo.Reset();
        Settings.Default.Save();

        // An empty property name tells bindings that every property may have changed.
        OnPropertyChanged(string.Empty);
    }

    public virtual Task<T> AquireTrial<T>(string email = "", string key = "")
    {
        throw new NotImplementedException();
    }

    public virtual Task<T> GetTrialStatus<T>(string emailId = "", string key = "")
    {
        throw new NotImplementedException();
    }
}
