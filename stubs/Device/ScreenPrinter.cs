// Stand-in for the phone's screen: turns the current page, the open popups and alerts into numbered
// lines and knows what a finger on each line reaches. Runs on the UI thread only.
using System.Collections;
using System.Net;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using Com.Ixnotec.SmartDialog.Student.Core;
using Microsoft.Maui;
using Microsoft.Maui.Controls;

namespace Stubs.Device;

/// <summary>One printed line: its text, the element a touch on it reaches, and what a tap does (returns a note to print).</summary>
public sealed record ScreenLine(int Depth, string Text, object Element, Func<string> Tap)
{
    /// <summary>Under a popup or alert: a finger cannot reach it.</summary>
    public bool Covered { get; init; }
}

public sealed class ScreenPrinter
{
    private sealed record ItemInfo(Element List, object Item, int Group, int Index, Element Root);

    private static readonly ConditionalWeakTable<Element, Dictionary<object, (DataTemplate Template, Element Root)>> ItemViews = new();
    private static readonly ConditionalWeakTable<Element, ItemInfo> Items = new();
    private static readonly Dictionary<string, string[]> WebPages = new();
    private static readonly HttpClient Http = new() { Timeout = TimeSpan.FromSeconds(5) };
    private static readonly MethodInfo SendTapped = typeof(TapGestureRecognizer).GetMethod("SendTapped", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);

    /// <summary>The numbered lines of the last render (line N is Lines[N - 1]).</summary>
    public List<ScreenLine> Lines { get; } = new();
    private readonly List<ScreenLine> all = new();

    /// <summary>Prints page, overlays and dialogs; returns the text.</summary>
    public string Render(Page page)
    {
        all.Clear();
        var top = 0;
        if (page != null)
        {
            Header($"== {page.GetType().Name}{(string.IsNullOrEmpty(page.Title) ? "" : " · " + page.Title)} ==");
            foreach (var item in page.ToolbarItems)
                Add(0, "[toolbar] " + item.Text, item, () => { ((IMenuItemController)item).Activate(); return null; });
            Walk(page, 0);
        }
        foreach (var overlay in DeviceScreen.Overlays.ToList())
        {
            top = all.Count;
            Header($"== popup: {overlay.Owner?.GetType().Name} ==");
            if (overlay.Content != null) Walk(overlay.Content, 0);
        }
        foreach (var dialog in DeviceScreen.Dialogs.ToList())
        {
            top = all.Count;
            Header($"== alert{(string.IsNullOrEmpty(dialog.Title) ? "" : ": " + dialog.Title)} ==");
            if (!string.IsNullOrEmpty(dialog.Message)) Add(0, dialog.Message, dialog, null);
            for (var i = 0; i < dialog.Buttons.Count; i++)
            {
                var index = i;
                Add(0, "[button] " + dialog.Buttons[i], dialog, () => { dialog.Answer(index); return null; });
            }
        }
        Lines.Clear();
        var text = new List<string>();
        for (var i = 0; i < all.Count; i++)
        {
            var line = all[i];
            if (line.Depth < 0) { text.Add(line.Text); continue; }
            Lines.Add(line with { Covered = i < top });
            text.Add($"{Lines.Count,4} {new string(' ', 2 * Math.Min(line.Depth, 8))}{line.Text}");
        }
        return string.Join(Environment.NewLine, text);
    }

    private void Header(string text) => all.Add(new ScreenLine(-1, text, null, null));

    private void Add(int depth, string text, object element, Func<string> tap) => all.Add(new ScreenLine(depth, text, element, tap));

    private void Add(int depth, string text, Element element) => Add(depth, text, element, Resolve(element));

    private void Walk(Element e, int depth)
    {
        if (e is VisualElement ve && (!ve.IsVisible || ve.Opacity <= 0)) return;
        var off = e is VisualElement { IsEnabled: false } ? " (disabled)" : "";
        switch (e)
        {
            case Label l:
                var text = l.FormattedText != null ? string.Concat(l.FormattedText.Spans.Select(s => s.Text)) : l.Text;
                if (!string.IsNullOrEmpty(text) || HasTaps(l)) Add(depth, Flat(text) + (HasTaps(l) ? " [tap]" : ""), l);
                foreach (var span in l.FormattedText?.Spans.Where(HasTaps) ?? Enumerable.Empty<Span>())
                    Add(depth + 1, "[tap] " + span.Text, span);
                return;
            case ITouchAction:
                var name = e is ImageButton ib0 ? ImageName(ib0.Source) : e is Image img0 ? ImageName(img0.Source)
                    : string.Join(" ", Descendants(e).OfType<Label>().Where(x => x.IsVisible).Select(x => Flat(x.Text)));
                Add(depth, "[button] " + name + off, e);
                return;
            case Button b:
                Add(depth, "[button] " + (string.IsNullOrEmpty(b.Text) ? ImageName(b.ImageSource) : Flat(b.Text)) + off, b);
                return;
            case ImageButton ib:
                Add(depth, "[button] [image] " + ImageName(ib.Source) + off, ib);
                return;
            case Image img when img.Source != null || HasTaps(img):
                Add(depth, "[image] " + ImageName(img.Source) + Transformations(img) + (HasTaps(img) ? " [tap]" : ""), img);
                return;
            case InputView input:
                var value = input is Entry { IsPassword: true } ? new string('●', input.Text?.Length ?? 0) : input.Text;
                var kind = input is Editor ? "editor" : input is SearchBar ? "search" : "entry";
                Add(depth, $"[{kind}] placeholder: {input.Placeholder} text: {value}{(input.IsReadOnly ? " (read-only)" : "")}{off}", input);
                return;
            case CheckBox c:
                Add(depth, (c.IsChecked ? "[x]" : "[ ]") + off, c);
                return;
            case Switch sw:
                Add(depth, $"[switch {(sw.IsToggled ? "on" : "off")}]{off}", sw);
                return;
            case RadioButton r:
                Add(depth, $"{(r.IsChecked ? "(o)" : "( )")} {(r.Content is View v ? string.Join(" ", new[] { (Element)v }.Concat(Descendants(v)).OfType<Label>().Select(x => x.Text)) : r.Content)}{off}", r);
                return;
            case Picker p:
                Add(depth, $"[picker] {p.Title}: {(p.SelectedIndex >= 0 && p.SelectedIndex < p.Items.Count ? p.Items[p.SelectedIndex] : "(none)")}{off}", p);
                return;
            case Slider s:
                Add(depth, $"[slider] {s.Value:0.##} ({s.Minimum:0.##}-{s.Maximum:0.##}){off}", s);
                return;
            case Stepper st:
                Add(depth, $"[stepper] {st.Value:0.##}{off}", st);
                return;
            case ProgressBar pb:
                Add(depth, $"[progress {pb.Progress:P0}]", pb);
                return;
            case ActivityIndicator a:
                if (a.IsRunning) Add(depth, "(loading)", a);
                return;
            case WebView w:
                WalkWeb(w, depth);
                return;
            case ListView lv:
                WalkList(lv, lv.ItemsSource, lv.ItemTemplate, lv.IsGroupingEnabled, lv.GroupHeaderTemplate, null, depth);
                return;
            case ItemsView iv:
                var grouped = iv is GroupableItemsView { IsGrouped: true };
                if (iv is StructuredItemsView { Header: View header }) Walk(Adopt(header, iv), depth);
                WalkList(iv, iv.ItemsSource, iv.ItemTemplate, grouped, (iv as GroupableItemsView)?.GroupHeaderTemplate, iv.EmptyView, depth);
                if (iv is StructuredItemsView { Footer: View footer }) Walk(Adopt(footer, iv), depth);
                return;
        }
        // A container: its children, with a [tap] mark on the first label inside when it is tappable.
        var start = all.Count;
        var tappable = e is View tv && HasTaps(tv);
        foreach (var child in Children(e)) Walk(child, depth);
        if (!tappable) return;
        if (all.Count > start && all[start].Element is Label first && Resolve(first) != null)
        {
            if (!all[start].Text.EndsWith("[tap]")) all[start] = all[start] with { Text = all[start].Text + " [tap]" };
            return;
        }
        // A line of its own, above the children.
        for (var i = start; i < all.Count; i++) all[i] = all[i] with { Depth = all[i].Depth + 1 };
        all.Insert(start, new ScreenLine(depth, "[tap]" + off, e, Resolve(e)));
    }

    private static IEnumerable<Element> Children(Element e) =>
        e is IVisualTreeElement tree ? tree.GetVisualChildren().OfType<Element>() : Enumerable.Empty<Element>();

    private static IEnumerable<Element> Descendants(Element e) => Children(e).SelectMany(c => new[] { c }.Concat(Descendants(c)));

    /// <summary>MAUI lists make no item views without native handlers: they are built here from the templates, once per item.</summary>
    private void WalkList(Element list, IEnumerable source, DataTemplate template, bool grouped, DataTemplate headerTemplate, object empty, int depth)
    {
        var items = source?.Cast<object>().ToList() ?? new List<object>();
        if (items.Count == 0)
        {
            if (empty is View emptyView) Walk(Adopt(emptyView, list), depth);
            else if (empty != null) Add(depth, empty.ToString(), list, null);
            return;
        }
        for (var g = 0; g < items.Count; g++)
        {
            if (!grouped) { WalkItem(list, items[g], template, 0, g, depth + 1); continue; }
            if (headerTemplate != null) WalkItem(list, items[g], headerTemplate, g, -1, depth + 1);
            var i = 0;
            foreach (var item in items[g] as IEnumerable ?? Array.Empty<object>()) WalkItem(list, item, template, g, i++, depth + 2);
        }
    }

    private void WalkItem(Element list, object item, DataTemplate template, int group, int index, int depth)
    {
        if (item == null) return;
        if (template is DataTemplateSelector selector) template = selector.SelectTemplate(item, list);
        // Unlike a handler-backed list, which recycles item views, every item here keeps one view
        // built from its template for as long as the list lives; views are keyed by the item
        // itself, so equal items share one view, and a view is rebuilt only when the chosen
        // template changes.
        var cache = ItemViews.GetOrCreateValue(list);
        var key = index < 0 ? (object)("header", item) : item;
        if (!cache.TryGetValue(key, out var built) || built.Template != template)
        {
            var root = template?.CreateContent() as Element ?? new Label { Text = item.ToString() };
            // Parented first, so the item's views find the page's handler context (animations) when bound.
            root.Parent = list;
            root.BindingContext = item;
            cache[key] = built = (template, root);
            if (index >= 0) Items.AddOrUpdate(root, new ItemInfo(list, item, group, index, root));
        }
        switch (built.Root)
        {
            case ViewCell cell: if (cell.View != null) Walk(cell.View, depth); break;
            case TextCell text: Add(depth, string.Join(" ", new[] { text.Text, text.Detail }.Where(t => !string.IsNullOrEmpty(t))), text); break;
            default: Walk(built.Root, depth); break;
        }
    }

    private static View Adopt(View view, Element owner)
    {
        if (view.Parent == null) view.Parent = owner;
        return view;
    }

    private void WalkWeb(WebView w, int depth)
    {
        var url = (w.Source as UrlWebViewSource)?.Url;
        var html = (w.Source as HtmlWebViewSource)?.Html;
        Add(depth, "[web] " + (url ?? "(html)"), w);
        // Unlike a WebView, which renders the page, this fetches each http URL once per process
        // and prints only its title and up to 300 characters of text; the result, or the failure
        // message, is reused for that URL on every later render.
        if (url != null && url.StartsWith("http", StringComparison.OrdinalIgnoreCase) && !WebPages.ContainsKey(url))
        {
            // The fetch blocks the UI thread until it ends, up to the client's 5-second timeout,
            // where a device's WebView loads in the background.
            try { html = Http.GetStringAsync(url).GetAwaiter().GetResult(); }
            catch (Exception ex) { WebPages[url] = new[] { "(page failed: " + ex.Message + ")" }; }
        }
        if (url != null && WebPages.TryGetValue(url, out var known)) { foreach (var l in known) Add(depth + 1, l, w, null); return; }
        if (html == null) return;
        var title = Regex.Match(html, @"<title[^>]*>(.*?)</title>", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups[1].Value;
        var body = Regex.Replace(html, @"<(script|style|title)[^>]*>.*?</\1>", " ", RegexOptions.Singleline | RegexOptions.IgnoreCase);
        body = Flat(WebUtility.HtmlDecode(Regex.Replace(body, "<[^>]+>", " ")));
        var lines = new[] { "title: " + Flat(WebUtility.HtmlDecode(title)), body.Length > 300 ? body[..300] + "…" : body };
        if (url != null) WebPages[url] = lines;
        foreach (var l in lines) Add(depth + 1, l, w, null);
    }

    private static string Flat(string text) => Regex.Replace(text ?? "", @"\s+", " ").Trim();

    private static string ImageName(ImageSource source) => source switch
    {
        null => "(none)",
        FileImageSource f => Path.GetFileName(f.File),
        UriImageSource u => u.Uri?.ToString(),
        FontImageSource font => "glyph " + font.Glyph,
        _ => "(" + source.GetType().Name + ")",
    };

    /// <summary>A CachedImage's transformations, e.g. " (Grayscale)" on a cover not yet read.</summary>
    private static string Transformations(Image img) =>
        img is FFImageLoading.Maui.CachedImage { Transformations.Count: > 0 } c ? $" ({string.Join(", ", c.Transformations.Select(t => t.Key))})" : "";

    private static bool HasTaps(object e) => Taps(e).Any();

    private static IEnumerable<TapGestureRecognizer> Taps(object e) => e switch
    {
        View v => v.GestureRecognizers.OfType<TapGestureRecognizer>(),
        GestureElement g => g.GestureRecognizers.OfType<TapGestureRecognizer>(),
        _ => Enumerable.Empty<TapGestureRecognizer>(),
    };

    private static void FireTaps(object target, View sender)
    {
        // Every tap recognizer on the target fires on a single tap, whatever its
        // NumberOfTapsRequired or Buttons.
        foreach (var tap in Taps(target).ToList()) SendTapped.Invoke(tap, new object[] { sender, null });
    }

    /// <summary>What a tap on the element does: the first control, recognizer or list item met going up from it.</summary>
    public static Func<string> Resolve(Element e)
    {
        for (var a = e; a != null && a is not Page; a = a.Parent)
        {
            if (a is VisualElement { IsEnabled: false }) return () => "(disabled)";
            switch (a)
            {
                // a touch control first: its TouchesEnded raises Tapped, then Clicked
                case ITouchAction touch when a is View view: return () => { touch.TouchesBegan(); touch.TouchesEnded(view); return null; };
                case Button b: return () => { b.SendClicked(); return null; };
                case ImageButton ib: return () => { ib.SendClicked(); return null; };
                case CheckBox c: return () => { c.IsChecked = !c.IsChecked; return null; };
                case Switch sw: return () => { sw.IsToggled = !sw.IsToggled; return null; };
                case RadioButton r: return () => { r.IsChecked = true; return null; };
                // A picker tap lists the items instead of opening the platform's chooser.
                case Picker p: return () => "items: " + string.Join(" | ", p.Items) + "  (type N TEXT to choose)";
                // Tapping an input only prints a hint; unlike a device, it neither focuses the
                // view nor opens a keyboard.
                case InputView: return () => "(type N TEXT to write here)";
                case Span span when HasTaps(span): return () => { FireTaps(span, span.Parent?.Parent as View); return null; };
                case View v when HasTaps(v): return () => { FireTaps(v, v); return null; };
            }
            if (Items.TryGetValue(a, out var info)) return SelectItem(info);
        }
        return null;
    }

    private static Func<string> SelectItem(ItemInfo info)
    {
        switch (info.List)
        {
            case ListView lv:
                var cell = info.Root as Cell;
                return () => { lv.NotifyRowTapped(info.Group, info.Index, cell); return null; };
            case SelectableItemsView sv when sv.SelectionMode == SelectionMode.Multiple:
                return () => { if (!sv.SelectedItems.Remove(info.Item)) sv.SelectedItems.Add(info.Item); return null; };
            case SelectableItemsView sv when sv.SelectionMode == SelectionMode.Single:
                return () => { sv.SelectedItem = info.Item; return null; };
            case CarouselView cv:
                return () => { cv.CurrentItem = info.Item; cv.Position = info.Index; return null; };
        }
        return null;
    }

    /// <summary>`type N TEXT`: writes into an entry (focus, text, leave), picks a picker item, or sets a slider/stepper.</summary>
    public static string Type(object element, string text)
    {
        switch (element)
        {
            // The whole text arrives in one assignment between setting and clearing focus, cut to
            // MaxLength, so TextChanged fires once rather than once a keystroke as from a device
            // keyboard; a disabled or read-only input falls through to "not a writable line".
            case InputView input when input.IsEnabled && !input.IsReadOnly:
                ((IView)input).IsFocused = true;
                input.Text = input.MaxLength >= 0 && text.Length > input.MaxLength ? text[..input.MaxLength] : text;
                ((IView)input).IsFocused = false;
                return null;
            case Picker p:
                var index = p.Items.IndexOf(text);
                if (index < 0) index = p.Items.ToList().FindIndex(x => x.Contains(text, StringComparison.OrdinalIgnoreCase));
                if (index < 0) return "no item matches: " + text;
                p.SelectedIndex = index;
                return null;
            case Slider s: s.Value = double.Parse(text); return null;
            case Stepper st: st.Value = double.Parse(text); return null;
        }
        return "not a writable line";
    }

    /// <summary>The view a press, release or long press reaches: a touch control, button or long-press view up from the element.</summary>
    public static Element Pressable(object element)
    {
        for (var a = element as Element; a != null && a is not Page; a = a.Parent)
            if (a is ITouchAction or Button or ImageButton or Syncfusion.Maui.Core.SfEffectsView) return a;
        return null;
    }
}
