using System;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Interop;
using Boom3D.Helpers;
using CommunityToolkit.Mvvm.Input;
using Loc;
using Windows.Services.Store;
using WinRT.Interop;

namespace Boom3D
{
    public partial class FeedbackViewModel : ViewModelBase
    {
        private readonly IFeedbackManager _feedbackManager;

        #region Properties

        private string _FeedbackDesc;
        private string _FeedbackEmail;
        private bool isFeedbackPopupOpen;
        private bool isFeedbackPanelVisibile;
        private bool isFeedbackSuccess;
        private bool isRatePanelVisible;
        private bool isFeedbackButtonEnabled;
        private string feedbackResponse;

        /// <summary>
        /// Popup, feedback panel, success panel and rate panel visibility are toggled together by
        /// the commands below.
        /// </summary>
        public bool IsFeedbackPopupOpen
        {
            get => isFeedbackPopupOpen; set
            {
                if (isFeedbackPopupOpen != value)
                {
                    isFeedbackPopupOpen = value;
                    OnPropertyChanged(nameof(IsFeedbackPopupOpen));
                }
                // Runs even when the value did not change, so closing always clears all three
                // panels.
                if (value==false)
                {
                    IsFeedbackPanelVisibile = false;
                    IsFeedbackSuccess = false;
                    IsRatePanelVisible = false;
                }
            }
        }

        /// <summary>
        /// Every edit of email or description re-runs CheckFeedbackFields to enable or disable the
        /// send button.
        /// </summary>
        public string FeedbackEmail { get => _FeedbackEmail; set { _FeedbackEmail = value; OnPropertyChanged(nameof(FeedbackEmail)); CheckFeedbackFields(); } }

        public string FeedbackDesc { get => _FeedbackDesc; set { _FeedbackDesc = value; OnPropertyChanged(nameof(FeedbackDesc)); CheckFeedbackFields(); } }

        private void CheckFeedbackFields()
        {
            // A description of only spaces passes this check. Only null or empty text disables the
            // button.
            if (LibraryHelper.IsValidEmail(FeedbackEmail) && !string.IsNullOrEmpty(FeedbackDesc))
                IsFeedbackButtonEnabled = true;
            else
                IsFeedbackButtonEnabled = false;
        }

        public bool IsFeedbackPanelVisibile { get => isFeedbackPanelVisibile; set { isFeedbackPanelVisibile = value; OnPropertyChanged(nameof(IsFeedbackPanelVisibile)); } }

        public bool IsFeedbackSuccess { get => isFeedbackSuccess; set { isFeedbackSuccess = value; OnPropertyChanged(nameof(IsFeedbackSuccess)); } }

        public bool IsRatePanelVisible { get => isRatePanelVisible; set { isRatePanelVisible = value; OnPropertyChanged(nameof(IsRatePanelVisible)); } }

        public bool IsFeedbackButtonEnabled { get => isFeedbackButtonEnabled; set { isFeedbackButtonEnabled = value; OnPropertyChanged(nameof(IsFeedbackButtonEnabled)); } }

        public string FeedbackResponse { get => feedbackResponse; set { feedbackResponse = value; OnPropertyChanged(nameof(FeedbackResponse)); } }

        public string FeedbackBtnContent { get => feedbackBtnContent; set { feedbackBtnContent = value; OnPropertyChanged(nameof(FeedbackBtnContent)); } }

        /// <summary>
        /// The button starts with the Send label, and SendFeedback restores it on every path.
        /// </summary>
        private string feedbackBtnContent = LocStrings.SendText;

        #endregion

        public FeedbackViewModel(IFeedbackManager feedbackManager)
        {
            _feedbackManager = feedbackManager;
        }

        [RelayCommand]
        private async Task SendFeedback()
        {
            // Clears the last error before a new attempt so a stale message is not shown.
            FeedbackResponse = "";
            if (LibraryHelper.IsInternetAvailable())
            {
                // Checked again because the command can run without the button's enabled state
                // being consulted.
                if (LibraryHelper.IsValidEmail(FeedbackEmail) && !string.IsNullOrEmpty(FeedbackDesc))
                {
                    FeedbackBtnContent = LocStrings.SendingText;
                    // Disabled during the await to prevent a second submission while the first is
                    // in flight.
                    IsFeedbackButtonEnabled = false;
                    var feedback = new FeedbackModel
                    {
                        Email = FeedbackEmail,
                        Description = FeedbackDesc,
                        DeviceInfo = Base64DeviceInfoForTechSupport
                    };
                    var result = await _feedbackManager.SendFeedback(feedback);

                    if (result == FeedbackStatus.Success)
                    {
                        IsFeedbackSuccess = true;
                        IsFeedbackPanelVisibile = false;
                        // Clearing the description runs CheckFeedbackFields, which disables the
                        // button until new text is typed.
                        FeedbackDesc = "";
						FeedbackResponse = "";
                    }
                    else
                    {
                        // Any result other than InvalidEmail shows the generic error message.
                        FeedbackResponse = result == FeedbackStatus.InvalidEmail ? LocStrings.InvalidEmailTitle : LocStrings.NullResponseErrorMessage;
                    }
                }
                // Runs after every online attempt, including invalid input and success, so the
                // button ends up enabled whatever CheckFeedbackFields set.
                IsFeedbackButtonEnabled = true;
            }
            else
            {
                LibraryHelper.InternetUnavailable();
            }
            // Restores the Send label on both the online and offline paths.
            FeedbackBtnContent = LocStrings.SendText;
        }

        [RelayCommand]
        private void RatePanel()
        {
            IsRatePanelVisible = !IsRatePanelVisible;
        }

        [RelayCommand]
        private async Task Rate()
        {
            var storeContext = StoreContext.GetDefault();

            // Get the Window Handle
            var hwnd = new WindowInteropHelper(System.Windows.Application.Current.MainWindow).Handle;

            // Initialize the StoreContext with the main window handle
            InitializeWithWindow.Initialize(storeContext, hwnd);

            var result = await storeContext.RequestRateAndReviewAppAsync();
        }

        [RelayCommand]
        private void HideFeedback()
        {
            // The popup setter below resets the success flag to false anyway, so the final state
            // is always closed.
            IsFeedbackSuccess = !IsFeedbackSuccess;
            IsFeedbackPopupOpen = false;
        }

        [RelayCommand]
        private void SadFeedback()
        {
            FeedbackResponse = "";
            // The panel is toggled before the popup, so on close the popup setter's reset has the
            // last word.
            IsFeedbackPanelVisibile = !IsFeedbackPanelVisibile;
            IsFeedbackPopupOpen = !IsFeedbackPopupOpen;
         }

        [RelayCommand]
        private void Feedback()
        {
            IsFeedbackPopupOpen = !IsFeedbackPopupOpen;
            // The form shows with every opening; on closing, the popup setter has hidden it.
            IsFeedbackPanelVisibile = IsFeedbackPopupOpen;
        }
    }
}
