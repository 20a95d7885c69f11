using Com.Ixnotec.Ai.TalkEasy.Core;
using CommunityToolkit.Mvvm.ComponentModel;
using System;
using System.Threading.Tasks;

namespace Com.Ixnotec.Ai.TalkEasy.ViewModels
{
    public partial class MyPosterViewModel : BaseViewModel,IPopupViewModel
    {
        [ObservableProperty]
        private string qrCode;
        

        public Func<Task<bool>> RequestClose { get; set; }
        public MyPosterViewModel(INavigationService navigationService) : base(navigationService)
        {
            // The QR text is the signed-in account, read once at construction, so it does not
            // follow a later sign-in change.
            QrCode = Models.LoginInfo.Current.UserInfo.Account;
        }
    }
}
