// The stand-in phone: what Android's hardware and services would hold or show, kept here so that
// the host program and the tests can set it up, answer it and read it. Not part of any Android API.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Android.Content;
using Android.Util;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Platform = Xamarin.Forms.Platform.Android.Platform;

namespace AndroidStandIn
{
    public static class Phone
    {
        /// <summary>
        /// The app's data folder: Application.Properties are kept there.
        /// </summary>
        public static string DataDir { get; set; }

        /// <summary>
        /// A phone of 1080 x 1920 px at 3.0, so 360 x 640 dp.
        /// </summary>
        public static DisplayMetrics DisplayMetrics { get; } = new DisplayMetrics { Density = 3f, WidthPixels = 1080, HeightPixels = 1920 };

        public static ClipData Clip { get; set; }
        public static string ClipText => Clip?.GetItemAt(0).Text;
        public static List<long> Vibrations { get; } = new List<long>();
        public static Android.Graphics.Color? StatusBarColor { get; set; }
        public static List<Intent> StartedIntents { get; } = new List<Intent>();
        public static bool MobileAdsStarted { get; set; }
        public static List<string> AdRequests { get; } = new List<string>();

        /// <summary>
        /// Whether NFC is switched on in the phone's settings.
        /// </summary>
        public static bool NfcEnabled { get; set; } = true;

        /// <summary>
        /// The phone as the app starts, keeping its data in the given folder: nothing recorded
        /// yet. Its settings (screen, NFC) stay as they are.
        /// </summary>
        public static void Reset(string dataDir)
        {
            DataDir = dataDir;
            Clip = null;
            Vibrations.Clear();
            StatusBarColor = null;
            StartedIntents.Clear();
            MobileAdsStarted = false;
            AdRequests.Clear();
        }
    }

    /// <summary>
    /// An alert on the screen, waiting for the user to press one of its buttons.
    /// </summary>
    public class Alert
    {
        readonly AlertArguments arguments;

        public Alert(AlertArguments arguments)
        {
            this.arguments = arguments;
        }

        public string Title => arguments.Title;
        public string Message => arguments.Message;
        public string Accept => arguments.Accept;
        public string Cancel => arguments.Cancel;

        /// <summary>
        /// Presses the accept button (true) or the cancel button (false).
        /// </summary>
        public void Answer(bool accept)
        {
            Screen.Alerts.Remove(this);
            arguments.SetResult(accept);
        }

        public override string ToString() => $"[Alert] {Title}: {Message} [{string.Join("] [", new[] { Accept, Cancel }.Where(b => b != null))}]";
    }

    /// <summary>
    /// What the phone shows: the main page, the pages over it (modal pages and popups, the last on
    /// top) and the alerts.
    /// </summary>
    public static class Screen
    {
        static readonly HashSet<Page> covering = new HashSet<Page>();

        public static Page Main { get; internal set; }

        /// <summary>
        /// The page the main page shows: the Shell's current page.
        /// </summary>
        public static Page Shown { get; private set; }

        public static List<Page> Over { get; } = new List<Page>();
        public static List<Alert> Alerts { get; } = new List<Alert>();

        /// <summary>
        /// The page on top, the one a person sees and touches.
        /// </summary>
        public static Page Top => Over.LastOrDefault() ?? Shown;

        internal static void Clear()
        {
            Main = Shown = null;
            Over.Clear();
            Alerts.Clear();
            covering.Clear();
        }

        internal static void ShowMain(Page main)
        {
            Main = main;
            Platform.Attach(main);
            var current = main;
            // The Shell shows its tab's top page, made when the tab is first shown; its modal
            // pages are shown over it.
            if (main is Shell shell)
            {
                var section = shell.CurrentItem.CurrentItem;
                current = section.Stack.Count > 1 ? section.Stack.Last() : ((IShellContentController)section.CurrentItem).GetOrCreateContent();
            }
            if (current == Shown)
                return;
            Shown?.SendDisappearing();
            Shown = current;
            Platform.Attach(current);
            current.SendAppearing();
        }

        /// <summary>
        /// A modal page covers the page below it, which disappears until the modal page goes.
        /// </summary>
        internal static void ShowOver(Page page)
        {
            (Over.LastOrDefault(covering.Contains) ?? Shown)?.SendDisappearing();
            covering.Add(page);
            Show(page);
        }

        /// <summary>
        /// Shows a page over the others, as a popup is: the pages below stay.
        /// </summary>
        public static void Show(Page page)
        {
            Platform.Attach(page);
            Over.Add(page);
            page.SendAppearing();
        }

        public static void Hide(Page page)
        {
            Over.Remove(page);
            page.SendDisappearing();
            if (covering.Remove(page))
                (Over.LastOrDefault(covering.Contains) ?? Shown)?.SendAppearing();
        }

        /// <summary>
        /// The screen as text: each page with the texts it shows, then the alerts.
        /// </summary>
        public static string Dump()
        {
            var text = new StringBuilder();
            if (Main is Shell shell)
                text.AppendLine($"[Tabs] {string.Join(" | ", shell.CurrentItem.Items.Select(s => s == shell.CurrentItem.CurrentItem ? $"*{s.Title}*" : s.Title))}");
            foreach (var page in new[] { Shown }.Concat(Over).Where(p => p != null))
            {
                text.AppendLine($"[{(page == Shown ? "Page" : covering.Contains(page) ? "Modal" : "Popup")}] {page.GetType().Name} {page.Title}".TrimEnd());
                DumpElement(page, text, "  ");
            }
            foreach (var alert in Alerts)
                text.AppendLine(alert.ToString());
            return text.ToString();
        }

        static void DumpElement(Element element, StringBuilder text, string indent)
        {
            if (element is VisualElement visual && !visual.IsVisible)
                return;
            var line = Describe(element);
            if (!string.IsNullOrWhiteSpace(line))
                text.AppendLine(indent + line);
            if (element is ItemsView items && items.ItemsSource != null)
            {
                foreach (var item in items.ItemsSource.Cast<object>())
                {
                    var template = items.ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, items) : items.ItemTemplate;
                    if (template?.CreateContent() is View row)
                    {
                        row.BindingContext = item;
                        text.AppendLine(indent + "- " + string.Join(" ", Texts(row)));
                    }
                }
            }
            foreach (var child in ((IElementController)element).LogicalChildren)
                DumpElement(child, text, indent);
        }

        static IEnumerable<string> Texts(Element element)
        {
            if (element is VisualElement visual && !visual.IsVisible)
                return Enumerable.Empty<string>();
            return new[] { Describe(element) }.Where(t => !string.IsNullOrWhiteSpace(t))
                .Concat(((IElementController)element).LogicalChildren.SelectMany(Texts));
        }

        static string Describe(Element element)
        {
            switch (element)
            {
                case Label label: return label.FormattedText?.ToString() ?? label.Text;
                case Button button: return $"[{button.Text}{(button.IsEnabled ? "" : " (disabled)")}]";
                case Entry entry: return $"{entry.Placeholder}: {(entry.IsPassword ? new string('*', entry.Text?.Length ?? 0) : entry.Text)}";
                case Switch toggle: return toggle.IsToggled ? "(on)" : "(off)";
                case Image image: return image.Source is FileImageSource file ? $"<{file.File}>" : null;
                default: return element.GetType().GetProperty("Text")?.GetValue(element) as string;
            }
        }
    }
}
