/*
 * Hosts the AI dialog screen and keeps its visuals in step with the view model. When the view
 * model is attached, the page gives it a scroll callback, subscribes to its property changes and
 * places its player in the layout. Property changes then drive editor focus, the next-line hint
 * animation and the tag area height. Pressing back unsubscribes and hands closing to the view
 * model.
 */
using System.ComponentModel;
using Com.Ixnotec.Ai.TalkEasy.Controls;
using Com.Ixnotec.Ai.TalkEasy.Services;
using Com.Ixnotec.Ai.TalkEasy.ViewModels;
using CommunityToolkit.Maui.Core.Platform;

namespace Com.Ixnotec.Ai.TalkEasy.Views;

[NavigationPagePresentation]
public partial class AiDialogPage : BasePage<AiDialogViewModel>
{
    public static double TagWidth { get; private set; }

    public static double TagContainerHeight => new OnIdiom<double> { Default = 60, Tablet = 75 };

    static AiDialogPage()
    {
        var displayInfo = DeviceDisplay.Current.MainDisplayInfo;
        // Converts pixels to device-independent units, takes off 24 units of margin and splits the
        // rest into six columns; for example, 1080 px at density 3 gives (360 - 24) / 6 = 56.
        var width = (displayInfo.Width / displayInfo.Density - 24) / 6;
        var heightRequest = TagContainerHeight - 6;
        var tagRatio = 78.0 / 149.0;
        // Tags keep a 78:149 height-to-width ratio, so the width shrinks only when that height
        // would exceed the row height minus 6. On a phone, 56 × 0.52 ≈ 29 is below 54, so 56 is
        // kept.
        TagWidth = width * tagRatio > heightRequest ? heightRequest / tagRatio : width;
    }

    public AiDialogPage()
    {
        InitializeComponent();
    }

    protected override bool OnBackButtonPressed()
    {
        if (ViewModel is not null)
        {
            // Unsubscribes before closing so later changes no longer touch this page; returning
            // true stops the default back navigation.
            ViewModel.PropertyChanged -= ViewModel_PropertyChanged;
            ViewModel.CloseCommand.Execute(null);
            return true;
        }
        else
        {
            return base.OnBackButtonPressed();
        }
    }

    protected override void OnViewModelSet()
    {
        base.OnViewModelSet();
        if (ViewModel is not null)
        {
            ViewModel.ScrollList = ScrollToRowIndex;
            ViewModel.PropertyChanged += ViewModel_PropertyChanged;

            container.Add(ViewModel.MauiPlayer, 0, 4);
        }
    }

    private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(AiDialogViewModel.IsEditing))
        {
            if (ViewModel.IsEditing)
            {
                //开始编辑后聚焦到编辑器
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    _editor.Focus();
                    _editor.CursorPosition = ViewModel.EditingContent.Length;
                });
            }
        }
        else if (e.PropertyName == nameof(AiDialogViewModel.RoleNextLine))
        {
            if (!string.IsNullOrEmpty(ViewModel.RoleNextLine))
            {
                //下一句提示符的动画
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    _nextLine.TranslationY = -50;
                    _nextLine.TranslateTo(0, 0, 250);
                });
            }
        }
        else if (e.PropertyName == nameof(AiDialogViewModel.TagList))
        {
            //根据场景标签数量调整容器高度
            if (ViewModel.TagList is not null)
            {
                // Lays the tags out five to a row; for example, 7 tags give 2 rows, which is 120
                // on a phone.
                tagContainer.HeightRequest = Math.Ceiling(ViewModel.TagList.Count / 5.0) * TagContainerHeight;
            }
        }
    }

    private void ScrollToRowIndex(object item, bool showAnimation)
    {
        if (item is not null)
        {
            //主线程才能生效
            MainThread.BeginInvokeOnMainThread(() =>
            {
                // The final message is centred, while any earlier item is only scrolled into view.
                _listView.ScrollTo(item, item == (object)ViewModel.Messages.Last() ? ScrollToPosition.Center : ScrollToPosition.MakeVisible, showAnimation);
            });
        }
    }

    private void EditComplete_Tapped(object sender, EventArgs e)
    {
        //点击编辑完成按钮时,如果软键盘显示则隐藏软键盘
        if (_editor.IsSoftKeyboardShowing())
        {
            _editor.HideKeyboardAsync(CancellationToken.None);
        }
    }
}
