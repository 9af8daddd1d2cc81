/*
 * Keeps trial and purchase state as named values in a UserRegistryPropertyStore, and derives
 * expiry flags and day counts from them. Each property reads the store on every access and passes
 * a fallback value to Get. Aquire stamps the acquisition date once. ExpiryDate falls back to that
 * date, and the expiry checks and day counts compare it with DateTime.Now. IsLoggedIn comes from
 * Settings.Default.UserInfo, and it switches the calculations from acquisition-based to
 * join-based.
 */
using Foundation.Core;
using System;
using System.Windows;

namespace Boom3D
{
    public class LicenseInfo : NotifyPropertyChanged
    {
        private readonly UserRegistryPropertyStore registryPropertyStore = new UserRegistryPropertyStore();

        public LicenseInfo()
        {
        }

        /// <summary>
        /// A default DateTime stands for "not acquired", so the license becomes active as soon as
        /// any acquisition date is stored.
        /// </summary>
        public bool IsActive => AquisitionDateTime != default;

        public int DefaultTrialDays
        {
            get => registryPropertyStore.Get("DTD", 0);
            set => registryPropertyStore.Set("DTD", value);
        }
        public int ExtendTrialDays
        {
            get => registryPropertyStore.Get("ETD", 0);
            set => registryPropertyStore.Set("ETD", value);
        }
        public DateTime AquisitionDateTime
        {
            get => registryPropertyStore.Get("ID", default(DateTime).Date);
            private set => registryPropertyStore.Set("ID", value);
        }
        /// <summary>
        /// Writes only while inactive, so repeated calls keep the first date. Omitting the argument
        /// stamps the current time.
        /// </summary>
        internal void Aquire(DateTime dateTime = default)
        {
            if (!IsActive)
            {
                AquisitionDateTime = dateTime == default ? DateTime.Now : dateTime;
            }
        }
        /// <summary>
        /// ExpiryDate's fallback is derived from AquisitionDateTime, so its change is raised
        /// explicitly here.
        /// </summary>
        internal void Reset()
        {
            AquisitionDateTime = default;
            OnPropertyChanged(nameof(ExpiryDate));
        }

        public DateTime ExpiryDate
        {
            // With no stored expiry, AddDays(0) makes the expiry equal to the acquisition date, so
            // the trial counts as already ended.
            get => registryPropertyStore.Get("ED", AquisitionDateTime.AddDays(0));
            set => registryPropertyStore.Set("ED", value);
        }
        public DateTime InstallDateTime
        {
            get => registryPropertyStore.Get("InstallDateTime", default(DateTime));
            set => registryPropertyStore.Set("InstallDateTime", value);
        }
        public DateTime PreviousDate
        {
            // Without a stored value, this is the day before the install date.
            get => registryPropertyStore.Get("PD", InstallDateTime.Date.AddDays(-1));
            set => registryPropertyStore.Set("PD", value);
        }
        public DateTime JoinedDate
        {
            get => registryPropertyStore.Get("JD", default(DateTime));
            set => registryPropertyStore.Set("JD", value);
        }
        public bool IsPurchased
        {
            get => registryPropertyStore.Get("IP", false);
            set => registryPropertyStore.Set("IP", value);
        }
        public bool HasJoined => JoinedDate != default(DateTime);
        public int TotalTrialDays
        {
            get
            {
                // For example, a logged-out user whose expiry is 14 days after acquisition gets
                // 14. A negative span is clamped to 0.
                int days = !IsLoggedIn ? Convert.ToInt32((ExpiryDate - AquisitionDateTime).TotalDays) : Convert.ToInt32((ExpiryDate - JoinedDate).TotalDays);
                if (days < 0) return 0;
                return days;
            }
        }

        /// <summary>
        /// Either condition expires the trial. With DefaultTrialDays 7 and acquisition 8 days ago,
        /// the trial is expired even if ExpiryDate is later.
        /// </summary>
        public bool IsDefaultTrialExpired => ExpiryDate < DateTime.Now || AquisitionDateTime.AddDays(DefaultTrialDays) < DateTime.Now;
        public bool IsExtendedTrialExpired => IsLoggedIn && ExpiryDate < DateTime.Now && JoinedDate.AddDays(TotalTrialDays) < DateTime.Now && !IsPurchased;
        /// <summary>
        /// Logged in and joined, with DefaultTrialDays 14, ExtendTrialDays 7 and TrialDays 10:
        /// 14+7-10+1 = 12. Not joined, with TrialDays 10.5: 14-10.5+1 = 4.5, which Convert.ToInt32
        /// rounds to even, giving 4.
        /// </summary>
        public int DaysUsed => Convert.ToInt32((HasJoined && IsLoggedIn ? DefaultTrialDays + ExtendTrialDays - TrialDays : DefaultTrialDays - TrialDays) + 1);
        /// <summary>
        /// Logged-out users are judged only by the default trial, and logged-in users only by the
        /// extended one.
        /// </summary>
        public bool IsExpired => (!IsLoggedIn && IsDefaultTrialExpired) || IsExtendedTrialExpired;
        /// <summary>
        /// Fractional, and equal to 1 at the moment of acquisition.
        /// </summary>
        public double CurrentLaunchDay => DateTime.Now.Subtract(AquisitionDateTime).TotalDays + 1;

        public bool IsLoggedIn
        {
            get => Settings.Default.UserInfo.IsLoggedIn;
            set => Settings.Default.UserInfo.IsLoggedIn = value;
        }

        public double TrialDays
        {
            get
            {
                // Rounds to one decimal through a current-culture string round trip, for example
                // 3.46 gives "3.5" and then 3.5. Past expiry, the result is clamped to 0.
                var days = Convert.ToDouble((ExpiryDate - DateTime.Now).TotalDays.ToString("0.#"));
                if (days < 0) return 0;
                return days;
            }
        }
    }
}
