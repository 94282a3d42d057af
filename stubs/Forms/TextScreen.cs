// Stand-in for Xamarin.Forms' Android renderers: the headless platform's text screen. It prints the page on top with its
// elements numbered, prints alerts, and acts on the typed commands as the user's touches would.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows.Input;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    static class TextScreen
    {
        class Item
        {
            public Element Element;
            public string Line;
            public bool Tappable;
            public ListView List;
            public int Index;
            public Cell Cell;
        }

        static readonly List<object> Alerts = new List<object>();
        static List<Item> items = new List<Item>();
        static string last;
        static object printedAlert;
        static VisualElement focused;

        internal static bool AlertOpen => Alerts.Count > 0;

        internal static void Reset()
        {
            Alerts.Clear();
            items = new List<Item>();
            last = null;
            focused = null;
        }

        internal static void Open(object alert) => Alerts.Add(alert);

        internal static void Render()
        {
            var page = HeadlessPlatform.Asleep ? null : HeadlessPlatform.TopPage();
            if (page == null) return;
            var list = new List<Item>();
            foreach (var child in page.LogicalChildren)
                Walk(child, list, false);
            var text = new StringBuilder($"=== {page.GetType().Name}: {Clean(page.Title)} ===\n");
            for (int i = 0; i < list.Count; i++)
                text.Append($"[{i + 1}] {list[i].Line}\n");
            text.Append("===");
            items = list;
            if (text.ToString() != last)
                HeadlessPlatform.Print(last = text.ToString());
            if (Alerts.Count > 0 && printedAlert != Alerts[0])
                HeadlessPlatform.Print(AlertLine(printedAlert = Alerts[0]));
        }

        static string Clean(string text) => (text ?? "").Replace("\r", "").Replace('\n', ' ');

        static string Buttons(params string[] buttons) => string.Join(" ", buttons.Where(b => b != null).Select(b => $"[{Clean(b)}]"));

        static string AlertLine(object alert) => alert is AlertArguments a
            ? $"!!! ALERT {Clean(a.Title)} | {Clean(a.Message)} | {Buttons(a.Accept, a.Cancel)}"
            : $"!!! SHEET {Clean(((ActionSheetArguments)alert).Title)} | {SheetButtons((ActionSheetArguments)alert)}";

        static string SheetButtons(ActionSheetArguments s) => Buttons(new[] { s.Destruction }.Concat(s.Buttons ?? new string[0]).Append(s.Cancel).ToArray());

        static string LabelText(Label label) => Clean(label.FormattedText != null ? string.Concat(label.FormattedText.Spans.Select(s => s.Text)) : label.Text);

        static bool Visible(Element e) => !(e is VisualElement v) || v.IsVisible;

        static IEnumerable<string> Texts(Element e)
        {
            if (!Visible(e)) yield break;
            if (e is Label label) { if (LabelText(label) != "") yield return LabelText(label); yield break; }
            foreach (var child in e.LogicalChildren)
                foreach (var text in Texts(child))
                    yield return text;
        }

        static ICommand TapCommand(View view, out object parameter)
        {
            parameter = view.GetType().GetProperty("TapCommandParameter")?.GetValue(view);
            return view.GetType().GetProperty("TapCommand")?.GetValue(view) as ICommand;
        }

        static bool IsTappable(View view) =>
            view.GestureRecognizers.OfType<TapGestureRecognizer>().Any() || TapCommand(view, out _) != null;

        static void Walk(Element e, List<Item> list, bool inTap)
        {
            if (!Visible(e)) return;
            void Add(string line) => list.Add(new Item { Element = e, Line = line });
            if (e is View view && IsTappable(view))
            {
                var texts = Texts(view).ToList();
                if (texts.Count == 0 && e is Image image) texts.Add((image.Source as FileImageSource)?.File ?? image.Source?.ToString());
                list.Add(new Item { Element = e, Line = "Tap: " + string.Join(" | ", texts), Tappable = true });
                inTap = true;
            }
            switch (e)
            {
                case Label label:
                    if (!inTap && LabelText(label) != "") Add("Label: " + LabelText(label));
                    return;
                case Entry entry: Add($"Entry: {Clean(entry.Text)} ({Clean(entry.Placeholder)})"); return;
                case Editor editor: Add($"Editor: {Clean(editor.Text)} ({Clean(editor.Placeholder)})"); return;
                case Button button: Add("Button: " + Clean(button.Text)); return;
                case ImageButton button: Add("ImageButton: " + ((button.Source as FileImageSource)?.File ?? button.Source?.ToString())); return;
                case Switch toggle: Add("Switch: " + (toggle.IsToggled ? "on" : "off")); return;
                case WebView web: Add("WebView: " + (web.Source is UrlWebViewSource url ? url.Url : System.Text.RegularExpressions.Regex.Replace((web.Source as HtmlWebViewSource)?.Html ?? "", @"(?s)(<head.*?</head>|<[^>]*>|\s)+", " ").Trim())); return;
                case Picker picker:
                    var selected = picker.SelectedIndex >= 0 && picker.SelectedIndex < picker.Items.Count ? picker.Items[picker.SelectedIndex] : "";
                    Add($"Picker: {Clean(selected)} ({Clean(picker.Title)})");
                    return;
                case DatePicker date: Add("Date: " + date.Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)); return;
                case TimePicker time: Add("Time: " + time.Time.ToString(@"hh\:mm", CultureInfo.InvariantCulture)); return;
                case ListView listView:
                    var controller = (IListViewController)listView;
                    if (controller.HeaderElement != null) Walk(controller.HeaderElement, list, inTap);
                    var cells = ((ITemplatedItemsView<Cell>)listView).TemplatedItems;
                    for (int i = 0; i < cells.Count; i++)
                    {
                        var cell = cells[i];
                        list.Add(new Item { Element = listView, List = listView, Index = i, Cell = cell, Line = "Item: " + CellText(cell) });
                    }
                    if (controller.FooterElement != null) Walk(controller.FooterElement, list, inTap);
                    return;
            }
            foreach (var child in e.LogicalChildren)
                Walk(child, list, inTap);
        }

        static string CellText(Cell cell)
        {
            IEnumerable<string> texts;
            switch (cell)
            {
                case TextCell t: texts = new[] { t.Text, t.Detail }; break;
                case ViewCell t: texts = t.View == null ? new string[0] : Texts(t.View); break;
                default: texts = new[] { cell.BindingContext?.ToString() }; break;
            }
            return string.Join(" | ", texts.Select(Clean).Where(s => s != ""));
        }

        internal static void SetFocus(VisualElement element, bool on)
        {
            if (on && focused == element) return;
            if (focused != null && (on || focused == element))
            {
                var was = focused;
                focused = null;
                was.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, false);
            }
            if (!on) return;
            focused = element;
            element.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, true);
        }

        static void Bad(string why) => HeadlessPlatform.Print("? " + why);

        internal static void Command(string line)
        {
            var parts = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0) return;
            var verb = parts[0].ToLowerInvariant();
            var app = HeadlessPlatform.App;
            switch (verb)
            {
                case "quit": HeadlessPlatform.Quit(); return;
                case "wait":
                    if (parts.Length > 1 && double.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var seconds)) HeadlessPlatform.Wait(seconds);
                    else Bad("usage: wait SECONDS");
                    return;
                case "answer": Answer(line.Trim().Substring(parts[0].Length).Trim()); return;
            }
            if (app == null) { Bad("no application loaded"); return; }
            switch (verb)
            {
                case "sleep":
                    if (HeadlessPlatform.Asleep) Bad("already asleep");
                    else HeadlessPlatform.Sleep();
                    return;
                case "resume":
                    if (!HeadlessPlatform.Asleep) Bad("not asleep");
                    else HeadlessPlatform.Resume();
                    return;
            }
            if (HeadlessPlatform.Asleep) { Bad("the app is in the background: resume"); return; }
            if (verb == "back")
            {
                if (Alerts.Count > 0) Close(Alerts[0] is AlertArguments ? (object)false : ((ActionSheetArguments)Alerts[0]).Cancel);
                else HeadlessPlatform.PressBack();
                return;
            }
            if (Alerts.Count > 0) { Bad("an alert is open: answer <button>"); return; }
            if (verb == "menu")
            {
                var flyout = HeadlessPlatform.Chain().OfType<FlyoutPage>().FirstOrDefault();
                if (flyout == null) Bad("no menu on this screen");
                else flyout.IsPresented = !flyout.IsPresented;
                return;
            }
            if (verb != "tap" && verb != "type" && verb != "pick" && verb != "toggle" && verb != "select") { Bad("unknown command: " + parts[0]); return; }
            if (parts.Length < 2 || !int.TryParse(parts[1], out var n) || n < 1 || n > items.Count) { Bad($"no element {(parts.Length > 1 ? parts[1] : "")} on this screen"); return; }
            var item = items[n - 1];
            var arg = parts.Length > 2 ? parts[2] : "";
            if (item.Element is VisualElement ve && !ve.IsEnabled) { Bad($"{n} is disabled"); return; }
            switch (verb)
            {
                case "tap": Tap(item); return;
                case "type": Type(item, arg); return;
                case "pick":
                    if (!(item.Element is Picker picker)) Bad($"{n} is not a picker");
                    else if (!int.TryParse(arg, out var index) || index < -1 || index >= picker.Items.Count) Bad($"no item {arg} in picker {n}");
                    else picker.SelectedIndex = index;
                    return;
                case "toggle":
                    if (item.Element is Switch toggle) toggle.IsToggled = !toggle.IsToggled;
                    else Bad($"{n} is not a switch");
                    return;
                case "select":
                    var source = item.List?.ItemsSource?.Cast<object>().ToList();
                    if (source == null) Bad($"{n} is not a list item");
                    else if (!int.TryParse(arg, out var row) || row < 0 || row >= source.Count) Bad($"no item {arg} in that list");
                    else item.List.SelectedItem = source[row];
                    return;
            }
        }

        static void Tap(Item item)
        {
            if (item.List != null) { ((IListViewController)item.List).NotifyRowTapped(item.Index, item.Cell); return; }
            switch (item.Element)
            {
                case View view when item.Tappable:
                    // Every TapGestureRecognizer on the view fires on a single tap here, whatever
                    // its NumberOfTapsRequired, unlike Xamarin.Forms on Android, where a
                    // recognizer that asks for two taps fires only on a double tap.
                    foreach (var tap in view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList())
                        tap.SendTapped(view);
                    var command = TapCommand(view, out var parameter);
                    if (command != null && command.CanExecute(parameter)) command.Execute(parameter);
                    return;
                case Button button: button.SendClicked(); return;
                case ImageButton button: button.SendClicked(); return;
                case Switch toggle: toggle.IsToggled = !toggle.IsToggled; return;
                case InputView _: case Picker _: case DatePicker _: case TimePicker _:
                    // Tapping an input, picker, date picker or time picker only gives it focus
                    // here, unlike the Android renderers, where tapping a picker opens a selection
                    // dialog; here the value is set with the pick or type commands.
                    SetFocus((VisualElement)item.Element, true);
                    return;
                default: Bad("nothing to tap there"); return;
            }
        }

        static void Type(Item item, string text)
        {
            switch (item.Element)
            {
                case InputView input:
                    if (input.IsReadOnly) { Bad("read-only"); return; }
                    SetFocus(input, true);
                    // The whole text is set in one step, so TextChanged fires once with the full
                    // value, unlike typing on the Android keyboard, which changes the text one key
                    // at a time.
                    input.SetValueFromRenderer(InputView.TextProperty, text);
                    SetFocus(input, false);
                    // An Entry always raises Completed after a type command here, unlike
                    // Xamarin.Forms on Android, where an Entry raises it only when the user
                    // presses the return key.
                    if (input is Entry entry) ((IEntryController)entry).SendCompleted();
                    else if (input is Editor editor) editor.SendCompleted();
                    return;
                case DatePicker date when DateTime.TryParseExact(text, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var day):
                    date.Date = day;
                    return;
                case TimePicker time when TimeSpan.TryParseExact(text, @"h\:mm", CultureInfo.InvariantCulture, out var hour):
                    time.Time = hour;
                    return;
                case DatePicker _: Bad("usage: type N yyyy-MM-dd"); return;
                case TimePicker _: Bad("usage: type N HH:mm"); return;
                default: Bad("not a text field"); return;
            }
        }

        static void Answer(string button)
        {
            if (Alerts.Count == 0) { Bad("no alert open"); return; }
            bool Is(string b) => b != null && string.Equals(b.Trim(), button, StringComparison.OrdinalIgnoreCase);
            if (Alerts[0] is AlertArguments alert)
            {
                if (Is(alert.Accept)) Close(true);
                else if (Is(alert.Cancel)) Close(false);
                else Bad($"no button {button}: {Buttons(alert.Accept, alert.Cancel)}");
                return;
            }
            var sheet = (ActionSheetArguments)Alerts[0];
            var chosen = new[] { sheet.Destruction, sheet.Cancel }.Concat(sheet.Buttons ?? new string[0]).FirstOrDefault(Is);
            if (chosen != null) Close(chosen);
            else Bad($"no button {button}: {SheetButtons(sheet)}");
        }

        static void Close(object result)
        {
            var alert = Alerts[0];
            Alerts.RemoveAt(0);
            if (alert is AlertArguments a) a.SetResult((bool)result);
            else ((ActionSheetArguments)alert).SetResult((string)result);
        }
    }
}
