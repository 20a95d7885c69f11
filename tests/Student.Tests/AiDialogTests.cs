/*
 * Tests drive the AI dialogue page end to end through its view model, against the fixture's stub
 * backend and simulated device. Each test logs in a new user, opens a book that has a role tag,
 * picks a chat tag and waits for the AI's opening line before acting. Speech is faked by writing a
 * WAV file with a transcript beside it, which the simulated microphone plays while the record
 * command is held. Results are read from the message list, from growth of the speaker file and
 * from dialogs collected on DeviceScreen. Every read of view-model state goes through OnUi or
 * WaitFor, so it runs on the UI thread.
 */
using Com.Ixnotec.SmartDialog.Student.Core;
using Com.Ixnotec.SmartDialog.Student.Models;
using Com.Ixnotec.SmartDialog.Student.Services;
using Com.Ixnotec.SmartDialog.Student.ViewModels;
using Com.Ixnotec.SmartDialog.Student.Views;
using Stubs;
using Xunit;

namespace Student.Tests;

/// <summary>J10: AI dialogue on a book.</summary>
[Collection("app")]
public class AiDialogTests(AppFixture app)
{
    [Fact]
    public void SpeakToTheAiAndHearTheReply()
    {
        var vm = OpenDialog();
        Assert.Contains(vm.TagList, t => t.Label == "角色A");
        ChooseTag(vm, "讨论");
        // Waits until the warm-up line stops playing, so that the speaker length read next is a
        // baseline taken after it.
        app.WaitFor(() => !vm.Messages.Last().IsPlayingVoice, "warm-up line spoken");

        var speaker = new FileInfo(DeviceScreenFiles.SpeakerFile);
        // A missing speaker file counts as length 0, so the growth check below also works for the
        // first audio of a run.
        var before = speaker.Exists ? speaker.Length : 0;
        // The transcript is the text the test then expects back as the user's line; the tone lasts
        // 0.4 s.
        Record(vm, Microphone("I like the little seed", 0.4));
        app.WaitFor(() => vm.Messages.Any(m => m.ItemType == DialogItemType.User && m.TextContent == "I like the little seed"), "user line");
        app.WaitFor(() => vm.Messages.Last() is { ItemType: DialogItemType.AI } ai && ai.TextContent.Contains("I like the little seed"), "AI reply");
        // Growth past the baseline shows that the reply's audio reached the speaker, not only its
        // text.
        app.WaitFor(() => vm.IsReady && File.Exists(DeviceScreenFiles.SpeakerFile) && new FileInfo(DeviceScreenFiles.SpeakerFile).Length > before, "reply spoken");
        var user = app.OnUi(() => vm.Messages.Last(m => m.ItemType == DialogItemType.User));
        Assert.True(File.Exists(user.VoiceFile));

        // translate the reply, edit own line and resend
        var reply = app.OnUi(() => vm.Messages.Last());
        // OnUi takes a Func, so a command call is wrapped and returns a dummy 0.
        app.OnUi(() => { vm.TranslateCommand.Execute(reply); return 0; });
        app.WaitFor(() => !string.IsNullOrEmpty(reply.TranslateContent), "translation");
        var count = app.OnUi(() => vm.Messages.Count);
        // Completing the edit resends the line, so exactly one new message, the AI's reply, is
        // expected on top of the count taken before.
        app.OnUi(() => { vm.EditCommand.Execute(user); vm.EditingContent = "I like the leaf"; vm.EditCompleteCommand.Execute(null); return 0; });
        app.WaitFor(() => vm.Messages.Count == count + 1 && vm.Messages.Last().TextContent.Contains("I like the leaf"), "reply to edited line");

        // the AI plays a role (角色A) with the assistant voice chosen in the voice settings
        Assert.Equal(SettingService.TeacherVoice, SynthesisVoice());
        SettingService.AssistantTeacherVoice = "en_female_amy";
        ChooseTag(vm, "角色A");
        app.WaitFor(() => SynthesisVoice() == "en_female_amy", "assistant voice");
    }

    /// <summary>
    /// Reads the voice in use by reflection on the TTS service's non-public field nui_tts_instance,
    /// then asks that engine for its font_name parameter.
    /// </summary>
    private static string SynthesisVoice()
    {
        var tts = AppService.GetService<INuiTtsService>();
        var nui = (Com.Alibaba.Idst.Nui.NativeNui)tts.GetType().GetField("nui_tts_instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)!.GetValue(tts);
        return nui.GetparamTts("font_name");
    }

    [Fact]
    public void AnEmptyRecordingShowsTheErrorAndSendsNothing()
    {
        var vm = OpenDialog();
        ChooseTag(vm, "讨论");
        var count = app.OnUi(() => vm.Messages.Count);
        // An empty transcript and zero seconds give a header-only WAV; an alert must appear, and
        // the message count must stay as it was.
        Record(vm, Microphone("", 0));
        var dialog = WaitForDialog();
        Assert.Contains("语音识别失败", dialog.Message);
        dialog.Answer(0);
        Assert.Equal(count, app.OnUi(() => vm.Messages.Count));
    }

    [Fact]
    public void AServerRefusalIsShownAndTheLineIsMarked()
    {
        // A balance of 0 on the stub server's user makes the server refuse; the user's line stays
        // in the list but is flagged NotInChatHistory.
        var vm = OpenDialog(user => user.Balance = 0);
        ChooseTag(vm, "讨论");
        Record(vm, Microphone("Hello there", 0.2));
        var dialog = WaitForDialog();
        Assert.Contains("可用时长不足", dialog.Message);
        dialog.Answer(0);
        app.WaitFor(() => vm.Messages.Last() is { ItemType: DialogItemType.User, NotInChatHistory: true }, "refused line marked");
    }

    [Fact]
    public void HistoryIsReloadedInPagesAfterReopening()
    {
        var vm = OpenDialog();
        var db = AppService.GetService<IDatabaseService>();
        var start = DateTime.Now.AddHours(-1);
        var rows = Enumerable.Range(1, 25).Select(i => new AIChatHistoryItem
        {
            UserId = LoginInfo.Current.Id, BookId = vm.Book.Id, ItemType = DialogItemType.AI, TextContent = "line " + i, SendTime = start.AddSeconds(i)
        });
        // Blocks until the rows are stored, before the dialogue is closed and reopened.
        db.InsertAllData(rows).Wait();
        app.OnUi(() => { vm.CloseCommand.Execute(null); return 0; });
        app.WaitFor(() => app.CurrentPage is BookListPage, "dialogue closed");

        vm = Navigate(vm.Book);
        app.WaitFor(() => vm.Messages.Count == 20, "newest page");
        Assert.Equal("line 25", app.OnUi(() => vm.Messages.Last().TextContent));
        app.OnUi(() => { vm.LoadMoreHistoryCommand.Execute(null); return 0; });
        app.WaitFor(() => vm.Messages.Count == 25, "older page");
        Assert.Equal("line 1", app.OnUi(() => vm.Messages.First().TextContent));
    }

    private AiDialogViewModel OpenDialog(Action<Stubs.Server.User> setUp = null)
    {
        var phone = app.LogIn();
        // Lets a test change the stub server's record of the user before the dialogue opens, such
        // as zeroing the balance.
        setUp?.Invoke(app.Store.D.Users.First(u => u.Phone == phone));
        // Picks the first book with at least one role-A entry, so that a role tag is offered.
        var book = app.Store.D.Books.First(b => b.RoleA.Count > 0);
        return Navigate(new BookInfo { Id = book.Id, Title = book.Title });
    }

    private AiDialogViewModel Navigate(BookInfo book)
    {
        app.OnUi(() => AppService.GetService<INavigationService>().NavigateAsync<AiDialogViewModel, BookInfo>(book));
        // The page only counts as open once its tag list is filled, because ChooseTag looks up a
        // tag by label.
        app.WaitFor(() => app.CurrentPage is AiDialogPage { ViewModel.TagList.Count: > 0 }, "dialogue tags");
        return app.OnUi(() => ((AiDialogPage)app.CurrentPage).ViewModel);
    }

    private void ChooseTag(AiDialogViewModel vm, string label)
    {
        app.OnUi(() => { vm.SelectChatTypeCommand.Execute(vm.TagList.First(t => t.Label == label)); return 0; });
        // Ready, with an AI message last, means the warm-up line for the chosen tag has arrived.
        app.WaitFor(() => vm.IsReady && vm.Messages.LastOrDefault()?.ItemType == DialogItemType.AI, "warm-up line");
    }

    /// <summary>Holds the talk button while the microphone plays its file, then lets go.</summary>
    private void Record(AiDialogViewModel vm, string wav)
    {
        // Sets the file that the simulated microphone plays once recording starts.
        DeviceScreen.MicrophoneFile = wav;
        app.OnUi(() => { vm.RecordCommand.Execute(null); return 0; });
        app.WaitFor(() => vm.IsRecording, "recording");
        // Holds for the playback time plus 0.3 s. At 16 kHz mono 16-bit that is 32000 bytes per
        // second, so the 0.4 s file (44 + 12800 bytes) is held about 0.70 s.
        Thread.Sleep(TimeSpan.FromSeconds(0.3) + TimeSpan.FromSeconds(new FileInfo(wav).Length / 32000.0));
        app.OnUi(() => { vm.StopRecordCommand.Execute(null); return 0; });
    }

    private Dialog WaitForDialog()
    {
        // The newest dialog is taken as the one raised by the action just performed.
        app.WaitFor(() => DeviceScreen.Dialogs.Count > 0, "alert");
        return DeviceScreen.Dialogs.Last();
    }

    /// <summary>A 16 kHz mono WAV of a soft tone and its transcript beside it.</summary>
    private static string Microphone(string transcript, double seconds)
    {
        // A fresh temp folder on each call keeps each WAV and its transcript apart from earlier
        // ones.
        var path = Path.Combine(Directory.CreateTempSubdirectory("mic").FullName, "speech.wav");
        var samples = (int)(16000 * seconds);
        using (var w = new BinaryWriter(File.Create(path)))
        {
            // RIFF header: the size field is 36 plus the data bytes, then a 16-byte fmt chunk with
            // PCM format 1 and one channel.
            w.Write("RIFF"u8); w.Write(36 + samples * 2); w.Write("WAVEfmt "u8); w.Write(16); w.Write((short)1); w.Write((short)1);
            // 16000 Hz, byte rate 32000 (16000 × 2 bytes), block align 2, 16 bits per sample, then
            // the data chunk of samples × 2 bytes.
            w.Write(16000); w.Write(32000); w.Write((short)2); w.Write((short)16); w.Write("data"u8); w.Write(samples * 2);
            // A 300 Hz sine at amplitude 3000 out of 32767, so the tone stays soft; zero seconds
            // writes no samples.
            for (var i = 0; i < samples; i++) w.Write((short)(3000 * Math.Sin(2 * Math.PI * 300 * i / 16000)));
        }
        // The transcript goes beside the WAV under the same name, with a .txt extension.
        File.WriteAllText(Path.ChangeExtension(path, ".txt"), transcript);
        return path;
    }
}
