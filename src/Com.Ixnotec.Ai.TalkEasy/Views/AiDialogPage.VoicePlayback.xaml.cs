/*
 * Code-behind for the AI dialog page. It keeps the suggestion layout sized to FacContent's
 * measured height plus 20, recomputing this when the page appears, when the chat list loads and
 * when the chat template's binding context changes. It also handles taps that toggle voice
 * playback on a chat item. The tap handler clears any other playing item, starts text-to-speech
 * for the tapped one and resets its flags when playback ends.
 */
using Ixnotec.TalkEasy.ViewModels;
using Com.Ixnotec.Ai.TalkEasy.Services;
using Com.Ixnotec.Ai.TalkEasy.ViewModels;
using System;
using System.Linq;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Graphics;
using Com.Ixnotec.Ai.TalkEasy.Models;
using Microsoft.Maui.ApplicationModel;

namespace Com.Ixnotec.Ai.TalkEasy.Views;

[NavigationPagePresentation]
public partial class AiDialogPage :BasePage<AiDialogViewModel>
{
    public AiDialogPage()
	{
        InitializeComponent();
    }

    private void viewlist_ItemTapping(object sender, Syncfusion.Maui.ListView.ItemTappingEventArgs e)
    {
        
    }

   

    protected override void OnAppearing()
    {
        base.OnAppearing();
        // Subscribed on each appearance and removed in OnDisappearing, so repeated visits don't
        // stack handlers.
        chatListView.Loaded += ChatListView_Loaded;
        ChatDataTemplate.BindingContextChanged += OnChatContentBindingContextChanged;

        
        SuggestTaggletLayout.HeightRequest = NaturalContentHeight()+20;
      
    }

    


    protected override void OnDisappearing()
    {
        chatListView.Loaded -= ChatListView_Loaded;
        ChatDataTemplate.BindingContextChanged -= OnChatContentBindingContextChanged;
        base.OnDisappearing();
    }

    private void OnChatContentBindingContextChanged(object? sender, EventArgs e)
    {
        SuggestTaggletLayout.HeightRequest = NaturalContentHeight()+20;

    }

    private void ChatListView_Loaded(object? sender, Syncfusion.Maui.ListView.ListViewLoadedEventArgs e)
    {
        SuggestTaggletLayout.HeightRequest = NaturalContentHeight()+20;
    }

    public double NaturalContentHeight()
    {
      // Measuring at the current width with unbounded height yields the height the content wants,
      // not the height it has been given.
      return  FacContent.Measure(FacContent.Width, double.PositiveInfinity).Height;
    }

    private async void playvoice(object sender, TappedEventArgs e)
    {
        try
        {
            // The handler touches UI and item state, so an off-thread call re-runs itself on the
            // main thread and stops here.
            if (MainThread.IsMainThread == false)
            {
                await MainThread.InvokeOnMainThreadAsync(async () => { playvoice(sender, e); });
                return;
            }
            // 直接使用 TappedEventArgs 的 Parameter
            if (e.Parameter is not AIChatHistoryItem item)
            { 
                System.Diagnostics.Debug.WriteLine("播放语音：绑定上下文非AIChatHistoryItem类型");
                return;
            }

            // 1. 若当前点击的就是正在播放的，则停止播放
            if (item.IsPlayingVoice)
            {
                // A second tap on the item that is playing only clears its flag and starts nothing
                // new.
                item.IsPlayingVoice = false;
                return;
            }

            // 2. 若有其他播放中的item，先停止它
            var otherPlayingItems = ViewModel.ChatContent.Where(i => i.IsPlayingVoice && i != item).ToList();
            foreach (var otherItem in otherPlayingItems)
            {
                otherItem.IsPlayingVoice = false;
            }

            // 3. 播放当前item
            item.IsPlayingVoice = true;

            // 加载Gif动图到img控件
            try
            {
                var img = sender as Image;
                if (img != null)
                {
                    // The item's hash code goes into the query string, so different items request
                    // distinct image URIs.
                    var cacheKey = $"playing_{item.GetHashCode()}";
                    img.Source = ImageSource.FromUri(new Uri("http://cdn.media-host.example/img/playing.gif?"+cacheKey));
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine($"加载播放中Gif图片失败: {ex.Message}");
            }

            // The finally block resets both flags even when playback throws, leaving the item in a
            // non-playing state.
            try
            {
                // 播放语音
                await PlayVoiceWithTTSAsync(item.TextContent);
            }
            finally
            {
                // 语音播放结束后恢复状态
                item.IsPlayingVoice = false;
                // 清除Gif加载错误记录
                item.IsGifLoadError = false;
            }
        }
        catch (Exception ex)
        {
            // Because this is async void, an escaping exception would not reach the caller, so
            // every failure is only logged.
            System.Diagnostics.Debug.WriteLine($"点击播放语音失败: {ex.Message}");
        }
    }
}
