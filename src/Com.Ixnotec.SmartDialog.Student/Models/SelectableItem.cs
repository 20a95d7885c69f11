/*
 * Observable option with a label, data and a selection flag. Id is a plain property and raises no
 * change notification.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace Com.Ixnotec.SmartDialog.Student.Models
{
  public partial class SelectableItem : ObservableObject
  {
    public int Id { get; set; }

    [ObservableProperty]
    private string label;

    [ObservableProperty]
    private string data;

    [ObservableProperty]
    private bool isSelected;
  }
}
