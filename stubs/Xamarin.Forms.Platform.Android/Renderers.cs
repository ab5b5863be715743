// Stand-in for Xamarin.Forms.Platform.Android's renderers (Android only): the renderer base classes the head
// subclasses, and the platform's part of creating, for every element in the shown pages whose type has an
// [assembly: ExportRenderer], its renderer (SetElement, then attached to the window; detached when it leaves).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Threading;
using Android.Content;
using Android.Runtime;
using Android.Widget;
using AView = Android.Views.View;
using AViewGroup = Android.Views.ViewGroup;
using XApplication = Xamarin.Forms.Application;

namespace Xamarin.Forms.Platform.Android
{
    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }

        public TElement OldElement { get; }

        public TElement NewElement { get; }
    }

    public interface IVisualElementRenderer
    {
        VisualElement Element { get; }

        AView View { get; }

        void SetElement(VisualElement element);
    }

    public class FormsViewGroup : AViewGroup
    {
        public FormsViewGroup(Context context) : base(context)
        {
        }
    }

    public abstract class VisualElementRenderer<TElement> : FormsViewGroup, IVisualElementRenderer where TElement : VisualElement
    {
        protected VisualElementRenderer(Context context) : base(context)
        {
        }

        public TElement Element { get; private set; }

        VisualElement IVisualElementRenderer.Element => Element;

        public AView View => this;

        void IVisualElementRenderer.SetElement(VisualElement element) => SetElement((TElement)element);

        public void SetElement(TElement element)
        {
            var oldElement = Element;
            if (oldElement != null)
                oldElement.PropertyChanged -= OnElementPropertyChanged;
            Element = element;
            if (element != null)
                element.PropertyChanged += OnElementPropertyChanged;
            OnElementChanged(new ElementChangedEventArgs<TElement>(oldElement, element));
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TElement> e)
        {
        }

        protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }
    }

    public abstract class ViewRenderer<TView, TNativeView> : VisualElementRenderer<TView> where TView : View where TNativeView : AView
    {
        protected ViewRenderer(Context context) : base(context)
        {
        }

        public TNativeView Control { get; private set; }

        protected void SetNativeControl(TNativeView control)
        {
            Control = control;
            AddView(control);
        }
    }

    public class FormsEditText : EditText
    {
        public FormsEditText(Context context) : base(context)
        {
        }
    }

    public class EntryRenderer : ViewRenderer<Entry, FormsEditText>
    {
        public EntryRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);
            if (Control == null)
                SetNativeControl(new FormsEditText(Context));
        }
    }

    public class EditorRenderer : ViewRenderer<Editor, FormsEditText>
    {
        public EditorRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Editor> e)
        {
            base.OnElementChanged(e);
            if (Control == null)
                SetNativeControl(new FormsEditText(Context));
        }
    }

    // Keeps a renderer for every exported element of the app's pages (the main page's tree and the modal stack).
    public sealed class RendererTracker : IDisposable
    {
        readonly Context _context;
        readonly XApplication _application;
        readonly Dictionary<Type, Type> _exported;
        readonly Dictionary<Element, IVisualElementRenderer> _renderers = new Dictionary<Element, IVisualElementRenderer>();
        readonly HashSet<Element> _watched = new HashSet<Element>();
        readonly SynchronizationContext _loop = SynchronizationContext.Current;
        readonly Timer _modalCheck;
        Page[] _modals = new Page[0];
        bool _disposed;

        public RendererTracker(Context context, XApplication application)
        {
            _context = context;
            _application = application;
            _exported = AppDomain.CurrentDomain.GetAssemblies()
                .SelectMany(ExportedRenderers)
                .GroupBy(p => p.Element)
                .ToDictionary(g => g.Key, g => g.Last().Renderer);
            Watch(application);
            application.PropertyChanged += OnApplicationPropertyChanged;
            Sweep();
            // Modal pages are not children of the application here, so the modal stack is looked at now and then.
            if (_loop != null)
                _modalCheck = new Timer(_ => _loop.Post(__ => CheckModals(), null), null, 500, 500);
        }

        public static IEnumerable<(Type Element, Type Renderer)> ExportedRenderers(Assembly assembly)
        {
            IList<CustomAttributeData> attributes;
            try
            {
                attributes = assembly.GetCustomAttributesData();
            }
            catch
            {
                yield break;
            }
            foreach (var attribute in attributes.Where(a => a.AttributeType == typeof(ExportRendererAttribute)))
                yield return ((Type)attribute.ConstructorArguments[0].Value, (Type)attribute.ConstructorArguments[1].Value);
        }

        public void Dispose()
        {
            _disposed = true;
            _modalCheck?.Dispose();
            _application.PropertyChanged -= OnApplicationPropertyChanged;
            foreach (var element in _watched)
            {
                element.DescendantAdded -= OnTreeChanged;
                element.DescendantRemoved -= OnTreeChanged;
            }
            _watched.Clear();
        }

        void Watch(Element element)
        {
            if (!_watched.Add(element))
                return;
            element.DescendantAdded += OnTreeChanged;
            element.DescendantRemoved += OnTreeChanged;
        }

        void OnTreeChanged(object sender, ElementEventArgs e) => Sweep();

        void OnApplicationPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(XApplication.MainPage))
                Sweep();
        }

        void CheckModals()
        {
            if (_disposed)
                return;
            var modals = _application.MainPage?.Navigation.ModalStack.ToArray() ?? new Page[0];
            if (modals.SequenceEqual(_modals))
                return;
            _modals = modals;
            Sweep();
        }

        void Sweep()
        {
            if (_disposed)
                return;
            var shown = new HashSet<Element>();
            var roots = new List<Element> { _application.MainPage };
            roots.AddRange(_application.MainPage?.Navigation.ModalStack ?? Enumerable.Empty<Page>());
            foreach (var root in roots.Where(r => r != null))
            {
                Watch(root);
                Collect(root, shown);
            }
            foreach (var element in shown.Where(e => !_renderers.ContainsKey(e)).ToList())
            {
                // An element whose type and base types have no ExportRenderer gets no renderer
                // here, whereas the real platform falls back to its built-in renderers.
                var rendererType = RendererType(element.GetType());
                if (rendererType == null)
                    continue;
                Run(() =>
                {
                    var renderer = (IVisualElementRenderer)Activator.CreateInstance(rendererType, _context);
                    _renderers[element] = renderer;
                    renderer.SetElement((VisualElement)element);
                    renderer.View.DispatchAttachedToWindow();
                });
            }
            foreach (var gone in _renderers.Keys.Where(e => !shown.Contains(e)).ToList())
            {
                // A renderer whose element has left the shown pages is only detached from the
                // window here. It is neither disposed nor given a null element, as the real
                // platform does when it removes a page.
                var renderer = _renderers[gone];
                _renderers.Remove(gone);
                Run(() => renderer.View.DispatchDetachedFromWindow());
            }
        }

        Type RendererType(Type elementType)
        {
            for (var type = elementType; type != null; type = type.BaseType)
            {
                if (_exported.TryGetValue(type, out var renderer))
                    return renderer;
            }
            return null;
        }

        static void Collect(Element element, HashSet<Element> into)
        {
            into.Add(element);
            foreach (var child in ((IElementController)element).LogicalChildren)
                Collect(child, into);
        }

        static void Run(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                AndroidEnvironment.RaiseThrowable(e);
                Console.Error.WriteLine("Renderer failed: " + e);
            }
        }
    }
}

namespace Xamarin.Forms
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target)
        {
        }
    }
}
