/*
 * Code-behind for a recharge screen that passes the chosen goods item to the view model for
 * pricing, sends back presses to its close command, and lets the user dismiss an advert.
 */
using CommunityToolkit.Maui.Converters;
using Com.Ixnotec.SmartDialog.Student.Controls;
using Com.Ixnotec.SmartDialog.Student.Models;
using Com.Ixnotec.SmartDialog.Student.Utils;
using Com.Ixnotec.SmartDialog.Student.ViewModels;

namespace Com.Ixnotec.SmartDialog.Student.Views;

public partial class RechargePage : BasePage<RechargeViewModel>
{
	public RechargePage()
	{
		InitializeComponent();
		// The first row takes the device's safe top margin.
		rowDefinition1.Height = CommonUtils.SafeTopMargin;
	}
    private void RadioButton_CheckedChanged(object sender, CheckedChangedEventArgs e)
    {
        var radioButton = sender as RadioButton;
        // Unchecking shows the sibling stepper's first border, hides its second, and skips
        // pricing.
        if (!radioButton.IsChecked)
        {
            var stepper = ((radioButton.Parent as Grid).Children.FirstOrDefault(x => x.GetType() == typeof(CustomStepper)));
            if (stepper != null)
            {
                (((stepper as CustomStepper).Children[0] as RichBorder)).IsVisible = true;
                (((stepper as CustomStepper).Children[1] as RichBorder)).IsVisible = false;
            }
            return;
        }
        ViewModel.SelectedItem = (sender as RadioButton).BindingContext as GoodsItem;
        ViewModel.GetRechargePrice();
    }
    protected override bool OnBackButtonPressed()
    {
        if (ViewModel != null)
        {
           ViewModel.CloseCommand.Execute(null);
            // Returning true consumes the back press so the platform does not pop the page itself.
            return true;
        }
        return base.OnBackButtonPressed();
    }
    private void CloseAdver_Tapped(object sender, TappedEventArgs e)
    {
        _container.Remove(adverPosition);
    }
}
