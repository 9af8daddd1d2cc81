namespace Boom3D
{
    /// <summary>
    /// The account screens (Converters/AccountPageConverter maps each to its page).
    /// </summary>
    public enum AccountPage
    {
        Null,
        LaunchAccount,
        CheckLogin,
        CheckSignup,
        CheckUnlock,
        Login,
        SignUp,
        ConfirmEmail,
        ForgotPassword,
        Social,
        Unlock,
        License
    }

    public enum AccountType
    {
        Default,
        Google,
        Facebook
    }
}

namespace Boom3D.Store
{
    /// <summary>
    /// Error is first, so an unset state is never a purchase.
    /// </summary>
    public enum PurchaseState
    {
        Error,
        NotPurchased,
        Purchased,
        AlreadyPurchased,
        Refund,
        Overdraft,
        Blocked
    }

    /// <summary>
    /// The outcome of a store's start-up check (BaseStore.Init).
    /// </summary>
    public enum StoreInitState
    {
        Success,
        DateChanged,
        Exception
    }
}
