// Part of the phone stand-in: what a person sees on the current page and what they do on it.
// A list has no renderer here, so its items are built from the list's template, one view per item.
using System.Collections;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using Microsoft.Maui.Controls.Internals;

namespace MauiHost;

/// <summary>The views built for each list's items, kept while the items stay the same.</summary>
sealed class ItemViews
{
    readonly ConditionalWeakTable<ItemsView, Dictionary<object, View>> _views = new();

    public List<(object Item, View View)> For(ItemsView list)
    {
        var result = new List<(object, View)>();
        if (list.ItemsSource is not IEnumerable items)
            return result;
        var views = _views.GetOrCreateValue(list);
        foreach (var item in items)
        {
            if (item is null) continue;
            if (!views.TryGetValue(item, out var view))
            {
                var template = list.ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, list) : list.ItemTemplate;
                view = template?.CreateContent() as View ?? new Label { Text = item.ToString() };
                view.BindingContext = item;
                list.AddLogicalChild(view);
                views[item] = view;
            }
            result.Add((item, view));
        }
        return result;
    }
}

public sealed partial class PhoneHost
{
    static readonly FieldInfo? NamesField = typeof(NameScope).GetField("_values", BindingFlags.NonPublic | BindingFlags.Instance);
    static readonly MethodInfo? SendTapped = typeof(TapGestureRecognizer).GetMethod("SendTapped", BindingFlags.NonPublic | BindingFlags.Instance);

    /// <summary>
    /// The x:Names an element has in the name scopes above it, the page's last: a control's own
    /// XAML may name its root too.
    /// </summary>
    static List<string> NamesOf(Element element)
    {
        var result = new List<string>();
        for (Element? e = element; e is not null; e = e.Parent)
            if (NameScope.GetNameScope(e) is NameScope scope && NamesField?.GetValue(scope) is Dictionary<object, string> names &&
                names.TryGetValue(element, out var name))
                result.Add(name);
        return result;
    }

    static string? NameOf(Element element) => NamesOf(element).LastOrDefault();

    /// <summary>Every element of the page in the order a person reads them, list items included.</summary>
    IEnumerable<(Element Element, bool Hidden, int Depth, int? Item)> Walk(Element root, bool hidden = false, int depth = 0, int? item = null)
    {
        if (root is VisualElement { IsVisible: false })
            hidden = true;
        yield return (root, hidden, depth, item);
        if (root is IXVIRO.Mobile.Controls.OutlinedEntry)
            yield break;
        if (root is ItemsView list)
        {
            var i = 0;
            foreach (var (_, view) in _items.For(list))
            {
                i++;
                foreach (var child in Walk(view, hidden, depth + 1, i))
                    yield return child;
            }
            yield break;
        }
        foreach (var child in ((IVisualTreeElement)root).GetVisualChildren().OfType<Element>())
            foreach (var e in Walk(child, hidden, depth + 1, item))
                yield return e;
    }

    /// <summary>An element's line on the screen; a list is given its number (from 1) when it has one.</summary>
    static string? Describe(Element e, int number = 0)
    {
        var name = NameOf(e) is { } n ? $" {n}" : "";
        return e switch
        {
            IXVIRO.Mobile.Controls.OutlinedEntry o => $"entry{name}: \"{o.Text}\" ({o.Label})",
            Label l => $"label{name}: {l.Text ?? l.FormattedText?.ToString()}",
            Button b => $"button{name}: {b.Text}{(b.IsEnabled ? "" : " (disabled)")}",
            ImageButton => $"imagebutton{name}",
            Entry en => $"entry{name}: \"{en.Text}\"{(string.IsNullOrEmpty(en.Placeholder) ? "" : $" ({en.Placeholder})")}",
            Editor ed => $"editor{name}: \"{ed.Text}\"",
            Picker p => $"picker{name}: {(p.SelectedItem is { } s && p.ItemDisplayBinding is Binding b ? Display(s, b.Path) : p.SelectedItem?.ToString()) ?? "(none)"} of [{string.Join(" | ", PickerItems(p))}]",
            CheckBox c => $"checkbox{name}: {(c.IsChecked ? "on" : "off")}",
            Switch s => $"switch{name}: {(s.IsToggled ? "on" : "off")}",
            ItemsView list => $"list{(number > 0 ? $" {number}" : "")}{name}: {(list.ItemsSource as IEnumerable)?.Cast<object>().Count() ?? 0} item(s)",
            GraphicsView => $"drawing{name}",
            WebView w => $"webview{name}: {HostWebViewHandler.Describe(w)}",
            Image { Source: UriImageSource u } => $"image{name}: {u.Uri}",
            Image => null,
            ActivityIndicator a => a.IsRunning ? $"busy{name}" : null,
            _ => null
        };
    }

    static List<string> PickerItems(Picker picker)
    {
        if (picker.ItemsSource is IEnumerable source)
            return source.Cast<object>().Select(o => picker.ItemDisplayBinding is Binding b ? Display(o, b.Path) : o?.ToString() ?? "").ToList();
        return picker.Items.ToList();
    }

    static string Display(object item, string path) =>
        item.GetType().GetProperty(path)?.GetValue(item)?.ToString() ?? item.ToString() ?? "";

    void Show()
    {
        var page = Visible(_window.Page!);
        var text = new StringBuilder($"== {page.Title ?? page.GetType().Name} ({page.GetType().Name})");
        int? item = null;
        var lists = Lists(page);
        foreach (var (e, hidden, depth, i) in Walk(page))
        {
            if (i != item && i is not null)
                text.Append($"\n  -- item {i}");
            item = i;
            if (Describe(e, e is ItemsView l ? lists.IndexOf(l) + 1 : 0) is { } line)
                text.Append('\n').Append(new string(' ', 2 + (i is null ? 0 : 2))).Append(line).Append(hidden ? " (hidden)" : "");
        }
        Log.Write(text.ToString());
    }

    /// <summary>
    /// An element by x:Name, text, label (an input's: the label above it) or placeholder, visible
    /// ones first; "TEXT@N" looks only in list item N.
    /// </summary>
    Element? Find(string what, Func<Element, bool>? kind = null)
    {
        int? item = null;
        var at = what.LastIndexOf('@');
        if (at > 0 && int.TryParse(what[(at + 1)..], out var n))
        {
            item = n;
            what = what[..at];
        }
        var candidates = Walk(Visible(_window.Page!)).Where(c => item is null || c.Item == item).ToList();
        // An entry or picker with no name of its own goes by the label just above it.
        var above = new Dictionary<Element, string?>();
        string? last = null;
        foreach (var (e, _, _, _) in candidates)
            if (e is Label l) last = l.Text;
            else if (e is InputView or Picker) above[e] = last;
        bool Matches(Element e) =>
            NamesOf(e).Contains(what) ||
            above.TryGetValue(e, out var label) && string.Equals(label, what, StringComparison.OrdinalIgnoreCase) ||
            e is Button b && string.Equals(b.Text, what, StringComparison.OrdinalIgnoreCase) ||
            e is Label l && string.Equals(l.Text, what, StringComparison.OrdinalIgnoreCase) ||
            e is Entry en && string.Equals(en.Placeholder, what, StringComparison.OrdinalIgnoreCase) ||
            e is Picker p && string.Equals(p.Title, what, StringComparison.OrdinalIgnoreCase) ||
            e is IXVIRO.Mobile.Controls.OutlinedEntry o && string.Equals(o.Label, what, StringComparison.OrdinalIgnoreCase) ||
            string.Equals(e.AutomationId, what, StringComparison.OrdinalIgnoreCase);
        var found = candidates.Where(c => Matches(c.Element) && (kind is null || kind(c.Element))).ToList();
        return (found.FirstOrDefault(c => !c.Hidden).Element ?? found.FirstOrDefault().Element);
    }

    void Tap(string what)
    {
        if (Find(what) is null && HostWebViewHandler.Tap(Visible(_window.Page!), what))
            return;
        var element = Find(what) ?? throw new HostCommandException($"nothing to tap called {what}");
        if (element is VisualElement { IsEnabled: false })
            throw new HostCommandException($"{what} is disabled");
        switch (element)
        {
            case Button button:
                ((IButtonController)button).SendPressed();
                ((IButtonController)button).SendClicked();
                ((IButtonController)button).SendReleased();
                return;
            case ImageButton image:
                ((IButtonController)image).SendPressed();
                ((IButtonController)image).SendClicked();
                ((IButtonController)image).SendReleased();
                return;
        }
        // Anything else is tapped through the nearest tap gesture on it or above it.
        for (Element? e = element; e is not null; e = e.Parent)
            if (e is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault() is { } tap)
            {
                SendTapped?.Invoke(tap, [view, null]);
                return;
            }
        throw new HostCommandException($"{what} does not respond to a tap");
    }

    void Type(string what, string text)
    {
        if (Find(what, e => e is InputView or IXVIRO.Mobile.Controls.OutlinedEntry) is null && HostWebViewHandler.Type(Visible(_window.Page!), what, text))
            return;
        var element = Find(what, e => e is InputView or IXVIRO.Mobile.Controls.OutlinedEntry) ?? throw new HostCommandException($"no entry called {what}");
        if (element is IXVIRO.Mobile.Controls.OutlinedEntry outlined)
        {
            outlined.Text = text;
            return;
        }
        var input = (InputView)element;
        input.Focus();
        input.Text = text;
        if (input is Entry entry)
            entry.SendCompleted();
        input.Unfocus();
    }

    void Pick(string what, string choice)
    {
        var picker = Find(what, e => e is Picker) as Picker ?? throw new HostCommandException($"no picker called {what}");
        var items = PickerItems(picker);
        var index = items.FindIndex(i => string.Equals(i, choice, StringComparison.OrdinalIgnoreCase));
        if (index < 0 && int.TryParse(choice, out var n)) index = n - 1;
        if (index < 0 || index >= items.Count)
            throw new HostCommandException($"{what} has no item {choice}");
        picker.SelectedIndex = index;
    }

    /// <summary>The page's visible lists in reading order: list 1, 2, ... of show and item.</summary>
    List<ItemsView> Lists(Page page) => Walk(page).Select(c => c.Element).OfType<ItemsView>().Where(l => l.IsVisible).ToList();

    /// <summary>Taps list item N (from 1) of the page's list L (the first unless named).</summary>
    void SelectItem(int n, int l = 1)
    {
        var list = Lists(Visible(_window.Page!)).ElementAtOrDefault(l - 1)
            ?? throw new HostCommandException(l == 1 ? "no list on this page" : $"no list {l} on this page");
        var items = _items.For(list);
        if (n < 1 || n > items.Count)
            throw new HostCommandException($"the list has {items.Count} item(s)");
        var (item, view) = items[n - 1];
        if (list is SelectableItemsView selectable && selectable.SelectionMode != SelectionMode.None)
        {
            selectable.SelectedItem = item;
            return;
        }
        if (Walk(view).Select(c => c.Element).OfType<View>().FirstOrDefault(v => v.GestureRecognizers.OfType<TapGestureRecognizer>().Any()) is { } tappable)
        {
            SendTapped?.Invoke(tappable.GestureRecognizers.OfType<TapGestureRecognizer>().First(), [tappable, null]);
            return;
        }
        throw new HostCommandException($"item {n} does not respond to a tap");
    }

    /// <summary>A finger stroke on a drawing surface: down at the first point, along the rest, up at the last.</summary>
    void Draw(string what, string points)
    {
        var view = Find(what, e => e is GraphicsView) as IGraphicsView ?? throw new HostCommandException($"no drawing surface called {what}");
        var stroke = points.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(p =>
        {
            var xy = p.Split(',');
            return new PointF(float.Parse(xy[0], System.Globalization.CultureInfo.InvariantCulture), float.Parse(xy[1], System.Globalization.CultureInfo.InvariantCulture));
        }).ToList();
        if (stroke.Count == 0)
            throw new HostCommandException("a stroke needs points");
        LayOut((View)view);
        view.StartInteraction([stroke[0]]);
        foreach (var point in stroke.Skip(1))
            view.DragInteraction([point]);
        view.EndInteraction([stroke[^1]], true);
        Log.Write($"[phone] drew {stroke.Count} point(s) on {what}");
    }

    /// <summary>
    /// Views get no layout pass here, so a surface under the finger is given the size a 411 x 891
    /// phone screen leaves it: the width inside the paddings and margins around it, the height
    /// asked for by it or by its containers (less their padding), at most the screen's.
    /// </summary>
    static void LayOut(View view)
    {
        if (view.Width > 0 && view.Height > 0)
            return;
        double width = 411, height = 891, insetX = 0, insetY = 0;
        for (Element? e = view; e is VisualElement v; e = e.Parent)
        {
            if (v != view && v is IPadding p)
                (insetX, insetY) = (insetX + p.Padding.HorizontalThickness, insetY + p.Padding.VerticalThickness);
            if (v.HeightRequest >= 0)
                height = Math.Min(height, v.HeightRequest - insetY);
            if (v is View { Margin: var m })
                (insetX, insetY) = (insetX + m.HorizontalThickness, insetY + m.VerticalThickness);
        }
        ((IView)view).Frame = new Rect(0, 0, width - insetX, Math.Min(height, 891 - insetY));
    }
}
