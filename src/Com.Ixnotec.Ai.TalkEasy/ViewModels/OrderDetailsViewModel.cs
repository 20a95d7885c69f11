/*
 * Popup view model for showing an unpaid order's details. Prepare receives the order and stores it
 * in the observable DetailsInfo, so bound views show it. RequestClose is a public settable
 * delegate that is not assigned here.
 */
using Com.Ixnotec.Ai.TalkEasy.Core;
using Com.Ixnotec.Ai.TalkEasy.Models;
using CommunityToolkit.Mvvm.ComponentModel;
using System;
using System.Threading.Tasks;

namespace Com.Ixnotec.Ai.TalkEasy.ViewModels
{
    public partial class OrderDetailsViewModel : BaseViewModel<UnpaidOderInfo>, IPopupViewModel
    {
        [ObservableProperty]
        private UnpaidOderInfo detailsInfo;


        public Func<Task<bool>> RequestClose { get; set; }
        public OrderDetailsViewModel(INavigationService navigationService) : base(navigationService)
        {
        }
        public override void Prepare(UnpaidOderInfo parameter)
        {
            // Assigning through the generated property rather than the field raises change
            // notification, so bindings refresh.
            DetailsInfo = parameter;
        }
    }
}
