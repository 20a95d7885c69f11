/*
 * Drives the AI conversation screen for one book. Initialize loads the newest stored history,
 * configures speech recognition and synthesis from server settings, then fetches the dialog type
 * tags; choosing a tag resets the context and speaks the AI's opening line. A recording becomes a
 * stored user message, which is sent with a rolling window of recent turns, and the AI reply is
 * stored, synthesized and played. The busy, recording and engine flags combine into IsReady, which
 * gates recording, while the closing flag stops background results from touching the page after it
 * closes.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using Com.Ixnotec.SmartDialog.Student.Core;
using Com.Ixnotec.SmartDialog.Student.Models;
using Com.Ixnotec.SmartDialog.Student.Services;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Com.Ixnotec.SmartDialog.Student.ViewModels;

/// <summary>
/// 书籍的AI对话: 对话类型(标签), 按住说话, 发送, AI回复并朗读, 翻译, 编辑, 历史记录
/// </summary>
public partial class AiDialogViewModel : BaseViewModel<BookInfo>
{
    /// <summary>
    /// 每次加载的历史记录条数
    /// </summary>
    private const int HistoryPageSize = 20;

    private readonly IRestApiService restApiService;
    private readonly IDatabaseService dbService;
    private readonly ILocalFileService localFileService;
    private readonly IAlertService alertService;
    private readonly IToastService toastService;
    private readonly IPermissionService permissionService;
    private readonly INuiSttService sttService;
    private readonly INuiTtsService ttsService;
    private readonly IPcmAudioPlayer audioPlayer;

    /// <summary>
    /// Context of the selected tag: the fixed Messages plus MutableMessages, which grows by two
    /// turns on each answered message.
    /// </summary>
    private SendMessageData sendData;
    /// <summary>
    /// Role-play script. It is null unless the tag is a role type and a script loaded.
    /// </summary>
    private ActScriptItem actScript;
    /// <summary>
    /// True only if both engines initialized; synthesis is skipped otherwise.
    /// </summary>
    private bool engineReady;
    /// <summary>
    /// Set while tag details load or a message waits for a reply. It blocks tag changes, editing
    /// and recording.
    /// </summary>
    private bool busy;
    private bool closing;
    /// <summary>
    /// Set by a stop request and checked right after recognition starts, so a stop that came during
    /// startup is sent again.
    /// </summary>
    private bool stopRequested;
    private int recordingSeconds;
    private CustomTimer recordingTimer;
    /// <summary>
    /// Item whose audio is playing, so a second tap on it stops playback.
    /// </summary>
    private AIChatHistoryItem playingItem;
    /// <summary>
    /// User item being edited. It is cleared when the edit completes or is cancelled.
    /// </summary>
    private AIChatHistoryItem editingItem;

    public AiDialogViewModel(INavigationService navigationService, IRestApiService restApiService, IDatabaseService dbService,
        ILocalFileService localFileService, IAlertService alertService, IToastService toastService, IPermissionService permissionService,
        INuiSttService sttService, INuiTtsService ttsService, IPcmAudioPlayer audioPlayer) : base(navigationService)
    {
        this.restApiService = restApiService;
        this.dbService = dbService;
        this.localFileService = localFileService;
        this.alertService = alertService;
        this.toastService = toastService;
        this.permissionService = permissionService;
        this.sttService = sttService;
        this.ttsService = ttsService;
        this.audioPlayer = audioPlayer;
    }

    /// <summary>
    /// 对话的书籍
    /// </summary>
    [ObservableProperty] private BookInfo book;

    /// <summary>
    /// 对话类型标签
    /// </summary>
    [ObservableProperty] private ObservableCollection<DialogTypeTag> tagList = new();

    [ObservableProperty] private DialogTypeTag selectedTag;

    /// <summary>
    /// 对话记录(按时间顺序)
    /// </summary>
    public ObservableCollection<AIChatHistoryItem> Messages { get; } = new();

    [ObservableProperty] private bool isRecording;

    [ObservableProperty] private bool isEditing;

    /// <summary>
    /// 已选择对话类型且不在等待回复
    /// </summary>
    [ObservableProperty] private bool isReady;

    [ObservableProperty] private string editingContent = string.Empty;

    /// <summary>
    /// 角色对话时用户的下一句台词
    /// </summary>
    [ObservableProperty] private string roleNextLine;

    /// <summary>
    /// 录音音量(波形)
    /// </summary>
    [ObservableProperty] private int voiceVolume;

    [ObservableProperty] private bool isLoadingHistory;

    /// <summary>
    /// 滚动列表到某项(由页面设置)
    /// </summary>
    public Action<object, bool> ScrollList { get; set; }

    /// <summary>
    /// Must run before Initialize, because history loading and the book-based requests read Book.
    /// </summary>
    public override void Prepare(BookInfo parameter)
    {
        Book = parameter;
    }

    /// <summary>
    /// Runs in sequence. Engine and tag failures show a toast and do not stop later steps.
    /// </summary>
    public override async Task Initialize()
    {
        await base.Initialize();
        await LoadHistoryAsync();
        await InitEngineAsync();
        await LoadTagsAsync();
    }

    #region commands

    /// <summary>
    /// Commands are created on first access and reused after that.
    /// </summary>
    public ICommand SelectChatTypeCommand => selectChatTypeCommand ??= new AsyncRelayCommand<DialogTypeTag>(SelectChatTypeAsync);
    ICommand selectChatTypeCommand;

    public ICommand RecordCommand => recordCommand ??= new AsyncRelayCommand(RecordAsync);
    ICommand recordCommand;

    public ICommand StopRecordCommand => stopRecordCommand ??= new AsyncRelayCommand(StopRecordAsync);
    ICommand stopRecordCommand;

    public ICommand PlayVoiceCommand => playVoiceCommand ??= new AsyncRelayCommand<AIChatHistoryItem>(PlayVoiceAsync);
    ICommand playVoiceCommand;

    public ICommand TranslateCommand => translateCommand ??= new AsyncRelayCommand<AIChatHistoryItem>(TranslateAsync);
    ICommand translateCommand;

    public ICommand EditCommand => editCommand ??= new RelayCommand<AIChatHistoryItem>(item =>
    {
        // 只能编辑自己的话, 且不在等待回复时
        if (item?.ItemType != DialogItemType.User || busy || IsRecording) return;
        // Edits go into EditingContent; the item itself changes only in EditCompleteAsync.
        editingItem = item;
        EditingContent = item.TextContent ?? string.Empty;
        IsEditing = true;
    });
    ICommand editCommand;

    public ICommand EditCompleteCommand => editCompleteCommand ??= new AsyncRelayCommand(EditCompleteAsync);
    ICommand editCompleteCommand;

    public ICommand CancelEditCommand => cancelEditCommand ??= new RelayCommand(() =>
    {
        editingItem = null;
        IsEditing = false;
    });
    ICommand cancelEditCommand;

    public ICommand LoadMoreHistoryCommand => loadMoreHistoryCommand ??= new AsyncRelayCommand(async () =>
    {
        // The oldest loaded item's id is the cursor. With an empty list the cursor is 0, which
        // loads the newest page instead.
        await LoadHistoryAsync(Messages.FirstOrDefault()?.Id ?? 0);
        // Resets the loading indicator once the page has been inserted.
        IsLoadingHistory = false;
    });
    ICommand loadMoreHistoryCommand;

    #endregion

    #region set-up

    private async Task LoadTagsAsync()
    {
        var result = await restApiService.GetAsync<List<DialogTypeTag>>(RestApi.AiDialog.Tags, null, BookSegment());
        if (!result.Success)
        {
            toastService.ShowError(result.Message);
            return;
        }
        // A null list becomes an empty one; the whole collection is replaced instead of being
        // merged.
        TagList = new ObservableCollection<DialogTypeTag>(result.Data ?? new());
    }

    /// <summary>
    /// 语音识别和合成引擎的配置来自服务器
    /// </summary>
    private async Task InitEngineAsync()
    {
        var result = await restApiService.GetAsync<JObject>(RestApi.AiDialog.NuiConfig);
        if (!result.Success || result.Data is null)
        {
            toastService.ShowError(result.Message ?? "语音服务初始化失败");
            return;
        }
        // Each engine gets its own deep copy, so neither sees changes the other makes to its
        // config. The non-short-circuit & makes sure both Init calls run even if the first fails.
        engineReady = sttService.Init((JObject)result.Data.DeepClone()) & ttsService.Init((JObject)result.Data.DeepClone());
        // The player is initialized only after a successful config fetch.
        audioPlayer.Init();
        UpdateReady();
    }

    private async Task SelectChatTypeAsync(DialogTypeTag tag)
    {
        // Re-selecting the current tag, or selecting one while busy or recording, is ignored.
        if (tag is null || busy || IsRecording || tag == SelectedTag) return;
        // busy is set first so IsReady drops while the requests run. The finally block restores it
        // on every exit path.
        busy = true;
        UpdateReady();
        try
        {
            var type = await restApiService.GetAsync<SendMessageData>(RestApi.AiDialog.TagDetails,
                new() { { "book_id", Book.Id.ToString() } }, new() { { "id", tag.Id.ToString() } });
            if (!type.Success || type.Data is null)
            {
                toastService.ShowError(type.Message);
                return;
            }
            // Selection switches only after tag details load, so a failed request leaves the
            // previous tag active.
            if (SelectedTag != null) SelectedTag.IsSelected = false;
            tag.IsSelected = true;
            SelectedTag = tag;
            sendData = type.Data;
            // The server data starts a fresh rolling context, so turns from an earlier tag are not
            // carried over.
            sendData.MutableMessages.Clear();

            // 角色对话使用脚本
            actScript = null;
            RoleNextLine = null;
            if (tag.UsageType is TagUsageType.AsRoleA or TagUsageType.AsRoleB)
            {
                var script = await restApiService.GetAsync<List<ActScriptItem>>(RestApi.AiDialog.RoleScript, null, BookSegment());
                actScript = script.Data?.FirstOrDefault();
                // For AsRoleA the next-line prompts come from ScriptRoleB, and for AsRoleB from
                // ScriptRoleA. If no script loads, actScript stays null and no prompts appear.
                if (actScript != null) actScript.IsRoleB = tag.UsageType == TagUsageType.AsRoleA;
            }

            // The tag label is stored as a history row but flagged so it is left out of the chat
            // history.
            await AddItemAsync(new AIChatHistoryItem { ItemType = DialogItemType.TagLabel, ItemTitleImage = tag.ItemTitleImage, TextContent = tag.Label, NotInChatHistory = true });

            // 开场白
            var warmup = await restApiService.GetAsync<ChatCompletionResponse>(RestApi.AiDialog.TypeWarmup,
                new() { { "type_record_id", sendData.ServerId.ToString() } });
            // The opening line is the first choice's message content.
            var content = warmup.Data?.Choices?.FirstOrDefault()?.Message?.Content;
            if (!warmup.Success || string.IsNullOrEmpty(content))
            {
                // On failure the tag stays selected and its label shown, but no opening line
                // enters the context.
                toastService.ShowError(warmup.Message);
                return;
            }
            var aiItem = new AIChatHistoryItem { ItemType = DialogItemType.AI, TextContent = content };
            await AddItemAsync(aiItem);
            // The opening line becomes the first assistant turn of the rolling context.
            sendData.MutableMessages.Add(new ChatMessage { Role = "assistant", Content = content });
            UpdateRoleNextLine();
            await UpdateRecentItemAsync();
            // Synthesis is awaited while busy, so recording stays blocked until the audio is
            // ready; playback itself is not awaited.
            await SpeakAsync(aiItem);
        }
        finally
        {
            busy = false;
            UpdateReady();
        }
    }

    #endregion

    #region recording

    private async Task RecordAsync()
    {
        if (IsRecording) return;
        // The toast says why: no tag chosen yet, or something is still pending or the engines are
        // not ready.
        if (!IsReady)
        {
            toastService.ShowNormal(SelectedTag is null ? "请先选择对话类型" : "请稍候");
            return;
        }
        if (!await permissionService.CheckAndRequestPermission<Permissions.Microphone>("需要麦克风权限才能录音"))
        {
            return;
        }

        // Any playback is stopped before the microphone opens.
        StopPlaying();
        // A unique .wav name in the voice cache folder.
        var voiceFile = localFileService.GetCacheFilePath($"{Guid.NewGuid():N}.wav", "voice");
        stopRequested = false;
        recordingSeconds = 0;
        IsRecording = true;
        UpdateReady();
        // Ticks every second; the tick that brings the count to Constants.RECORDING_MAX_TIME runs
        // the stop command.
        recordingTimer = new CustomTimer(TimeSpan.FromSeconds(1), () =>
        {
            // 超过最长录音时间自动停止
            if (++recordingSeconds >= Constants.RECORDING_MAX_TIME && IsRecording)
                StopRecordCommand.Execute(null);
        });
        recordingTimer.Start();

        // Volume callbacks may arrive off the UI thread, so VoiceVolume is set on the main thread.
        var recognition = sttService.StartSpeechToText(voiceFile,
            volume => MainThread.BeginInvokeOnMainThread(() => VoiceVolume = (int)volume));
        // Sends a stop again if one was requested before the recognition task existed.
        if (stopRequested) await sttService.StopSpeechToText();
        var result = await recognition;

        // Cleanup runs once recognition finishes, whether it succeeded or not.
        recordingTimer.Stop();
        IsRecording = false;
        VoiceVolume = 0;
        UpdateReady();
        // If the page is closing, the result is dropped and nothing is stored.
        if (closing) return;

        // Text is parsed only when the result has no error code.
        var text = result.ErrorCode is null ? RecognizedText(result.ResultData) : null;
        if (string.IsNullOrWhiteSpace(text))
        {
            // An unusable recording is deleted rather than kept in the cache.
            localFileService.DeleteFiles(new[] { voiceFile });
            await alertService.DisplayAlertAsync(string.Empty,
                result.ErrorCode is null ? "没有识别到语音, 请重新说一遍" : $"语音识别失败({result.ErrorCode})", "确定");
            return;
        }

        // The recording is linked only if the file was actually written.
        var userItem = new AIChatHistoryItem { ItemType = DialogItemType.User, TextContent = text, VoiceFile = File.Exists(voiceFile) ? voiceFile : null };
        // Stored before sending, so the user's line shows even if the reply fails.
        await AddItemAsync(userItem);
        await SendAsync(userItem);
    }

    private async Task StopRecordAsync()
    {
        if (!IsRecording) return;
        stopRequested = true;
        await sttService.StopSpeechToText();
    }

    /// <summary>
    /// 识别结果: {"payload":{"result":"..."}}
    /// </summary>
    private static string RecognizedText(string resultData)
    {
        try
        {
            // A missing payload or result, or malformed JSON, yields null, which RecordAsync
            // treats as nothing recognized.
            return JObject.Parse(resultData)["payload"]?["result"]?.ToString()?.Trim();
        }
        catch (JsonException)
        {
            return null;
        }
    }

    #endregion

    #region sending

    private async Task SendAsync(AIChatHistoryItem userItem)
    {
        busy = true;
        UpdateReady();
        try
        {
            // A copy is sent, so the stored context changes only after a successful reply. The
            // window keeps the newest MutableContentCount turns, the new user line included, and
            // at least 1. E.g. with a count of 4 and 5 stored turns plus the new line, the last 4
            // of 6 are sent.
            var data = new SendMessageData
            {
                ServerId = sendData.ServerId,
                Label = sendData.Label,
                MutableContentCount = sendData.MutableContentCount,
                Messages = sendData.Messages,
                MutableMessages = sendData.MutableMessages
                    .Append(new ChatMessage { Role = "user", Content = userItem.TextContent })
                    .TakeLast(Math.Max(sendData.MutableContentCount, 1)).ToList(),
            };
            // The whole payload goes as one JSON string in the data field.
            var result = await restApiService.PostAsync<ChatCompletionResponse>(RestApi.AiDialog.SendMessage,
                new() { { "data", JsonConvert.SerializeObject(data) } });
            var content = result.Data?.Choices?.FirstOrDefault()?.Message?.Content;
            // Failure covers both a failed request and an empty reply.
            if (!result.Success || string.IsNullOrEmpty(content))
            {
                // 未发送成功的话不计入对话历史
                userItem.NotInChatHistory = true;
                // The user row stays in the list but is saved with the flag, so it is marked as
                // outside the chat history.
                await dbService.UpdateData(userItem);
                // A successful request with no content shows the server's error message if there
                // is one; a failed request shows the result message.
                await alertService.DisplayAlertAsync(string.Empty,
                    result.Success ? result.Data?.Error?.Message ?? "AI没有回复" : result.Message, "确定");
                return;
            }

            // Both turns are added only now, so the context holds only exchanges the AI answered.
            sendData.MutableMessages.Add(new ChatMessage { Role = "user", Content = userItem.TextContent });
            sendData.MutableMessages.Add(new ChatMessage { Role = "assistant", Content = content });
            // Each answered turn moves the role script forward by one line.
            if (actScript != null) actScript.CurrentIndex++;
            UpdateRoleNextLine();

            var aiItem = new AIChatHistoryItem { ItemType = DialogItemType.AI, TextContent = content };
            await AddItemAsync(aiItem);
            // Refreshes this book's entry in the recent list with the current time.
            await UpdateRecentItemAsync();
            await SpeakAsync(aiItem);
        }
        finally
        {
            busy = false;
            UpdateReady();
        }
    }

    private async Task EditCompleteAsync()
    {
        // Captured before editingItem is cleared below.
        var item = editingItem;
        var text = EditingContent?.Trim();
        if (item is null) return;
        if (string.IsNullOrEmpty(text))
        {
            toastService.ShowNormal("请输入内容");
            return;
        }
        editingItem = null;
        IsEditing = false;
        // Unchanged text just closes the editor without resending.
        if (text == item.TextContent) return;

        // 改过的话与录音不再一致, 删除录音, 重新发送
        if (!string.IsNullOrEmpty(item.VoiceFile)) localFileService.DeleteFiles(new[] { item.VoiceFile });
        item.VoiceFile = null;
        item.TextContent = text;
        // Clears a flag an earlier failed send may have set, since the item is sent again.
        item.NotInChatHistory = false;
        await dbService.UpdateData(item);
        // The same row is resent rather than a new one added; the AI reply is appended at the end
        // of the list.
        await SendAsync(item);
    }

    private async Task TranslateAsync(AIChatHistoryItem item)
    {
        if (item is null || string.IsNullOrEmpty(item.TextContent)) return;
        if (!string.IsNullOrEmpty(item.TranslateContent))
        {
            // 再次长按收起译文
            item.TranslateContent = null;
        }
        else
        {
            var result = await restApiService.PostAsync<string>(RestApi.AiDialog.Translate, new() { { "text", item.TextContent } });
            if (!result.Success)
            {
                toastService.ShowError(result.Message);
                return;
            }
            item.TranslateContent = result.Data;
        }
        // Both branches save, so the translation state survives a reload.
        await dbService.UpdateData(item);
    }

    #endregion

    #region voice

    /// <summary>
    /// 合成AI回复的语音并播放
    /// </summary>
    private async Task SpeakAsync(AIChatHistoryItem item)
    {
        // Does nothing when the engines are not ready or the page is closing.
        if (!engineReady || closing) return;
        // Synthesis writes raw PCM, which is then handed to the PCM player.
        var voiceFile = localFileService.GetCacheFilePath($"{Guid.NewGuid():N}.pcm", "voice");
        // 陪着练(AI扮演角色)用助教的声音
        var voice = SelectedTag?.UsageType is TagUsageType.AsRoleA or TagUsageType.AsRoleB ? SettingService.AssistantTeacherVoice : SettingService.TeacherVoice;
        var synthesis = ttsService.StartTextToSpeech(item.TextContent, voice, voiceFile);
        // A null task means synthesis did not start, and nothing is reported.
        if (synthesis is null) return;
        var result = await synthesis;
        // If the page closed during synthesis, the file is neither attached nor played.
        if (result.ErrorCode is not null || closing)
        {
            if (result.ErrorCode is not null) toastService.ShowError($"语音合成失败({result.ErrorCode})");
            return;
        }
        // VoiceFile is set only after success, so a failed synthesis leaves the previous value.
        item.VoiceFile = voiceFile;
        await dbService.UpdateData(item);
        // Playback starts without being awaited.
        Play(item);
    }

    private async Task PlayVoiceAsync(AIChatHistoryItem item)
    {
        if (item is null || IsRecording) return;
        // Tapping the item that is playing stops it.
        if (item == playingItem)
        {
            StopPlaying();
            return;
        }
        // Only AI items are synthesized again when their file is missing; user items without a
        // file do nothing.
        if (!string.IsNullOrEmpty(item.VoiceFile) && File.Exists(item.VoiceFile))
        {
            Play(item);
        }
        else if (item.ItemType == DialogItemType.AI)
        {
            // 语音文件已被清除, 重新合成
            await SpeakAsync(item);
        }
    }

    private void Play(AIChatHistoryItem item)
    {
        // Stopping first keeps at most one item playing.
        StopPlaying();
        playingItem = item;
        item.IsPlayingVoice = true;
        // The completion callback marks the item stopped on the main thread, and clears
        // playingItem only if no other item started meanwhile.
        audioPlayer.Play(item.VoiceFile, () => MainThread.BeginInvokeOnMainThread(() =>
        {
            item.IsPlayingVoice = false;
            if (playingItem == item) playingItem = null;
        }));
    }

    private void StopPlaying()
    {
        // With nothing playing, the player is not touched.
        if (playingItem is null) return;
        playingItem.IsPlayingVoice = false;
        playingItem = null;
        audioPlayer.Stop();
    }

    #endregion

    #region history

    /// <summary>
    /// 加载比 beforeId 更早的一页历史记录(0: 最新的一页)
    /// </summary>
    private async Task LoadHistoryAsync(long beforeId = 0)
    {
        // A cursor of 0 loads only into an empty list, so a repeated Initialize does not duplicate
        // rows.
        if (Book is null || (beforeId == 0 && Messages.Count > 0)) return;
        // Fetches up to HistoryPageSize (20) items for this book.
        var items = await dbService.GetChatHistoryItems(Book.Id, beforeId, HistoryPageSize);
        // 结果是从新到旧
        foreach (var item in items)
        {
            // Inserting each item at index 0 reverses the newest-first result into time order
            // above the existing rows; e.g. 30, 29, 28 ends as 28, 29, 30.
            Messages.Insert(0, item);
        }
        if (beforeId == 0 && Messages.Count > 0)
        {
            // Only the first page jumps to the latest message, without animation.
            ScrollList?.Invoke(Messages.Last(), false);
        }
    }

    private async Task AddItemAsync(AIChatHistoryItem item)
    {
        // Stamps owner, book and local time, then stores the row before adding it to the list.
        item.UserId = LoginInfo.Current.Id;
        item.BookId = Book.Id;
        item.SendTime = DateTime.Now;
        await dbService.Insert(item);
        Messages.Add(item);
        // Animated scroll to the new item.
        ScrollList?.Invoke(item, true);
    }

    private async Task UpdateRecentItemAsync()
    {
        // Reuses this book's recent entry or creates one for the current user; either way it is
        // refreshed from the book and saved.
        var recent = (await dbService.GetChatRecentItems()).FirstOrDefault(x => x.BookId == Book.Id)
                     ?? new AIChatRecentItem { UserId = LoginInfo.Current.Id, BookId = Book.Id };
        recent.Title = Book.Title;
        recent.CategoryId = Book.CategoryId;
        recent.CoverImage = Book.CoverImageUrl;
        recent.Level = Book.Level;
        recent.LastTime = DateTime.Now;
        await dbService.InsertOrUpdate(recent);
    }

    #endregion

    private void UpdateRoleNextLine()
    {
        if (actScript is null) return;
        var lines = actScript.IsRoleB ? actScript.ScriptRoleB : actScript.ScriptRoleA;
        // Past the last line, or with no lines, the prompt is cleared; e.g. 3 lines at index 3
        // gives null.
        RoleNextLine = lines != null && actScript.CurrentIndex < lines.Count ? lines[actScript.CurrentIndex] : null;
    }

    private void UpdateReady()
    {
        // Requires working engines, a chosen tag, no pending request and no recording in progress.
        IsReady = engineReady && SelectedTag != null && !busy && !IsRecording;
    }

    /// <summary>
    /// Fills the id placeholder in book-based API paths.
    /// </summary>
    private Dictionary<string, string> BookSegment() => new() { { "id", Book.Id.ToString() } };

    protected override Task<bool> ExecuteCloseAsync()
    {
        // Set before the base close, so pending recognition and synthesis results are dropped.
        closing = true;
        return base.ExecuteCloseAsync();
    }

    public override void ViewDestroy(bool viewFinishing = true)
    {
        base.ViewDestroy(viewFinishing);
        // 页面被覆盖时不释放, 关闭时才释放
        if (!closing) return;
        // Stops the timer, playback, any recording and synthesis before releasing both engines.
        recordingTimer?.Stop();
        StopPlaying();
        if (IsRecording) sttService.StopSpeechToText();
        ttsService.StopTextToSpeech();
        sttService.Release();
        ttsService.Release();
    }
}
