/*
 * Turns an AccountPage value into a newly built page for binding-driven navigation, returning null
 * for Null or any unlisted value; converting back is not supported.
 */
using System;
using System.Windows;

namespace Boom3D.Converters
{
    public class AccountPageConverter : System.Windows.Data.IValueConverter
    {
        /// <summary>
        /// Shared instance, so callers need not create their own converter.
        /// </summary>
        public static AccountPageConverter Instance = new AccountPageConverter();

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // This is an unboxing cast, so a value that is not an AccountPage throws. Each call
            // builds a new page, so no page state carries over between conversions. The three
            // Check values share one page type, which is told apart by the value passed to it.
            switch ((AccountPage)value)
            {
                case AccountPage.LaunchAccount: return new Pages.LaunchAccountPage();
                case AccountPage.Login: return new Pages.LoginPage("", "");
                case AccountPage.SignUp: return new Pages.SignupPage("", "");
                case AccountPage.Social: return new Pages.SocialLoginPage(AccountType.Default);
                case AccountPage.License: return new Pages.LicenseRegistrationPage();
                case AccountPage.CheckLogin: return new Pages.CheckAccountPage(AccountPage.CheckLogin);
                case AccountPage.CheckSignup: return new Pages.CheckAccountPage(AccountPage.CheckSignup);
                case AccountPage.CheckUnlock: return new Pages.CheckAccountPage(AccountPage.CheckUnlock);
                case AccountPage.ConfirmEmail: return new Pages.ConfirmEmailPage("");
                case AccountPage.ForgotPassword: return new Pages.ForgotPasswordPage("");
                case AccountPage.Null:
                default:
                    return null;
            }
            
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) => throw new NotSupportedException();
    }
}
