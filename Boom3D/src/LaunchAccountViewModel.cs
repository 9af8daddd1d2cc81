/*
 * Builds the sign-up screen message from the remaining trial days and exposes the settings it was
 * given.
 */
using Foundation.Core;
using Loc;

namespace Boom3D
{
    public class LaunchAccountViewModel : ViewModelBase
    {
        readonly IStore store;

        public LaunchAccountViewModel(IStore store, Settings settings)
        {
            this.store = store;
            this.Settings = settings;
        }

        public string FirstScreenMessage
        {
            get
            {
                // The first run counts one extra day: DaysUsed 0 on the first run gives 31, and
                // DaysUsed 12 later gives 18; nothing clamps the result at zero.
                var daysLeft = (Settings.IsFirstRun ? 31 : 30) - store.License.DaysUsed;
                return string.Format(LocStrings.SignUpMessageText, daysLeft);
            }
        }
        public Settings Settings
        {
            get;
        }
    }
}
