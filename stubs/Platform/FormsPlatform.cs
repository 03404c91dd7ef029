// Stand-in for Xamarin.Forms' Android platform (Xamarin.Forms.Platform.Android): the activity
// that loads the Forms application and runs its lifecycle, and Forms.Init with the platform
// services that Forms asks of a phone.
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        private Application _application;
        private bool _started;
        private bool _sleeping;

        public static int TabLayoutResource { get; set; }

        public static int ToolbarResource { get; set; }

        protected void LoadApplication(Application application)
        {
            // Only keeps the application; the real activity also sets up the page renderers.
            _application = application;
        }

        protected override void OnStart()
        {
            base.OnStart();
            if (!_started)
            {
                _started = true;
                _application?.SendStart();
            }
        }

        protected override void OnResume()
        {
            base.OnResume();
            if (_sleeping)
            {
                _sleeping = false;
                _application?.SendResume();
            }
        }

        protected override void OnPause()
        {
            base.OnPause();
            _sleeping = true;
            _application?.SendSleep();
        }
    }
}

namespace Xamarin.Forms
{
    public static class Forms
    {
        /// <summary>
        /// Hands Forms the platform services, bound to the main loop that calls this.
        /// </summary>
        public static void Init(global::Android.App.Activity activity, global::Android.OS.Bundle bundle)
        {
            Device.PlatformServices = new AndroidPlatformServices(SynchronizationContext.Current);
            // Empty here, where Forms on Android supplies the platform's text styles.
            DependencyService.Register<ISystemResourcesProvider, SystemResources>();
        }

        private class SystemResources : ISystemResourcesProvider
        {
            public IResourceDictionary GetSystemResources() => new ResourceDictionary();
        }
    }

    internal class AndroidPlatformServices : IPlatformServices
    {
        private readonly SynchronizationContext _mainThread;

        public AndroidPlatformServices(SynchronizationContext mainThread)
        {
            _mainThread = mainThread;
        }

        public bool IsInvokeRequired => SynchronizationContext.Current != _mainThread;

        public string RuntimePlatform => Device.Android;

        /// <summary>
        /// Always Light, not the system's theme.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => _mainThread.Post(_ => action(), null);

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => _mainThread.Post(__ =>
            {
                if (!callback())
                    timer.Dispose();
            }, null), null, interval, interval);
        }

        public void OpenUriAction(Uri uri) => Console.WriteLine("Opened link: " + uri);

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 14;
                case NamedSize.Large: return 22;
                default: return 18;
            }
        }

        /// <summary>
        /// Text takes about half its font size a character and wraps at the width it is given;
        /// anything else has no size of its own.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            string text = null;
            double fontSize = 14;
            double padding = 0;
            if (view is Label label)
            {
                text = label.Text;
                fontSize = label.FontSize;
            }
            else if (view is Button button)
            {
                text = button.Text;
                fontSize = button.FontSize;
                padding = 16;
            }
            if (string.IsNullOrEmpty(text))
                return new SizeRequest(new Size(padding, padding));

            // "Hello" at size 14 is 38.5 wide and 18.2 high.
            var width = text.Length * fontSize * 0.55;
            var lines = 1.0;
            if (!double.IsInfinity(widthConstraint) && widthConstraint > padding * 2 && width > widthConstraint - padding * 2)
            {
                lines = Math.Ceiling(width / (widthConstraint - padding * 2));
                width = widthConstraint - padding * 2;
            }
            return new SizeRequest(new Size(width + padding * 2, lines * fontSize * 1.3 + padding * 2));
        }

        /// <summary>
        /// Always Color.Default, so no named colours are known.
        /// </summary>
        public Color GetNamedColor(string name) => Color.Default;

        public string GetHash(string input) => throw new NotSupportedException();

        public string GetMD5Hash(string input) => throw new NotSupportedException();

        public Ticker CreateTicker() => throw new NotSupportedException();

        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => throw new NotSupportedException();

        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();

        public void QuitApplication() => throw new NotSupportedException();
    }
}
