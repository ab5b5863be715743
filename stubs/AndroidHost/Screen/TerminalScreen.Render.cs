// Stand-in for the Android renderers (no Android here): walks the shown Xamarin.Forms page and writes its texts,
// images and numbered controls, with the stand-in controls (InputKit CheckBox, Sharpnado tabs, SKCanvasView).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using Sharpnado.Tabs;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using InputKitCheckBox = Plugin.InputKit.Shared.Controls.CheckBox;

namespace AndroidHost
{
    public sealed partial class TerminalScreen
    {
        const BindingFlags AnyInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        static readonly Task<string> Done = Task.FromResult<string>(null);
        readonly ConditionalWeakTable<Element, Dictionary<object, Element>> _itemViews = new ConditionalWeakTable<Element, Dictionary<object, Element>>();
        StringBuilder _text;
        List<Control> _building;

        sealed class Control
        {
            public int Number;
            public string Text;
            public bool Disabled;
            public Func<string[], Task<string>> Tap;
            public Func<string, string> Type;
        }

        // The current screen as text; also renumbers the controls that tap/type refer to.
        public string Render()
        {
            _text = new StringBuilder();
            _building = new List<Control>();
            try
            {
                EnablePages();
                if (Headless.Dialogs.Count > 0)
                    RenderDialog(Headless.Dialogs[Headless.Dialogs.Count - 1]);
                else if (TopPage() is Page page)
                    RenderPage(page);
                else
                    Line("=== (no page) ===");
                if (_pick != null)
                    Line("(waiting for a file: " + _pickPrompt + "; pick <path> or pick)");
                _controls = _building;
                _rendered = true;
                return _text.ToString();
            }
            finally
            {
                _text = null;
                _building = null;
            }
        }

        static Page TopPage()
        {
            var main = Application.Current?.MainPage;
            if (main == null)
                return null;
            // Only a NavigationPage is followed to its current page. A TabbedPage, FlyoutPage or
            // other multi-page is rendered as the page itself, and the walk visits all of its
            // logical child pages, where a phone shows only the selected one.
            var page = main.Navigation.ModalStack.LastOrDefault() ?? main;
            while (true)
            {
                if (page is NavigationPage navigation && navigation.CurrentPage != null)
                    page = navigation.CurrentPage;
                else
                    return page;
            }
        }

        void RenderDialog(HeadlessDialog dialog)
        {
            Line("=== " + dialog.Kind + ": " + dialog.Title + " ===");
            if (!string.IsNullOrEmpty(dialog.Message))
                Line(dialog.Message);
            for (var i = 0; i < dialog.Buttons.Count; i++)
            {
                var index = i;
                AddControl("button", dialog.Buttons[i], false, _ =>
                {
                    dialog.Answer(index);
                    return Done;
                });
            }
        }

        void RenderPage(Page page)
        {
            Line("=== " + Title(page) + " ===");
            VisitChildren(page, false, false);
        }

        static string Title(Page page) => string.IsNullOrWhiteSpace(page.Title) ? page.GetType().Name : page.Title;

        void Visit(Element element, bool controlsOnly, bool blocked)
        {
            if (element is VisualElement visual)
            {
                if (!visual.IsVisible)
                    return;
                blocked |= !visual.IsEnabled || visual.InputTransparent;
            }
            if (element is View view && VisitControl(view, blocked))
                return;
            if (element is View tapped && tapped.GestureRecognizers.Any(IsTap))
            {
                AddControl("tap", Summary(tapped), blocked, _ =>
                {
                    RunGestures(tapped);
                    return Done;
                });
                VisitChildren(tapped, true, blocked);
                return;
            }
            switch (element)
            {
                case Label label:
                    if (!controlsOnly && LabelText(label) is string text && text.Trim().Length > 0)
                        Line(text);
                    return;
                case Image image:
                    if (!controlsOnly && image.Source != null)
                        Line(ImageText(image.Source));
                    return;
                case ActivityIndicator indicator:
                    if (!controlsOnly && indicator.IsRunning)
                        Line("(busy)");
                    return;
                case ProgressBar bar:
                    if (!controlsOnly)
                        Line("(progress " + Math.Round(bar.Progress * 100) + "%)");
                    return;
                case ItemsView items:
                    VisitItems(items, controlsOnly, blocked);
                    return;
                case TabHostView tabs:
                    VisitTabs(tabs, controlsOnly, blocked);
                    return;
            }
            VisitChildren(element, controlsOnly, blocked);
        }

        void VisitChildren(Element element, bool controlsOnly, bool blocked)
        {
            foreach (var child in Children(element))
                Visit(child, controlsOnly, blocked);
        }

        // Logical children in reading order (grid cells by row, then column).
        static IReadOnlyList<Element> Children(Element element)
        {
            var children = ((IElementController)element).LogicalChildren.ToList();
            if (element is Grid)
                children = children.OrderBy(c => Grid.GetRow(c)).ThenBy(c => Grid.GetColumn(c)).ToList();
            return children;
        }

        // Controls the user acts on directly; true when handled.
        bool VisitControl(View view, bool blocked)
        {
            switch (view)
            {
                case Button button:
                    var buttonText = string.IsNullOrEmpty(button.Text) && button.ImageSource != null ? ImageText(button.ImageSource) : button.Text;
                    // A tap sends only Clicked. A platform button also raises Pressed before it
                    // and Released after it, and those two never fire here.
                    AddControl("button", buttonText, blocked, _ =>
                    {
                        ((IButtonController)button).SendClicked();
                        return Done;
                    });
                    return true;
                case Entry entry:
                    AddInput("entry", entry, entry.Text, entry.Placeholder, entry.IsPassword, blocked, () => ((IEntryController)entry).SendCompleted());
                    return true;
                case Editor editor:
                    AddInput("editor", editor, editor.Text, editor.Placeholder, false, blocked, () => ((IEditorController)editor).SendCompleted());
                    return true;
                case Switch toggle:
                    AddControl(toggle.IsToggled ? "switch on" : "switch off", "", blocked, _ =>
                    {
                        toggle.IsToggled = !toggle.IsToggled;
                        return Done;
                    });
                    return true;
                case CheckBox check:
                    AddControl(check.IsChecked ? "checkbox on" : "checkbox off", "", blocked, _ =>
                    {
                        check.IsChecked = !check.IsChecked;
                        return Done;
                    });
                    return true;
                case SKCanvasView canvas:
                    var size = CanvasSize(canvas);
                    var number = _building.Count + 1;
                    AddControl("canvas", size.Width + "x" + size.Height, blocked, args => Task.FromResult(TapCanvas(canvas, number, args)));
                    return true;
                case InputKitCheckBox box:
                    AddControl(box.IsChecked ? "checkbox on" : "checkbox off", "", blocked, _ =>
                    {
                        RunGestures(box);
                        return Done;
                    });
                    return true;
            }
            return false;
        }

        void AddInput(string kind, InputView input, string text, string placeholder, bool password, bool blocked, Action completed)
        {
            var shown = string.IsNullOrEmpty(text) ? "<" + placeholder + ">" : password ? new string('*', text.Length) : text;
            if (input.IsReadOnly)
                shown += " (read-only)";
            var control = AddControl(kind, shown, blocked, null);
            // The whole text is set in one step and Completed is sent right after. A keyboard
            // changes the text key by key and sends Completed only when its done key is pressed.
            control.Type = value =>
            {
                if (input.IsReadOnly)
                    return "Control " + control.Number + " is read-only.";
                input.Text = value;
                completed();
                return null;
            };
        }

        void VisitTabs(TabHostView host, bool controlsOnly, bool blocked)
        {
            var selected = host.SelectedIndex;
            var index = 0;
            foreach (var child in Children(host))
            {
                if (!(child is TabItem tab))
                {
                    Visit(child, controlsOnly, blocked);
                    continue;
                }
                var tabIndex = index++;
                if (!tab.IsVisible)
                    continue;
                var label = (tab as BottomTabItem)?.Label;
                if (string.IsNullOrEmpty(label))
                    label = Summary(tab);
                if (string.IsNullOrEmpty(label))
                    label = tab.GetType().Name;
                AddControl(tabIndex == selected ? "tab*" : "tab", label, blocked, _ =>
                {
                    host.SelectedIndex = tabIndex;
                    return Done;
                });
            }
        }

        void VisitItems(ItemsView items, bool controlsOnly, bool blocked)
        {
            // Each item gets a view and is listed, with no virtualization. The Header, Footer and
            // EmptyView that a CollectionView would show are not rendered, so an empty source
            // prints nothing.
            var source = items.ItemsSource?.Cast<object>().ToList() ?? new List<object>();
            var views = _itemViews.GetOrCreateValue(items);
            var used = new HashSet<object>();
            foreach (var item in source)
            {
                var view = ItemView(items, items.ItemTemplate, item, views, used);
                if (view is VisualElement visual && !visual.IsVisible)
                    continue;
                var selectable = items as SelectableItemsView;
                var selected = selectable?.SelectionMode == SelectionMode.Single && Equals(selectable.SelectedItem, item);
                var itemBlocked = blocked || (view is VisualElement itemVisual && (!itemVisual.IsEnabled || itemVisual.InputTransparent));
                AddControl(selected ? "item*" : "item", view != null ? Summary(view) : item?.ToString(), itemBlocked, _ =>
                {
                    // Only single selection is acted on. In multiple selection mode, a tap neither
                    // adds the item to SelectedItems nor marks it, unlike a platform
                    // CollectionView.
                    if (selectable?.SelectionMode == SelectionMode.Single)
                        selectable.SelectedItem = item;
                    if (view is View itemView)
                        RunGestures(itemView);
                    return Done;
                });
                if (view != null)
                    VisitChildren(view, true, itemBlocked);
            }
            foreach (var stale in views.Keys.Where(k => !used.Contains(k)).ToList())
                views.Remove(stale);
        }

        // The view a renderer would build for an item: the template's content bound to the item, kept per item.
        Element ItemView(Element owner, DataTemplate template, object item, Dictionary<object, Element> views, HashSet<object> used)
        {
            if (template == null || item == null)
                return null;
            used.Add(item);
            if (views.TryGetValue(item, out var existing))
                return existing;
            var element = template.CreateContent() as View;
            if (element == null)
                return null;
            element.BindingContext = item;
            element.Parent = owner;
            views[item] = element;
            return element;
        }

        static bool IsTap(IGestureRecognizer gesture) => gesture is TapGestureRecognizer || gesture is ClickGestureRecognizer;

        // What the platform does on a tap: each tap/click recognizer of the view fires (command and event).
        static void RunGestures(View view)
        {
            // Each tap or click recognizer fires once per tap, whatever its NumberOfTapsRequired
            // or NumberOfClicksRequired. The platform fires a recognizer only after that many taps
            // or clicks.
            foreach (var gesture in view.GestureRecognizers.Where(IsTap).ToList())
            {
                var name = gesture is TapGestureRecognizer ? "SendTapped" : "SendClicked";
                var method = gesture.GetType().GetMethods(AnyInstance).FirstOrDefault(m => m.Name == name);
                if (method == null)
                    continue;
                var args = method.GetParameters().Select(p => p.ParameterType.IsInstanceOfType(view) ? view
                    : p.ParameterType.IsEnum ? Enum.ToObject(p.ParameterType, 1) : null).ToArray();
                try
                {
                    method.Invoke(gesture, args);
                }
                catch (TargetInvocationException e) when (e.InnerException != null)
                {
                    System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                }
            }
        }

        // The visible text inside a view, for naming tapped views and list items.
        static string Summary(Element element)
        {
            var texts = new List<string>();
            var images = new List<string>();
            Collect(element, texts, images);
            if (texts.Count == 0)
                return string.Join(" ", images);
            return string.Join(" | ", texts);
        }

        static void Collect(Element element, List<string> texts, List<string> images)
        {
            if (element is VisualElement visual && !visual.IsVisible)
                return;
            switch (element)
            {
                case Label label:
                    if (LabelText(label) is string text && text.Trim().Length > 0)
                        texts.Add(text);
                    return;
                case Button button:
                    if (!string.IsNullOrEmpty(button.Text))
                        texts.Add(button.Text);
                    return;
                case Entry entry:
                    texts.Add(string.IsNullOrEmpty(entry.Text) ? "<" + entry.Placeholder + ">" : entry.Text);
                    return;
                case Image image:
                    if (image.Source != null)
                        images.Add(ImageText(image.Source));
                    return;
                case ItemsView _:
                    return;
            }
            foreach (var child in Children(element))
                Collect(child, texts, images);
        }

        static string LabelText(Label label)
        {
            if (label.FormattedText != null)
                return string.Concat(label.FormattedText.Spans.Select(s => s.Text));
            return label.Text;
        }

        // [image <embedded resource id>] when the source can be traced to a resource or file.
        static string ImageText(ImageSource source)
        {
            string name = null;
            switch (source)
            {
                case StreamImageSource stream:
                    name = FindName(stream.Stream, 0);
                    break;
                default:
                    name = (GetProperty(source, "ResourceId") ?? GetProperty(source, "Source") ?? GetProperty(source, "File")) as string;
                    break;
            }
            return string.IsNullOrEmpty(name) ? "[image]" : "[image " + name + "]";
        }

        // Looks through the closures behind a stream delegate for the resource name it loads.
        static string FindName(object target, int depth)
        {
            if (target == null || depth > 4)
                return null;
            if (target is Delegate d)
                return FindName(d.Target, depth + 1);
            var type = target.GetType();
            if (!type.Name.Contains("<") && !type.Name.Contains("DisplayClass"))
                return null;
            foreach (var field in type.GetFields(AnyInstance))
            {
                var value = field.GetValue(target);
                if (value is string s && s.Contains("."))
                    return s;
            }
            foreach (var field in type.GetFields(AnyInstance))
            {
                var found = FindName(field.GetValue(target), depth + 1);
                if (found != null)
                    return found;
            }
            return null;
        }

        static SKSizeI CanvasSize(View view)
        {
            var width = view.Width > 0 ? view.Width : view.WidthRequest > 0 ? view.WidthRequest : 800;
            var height = view.Height > 0 ? view.Height : view.HeightRequest > 0 ? view.HeightRequest : 400;
            return new SKSizeI((int)Math.Round(width), (int)Math.Round(height));
        }

        // tap N: paint into a real surface and save it as a PNG; tap N x y: a Pressed touch at that pixel.
        string TapCanvas(SKCanvasView view, int number, string[] args)
        {
            var size = CanvasSize(view);
            if (view.Width <= 0 || view.Height <= 0)
                view.Layout(new Rectangle(0, 0, size.Width, size.Height));
            var controller = (ISKCanvasViewController)view;
            controller.SetCanvasSize(new SKSize(size.Width, size.Height));
            if (args.Length == 0)
            {
                var info = new SKImageInfo(size.Width, size.Height, SKImageInfo.PlatformColorType, SKAlphaType.Premul);
                using (var surface = SKSurface.Create(info))
                {
                    controller.OnPaintSurface(new SKPaintSurfaceEventArgs(surface, info));
                    surface.Canvas.Flush();
                    var home = Environment.GetEnvironmentVariable("HOME") ?? Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
                    var path = Path.Combine(home, "screen-canvas-" + number + ".png");
                    using (var image = surface.Snapshot())
                    using (var data = image.Encode(SKEncodedImageFormat.Png, 100))
                    using (var file = File.Create(path))
                        data.SaveTo(file);
                    Print(">> Canvas " + number + " saved to " + path);
                }
                return null;
            }
            if (args.Length != 2 || !float.TryParse(args[0], NumberStyles.Float, CultureInfo.InvariantCulture, out var x)
                || !float.TryParse(args[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var y))
                return "Usage: tap N (save the canvas) or tap N x y (touch it)";
            // Only a Pressed touch is sent. No Released follows it as a lifting finger would send,
            // so handlers waiting for the end of a touch are not reached.
            controller.OnTouch(new SKTouchEventArgs(SKTouchAction.Pressed, new SKPoint(x, y)));
            return null;
        }

        static object GetProperty(object target, string name)
        {
            try
            {
                return target?.GetType().GetProperty(name, BindingFlags.Instance | BindingFlags.Public)?.GetValue(target);
            }
            catch (AmbiguousMatchException)
            {
                return target.GetType().GetProperties().First(p => p.Name == name).GetValue(target);
            }
        }

        Control AddControl(string kind, string text, bool disabled, Func<string[], Task<string>> tap)
        {
            var control = new Control { Number = _building.Count + 1, Text = (text ?? "").Replace("\r", "").Replace("\n", " / "), Disabled = disabled, Tap = tap };
            _building.Add(control);
            Line(("[" + control.Number + "] (" + kind + ") " + control.Text).TrimEnd() + (disabled ? " (disabled)" : ""));
            return control;
        }

        void Line(string text)
        {
            _text.Append(text).Append('\n');
        }
    }
}
