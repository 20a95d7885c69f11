/*
 * Popup view model that exposes the logged-in user's account string as QrCode, read once when the
 * view model is built.
 */
using Com.Ixnotec.SmartDialog.Student.Core;
using CommunityToolkit.Mvvm.ComponentModel;
using System;
using System.Threading.Tasks;

namespace Com.Ixnotec.SmartDialog.Student.ViewModels
{
    public partial class MyPosterViewModel : BaseViewModel,IPopupViewModel
    {
        [ObservableProperty]
        private string qrCode;
        

        public Func<Task<bool>> RequestClose { get; set; }
        public MyPosterViewModel(INavigationService navigationService) : base(navigationService)
        {
            // This reads the shared current login only in the constructor, so later account
            // changes do not reach this instance.
            QrCode = Models.LoginInfo.Current.UserInfo.Account;
        }
    }
}
