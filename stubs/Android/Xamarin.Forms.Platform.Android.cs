// Stand-in for Xamarin.Forms.Platform.Android (and FormsMaterial): the platform's part of
// Xamarin.Forms on the stand-in phone. Forms.Init sets up the platform services, and
// FormsAppCompatActivity shows the application's pages on the stand-in screen (AndroidStandIn.Screen)
// and passes the activity's lifecycle and back button on to Xamarin.Forms.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using AndroidStandIn;
using Xamarin.Forms.Internals;
using AView = Android.Views.View;

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static bool IsInitialized { get; private set; }

        [Obsolete("Context is obsolete as of version 2.5. Please use a local context instead.")]
        public static Context Context { get; private set; }

        public static void Init(Context activity, Bundle bundle)
        {
#pragma warning disable CS0618
            Context = activity;
#pragma warning restore CS0618
            Platform.Android.Platform.StartProcess();
            Device.PlatformServices = new Platform.Android.AndroidPlatformServices();
            Device.Info = new Platform.Android.AndroidDeviceInfo();
            // The idiom is always Phone in this stub, while Xamarin.Forms on Android chooses it
            // from the device's configuration, giving Tablet on wide screens.
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<Platform.Android.ResourcesProvider>();
            DependencyService.Register<Platform.Android.Deserializer>();
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
            IsInitialized = true;
        }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target)
        {
        }
    }

    /// <summary>
    /// Material renderers draw the built-in controls; the stand-in screen draws none, so there is
    /// nothing to set up.
    /// </summary>
    public static class FormsMaterial
    {
        public static void Init(Context context, Bundle bundle)
        {
        }
    }
}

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

    public interface IVisualElementRenderer : IRegisterable
    {
        VisualElement Element { get; }
        void SetElement(VisualElement element);
    }

    public class FormsViewGroup : global::Android.Views.ViewGroup
    {
        public FormsViewGroup(Context context) : base(context)
        {
        }
    }

    public abstract class VisualElementRenderer<TElement> : FormsViewGroup, IVisualElementRenderer where TElement : VisualElement
    {
#pragma warning disable CS0618
        protected VisualElementRenderer() : base(Forms.Context)
#pragma warning restore CS0618
        {
        }

        public TElement Element { get; private set; }

        VisualElement IVisualElementRenderer.Element => Element;

        public void SetElement(VisualElement element)
        {
            var oldElement = Element;
            if (oldElement != null)
                oldElement.PropertyChanged -= OnElementPropertyChanged;
            Element = (TElement)element;
            Element.PropertyChanged += OnElementPropertyChanged;
            OnElementChanged(new ElementChangedEventArgs<TElement>(oldElement, Element));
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
        public TNativeView Control { get; private set; }

        /// <summary>
        /// Only stores the control, while Xamarin.Forms also adds it to the renderer as a child
        /// view.
        /// </summary>
        protected void SetNativeControl(TNativeView control)
        {
            Control = control;
        }
    }

    public static class Platform
    {
        public static readonly BindableProperty RendererProperty = BindableProperty.CreateAttached("Renderer", typeof(IVisualElementRenderer), typeof(Platform), null);

        public static IVisualElementRenderer GetRenderer(VisualElement bindable) => (IVisualElementRenderer)bindable.GetValue(RendererProperty);

        /// <summary>
        /// Marks an element and all below it as shown, and gives each one whose type has an
        /// exported renderer that renderer.
        /// </summary>
        internal static void Attach(Element element)
        {
            if (element is VisualElement visual)
            {
                visual.IsPlatformEnabled = true;
                if (GetRenderer(visual) == null && Registrar.Registered.GetHandlerTypeForObject(visual) != null)
                {
                    var renderer = Registrar.Registered.GetHandlerForObject<IVisualElementRenderer>(visual);
                    visual.SetValue(RendererProperty, renderer);
                    renderer.SetElement(visual);
                }
            }
            foreach (var child in ((IElementController)element).LogicalChildren.ToList())
                Attach(child);
        }

        /// <summary>
        /// Android starts each run of the app in a new process. Here runs share one, so what a new
        /// process would not have is cleared: the registered services with their instances, the
        /// message subscriptions and the registered routes.
        /// </summary>
        internal static void StartProcess()
        {
            const BindingFlags statics = BindingFlags.NonPublic | BindingFlags.Static;
            var dependencyService = typeof(DependencyService);
            ((System.Collections.IList)dependencyService.GetField("DependencyTypes", statics).GetValue(null)).Clear();
            ((System.Collections.IDictionary)dependencyService.GetField("DependencyImplementations", statics).GetValue(null)).Clear();
            dependencyService.GetField("s_initialized", statics).SetValue(null, false);
            var subscriptions = typeof(MessagingCenter).GetField("_subscriptions", BindingFlags.NonPublic | BindingFlags.Instance);
            ((System.Collections.IDictionary)subscriptions.GetValue(MessagingCenter.Instance)).Clear();
            typeof(Routing).GetMethod("Clear", statics).Invoke(null, null);
            Screen.Clear();
        }
    }

    public class FormsAppCompatActivity : Activity
    {
        Application application;
        bool started;

        public static int TabLayoutResource { get; set; }
        public static int ToolbarResource { get; set; }

        protected void LoadApplication(Application application)
        {
            this.application = application;
            // Main-thread calls run inline, so continuations after an await do too.
            SynchronizationContext.SetSynchronizationContext(new InlineSynchronizationContext());
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, arguments) => Screen.Alerts.Add(new Alert(arguments)));
            application.ModalPushed += (sender, e) => Screen.ShowOver(e.Modal);
            application.ModalPopped += (sender, e) => Screen.Hide(e.Modal);
            if (application.MainPage is Shell shell)
            {
                // A tab or a page pushed on it changes the state; the page it shows then appears.
                shell.PropertyChanged += (sender, e) =>
                {
                    if (e.PropertyName == nameof(Shell.CurrentState) && Screen.Main != null)
                        Screen.ShowMain(shell);
                };
            }
        }

        protected internal override void OnStart()
        {
            base.OnStart();
            if (!started)
            {
                started = true;
                application.SendStart();
            }
        }

        /// <summary>
        /// The main page is laid out, and so appears, once the activity first resumes.
        /// </summary>
        protected internal override void OnResume()
        {
            base.OnResume();
            if (Screen.Main == null)
                Screen.ShowMain(application.MainPage);
            else
                application.SendResume();
        }

        protected internal override void OnPause()
        {
            base.OnPause();
            application.SendSleep();
        }

        /// <summary>
        /// The top modal page handles back first (a page pops itself unless it says otherwise),
        /// then the main page; what neither handles finishes the activity.
        /// </summary>
        public override void OnBackPressed()
        {
            var modal = application.NavigationProxy.ModalStack.LastOrDefault();
            if (!(modal ?? application.MainPage).SendBackButtonPressed())
                base.OnBackPressed();
        }

        class InlineSynchronizationContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => d(state);
        }
    }

    class AndroidPlatformServices : IPlatformServices
    {
        /// <summary>
        /// Every thread counts as the main thread here, while Xamarin.Forms on Android answers true
        /// off the main looper's thread.
        /// </summary>
        public bool IsInvokeRequired => false;
        public string RuntimePlatform => Device.Android;
        /// <summary>
        /// Always Light here, while Xamarin.Forms on Android reads the night-mode flag of the
        /// configuration.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        /// <summary>
        /// Runs the action at once on the calling thread, while Xamarin.Forms on Android posts it
        /// to the main looper.
        /// </summary>
        public void BeginInvokeOnMainThread(Action action) => action();

        /// <summary>
        /// Throws here, while Xamarin.Forms on Android returns a working ticker.
        /// </summary>
        public Ticker CreateTicker() => throw new NotSupportedException("The stand-in screen runs no animations.");

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input)
        {
            using (var md5 = MD5.Create())
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));
        }

        /// <summary>
        /// Android's default text sizes in dp.
        /// </summary>
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 14;
                case NamedSize.Large: return 22;
                case NamedSize.Title: return 24;
                default: return 16;
            }
        }

        /// <summary>
        /// Color.Default for every name here, while Xamarin.Forms on Android maps named platform
        /// colors to system colors.
        /// </summary>
        public Color GetNamedColor(string name) => Color.Default;

        /// <summary>
        /// Throws here, while Xamarin.Forms on Android downloads the stream over HTTP.
        /// </summary>
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => throw new NotSupportedException("The stand-in phone has no network.");

        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException("Application.Properties are kept by the deserializer.");

        /// <summary>
        /// Opens the link as Android does, with an ACTION_VIEW intent for the browser.
        /// </summary>
        public void OpenUriAction(Uri uri)
        {
            global::Android.App.Application.Context.StartActivity(new Intent(Intent.ActionView, global::Android.Net.Uri.Parse(uri.ToString())).AddFlags(ActivityFlags.NewTask));
        }

        /// <summary>
        /// Throws, so Device.StartTimer fails here, while Xamarin.Forms on Android repeats the
        /// callback on the main looper while it returns true.
        /// </summary>
        public void StartTimer(TimeSpan interval, Func<bool> callback) => throw new NotSupportedException("The stand-in screen runs no timers.");

        public void QuitApplication() => Screen.Main = null;

        /// <summary>
        /// Every view measures zero by zero here, while Xamarin.Forms on Android measures the
        /// native view.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(0, 0));
    }

    class AndroidDeviceInfo : DeviceInfo
    {
        public override Size PixelScreenSize => new Size(Phone.DisplayMetrics.WidthPixels, Phone.DisplayMetrics.HeightPixels);
        public override Size ScaledScreenSize => new Size(Phone.DisplayMetrics.WidthPixels / ScalingFactor, Phone.DisplayMetrics.HeightPixels / ScalingFactor);
        public override double ScalingFactor => Phone.DisplayMetrics.Density;
    }

    class ResourcesProvider : ISystemResourcesProvider
    {
        /// <summary>
        /// Empty here, while Xamarin.Forms on Android fills it with the Device.Styles text styles.
        /// </summary>
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    /// <summary>
    /// Keeps Application.Properties in a file of the app's data folder, as Xamarin.Forms on
    /// Android does, with the value types they were saved with.
    /// </summary>
    class Deserializer : IDeserializer
    {
        static readonly Type[] KnownTypes = { typeof(string), typeof(bool), typeof(int), typeof(long), typeof(double), typeof(DateTime) };

        static string PropertyStore => Path.Combine(Phone.DataDir, "PropertyStore.forms");

        static DataContractSerializer Serializer => new DataContractSerializer(typeof(Dictionary<string, object>), KnownTypes);

        public Task<IDictionary<string, object>> DeserializePropertiesAsync()
        {
            if (!File.Exists(PropertyStore))
                return Task.FromResult<IDictionary<string, object>>(null);
            using (var stream = File.OpenRead(PropertyStore))
                return Task.FromResult((IDictionary<string, object>)Serializer.ReadObject(stream));
        }

        public Task SerializePropertiesAsync(IDictionary<string, object> properties)
        {
            Directory.CreateDirectory(Phone.DataDir);
            using (var stream = File.Create(PropertyStore))
                Serializer.WriteObject(stream, new Dictionary<string, object>(properties));
            return Task.CompletedTask;
        }
    }
}

namespace Xamarin.Forms.Platform.Android.AppCompat
{
    public abstract class ViewRenderer<TView, TControl> : Android.ViewRenderer<TView, TControl> where TView : View where TControl : AView
    {
    }
}
