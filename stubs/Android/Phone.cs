// Stand-in for the phone itself (not to be had here): the launcher, the main looper, the activity
// stack, the Forms platform services, the screen and the finger. The start (stubs/Device) and the
// tests drive it.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Stopwatch = System.Diagnostics.Stopwatch;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Gms.Maps.Model;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;
using XMap = Xamarin.Forms.Maps.Map;
using MapRenderer = Xamarin.Forms.Maps.Android.MapRenderer;

namespace PhoneStandIn
{
    public class PhoneException : Exception
    {
        public PhoneException(string message) : base(message) { }
    }

    public sealed class Phone : IDisposable
    {
        public static Phone Current { get; private set; }

        /// <summary>
        /// How long the main thread must have had nothing to do before input counts as done.
        /// </summary>
        static readonly TimeSpan QuietSpell = TimeSpan.FromMilliseconds(300);

        readonly MainLooper mLooper;
        readonly List<Activity> mActivities = new List<Activity>();
        readonly List<string> mNotes = new List<string>();
        readonly Dictionary<Element, IVisualElementRenderer> mRenderers = new Dictionary<Element, IVisualElementRenderer>();
        readonly HashSet<Page> mWatchedPages = new HashSet<Page>();
        readonly Dictionary<CarouselView, Dictionary<object, View>> mCards = new Dictionary<CarouselView, Dictionary<object, View>>();
        Xamarin.Forms.Application mApplication;
        Page mShownRoot, mShownTop;

        public List<Uri> OpenedUris { get; } = new List<Uri>();

        Phone()
        {
            mLooper = new MainLooper(this);
        }

        /// <summary>
        /// Starts the app as the launcher does: the activity marked MainLauncher in the app's
        /// assembly. The personal folder is made, as a phone has it.
        /// </summary>
        public static Phone Launch(Assembly app)
        {
            Current?.Dispose();
            Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments, Environment.SpecialFolderOption.Create));
            var launcher = app.GetTypes().First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            var phone = Current = new Phone();
            phone.Post(() => phone.Open(launcher));
            phone.WaitQuiet();
            return phone;
        }

        public Activity TopActivity => mActivities.LastOrDefault();

        public Page TopPage => mShownTop;

        public void Post(Action action) => mLooper.Post(_ => action(), null);

        /// <summary>
        /// Runs code on the main thread and waits for it.
        /// </summary>
        public T Run<T>(Func<T> func)
        {
            T result = default(T);
            mLooper.Send(_ => result = func(), null);
            return result;
        }

        public void Run(Action action) => Run(() => { action(); return 0; });

        public void WaitQuiet() => mLooper.WaitQuiet(QuietSpell);

        /// <summary>
        /// Waits until the condition, read on the main thread, holds, or the time is up.
        /// </summary>
        public bool WaitFor(Func<bool> condition, TimeSpan timeout)
        {
            var watch = Stopwatch.StartNew();
            while (!Run(condition))
            {
                if (watch.Elapsed > timeout) return false;
                Thread.Sleep(50);
            }
            WaitQuiet();
            return true;
        }

        public void Dispose()
        {
            mLooper.Stop();
            if (Current == this) Current = null;
        }

        #region Activities

        void Open(Type type)
        {
            var activity = (Activity)Activator.CreateInstance(type);
            mActivities.Add(activity);
            activity.OnCreate(null);
            activity.OnStart();
            activity.OnResume();
        }

        internal void StartActivity(Intent intent) => Post(() =>
        {
            var left = TopActivity;
            left?.OnPause();
            Open(intent.Component);
            if (left == null) return;
            left.OnStop();
            if (left.GetType().GetCustomAttribute<ActivityAttribute>()?.NoHistory == true)
                Close(left);
        });

        internal void Finish(Activity activity) => Post(() =>
        {
            if (!mActivities.Contains(activity)) return;
            var wasTop = activity == TopActivity;
            if (wasTop) activity.OnPause();
            Close(activity);
            if (wasTop && TopActivity != null)
            {
                // Android calls OnRestart before OnStart when a stopped activity comes back to the
                // top; this stub has no OnRestart, so only OnStart and OnResume run.
                TopActivity.OnStart();
                TopActivity.OnResume();
            }
        });

        void Close(Activity activity)
        {
            activity.IsFinishing = true;
            mActivities.Remove(activity);
            activity.OnStop();
            activity.OnDestroy();
            if (mActivities.Count == 0)
            {
                mNotes.Add("(app closed)");
                mApplication = null;
                mShownRoot = mShownTop = null;
            }
        }

        #endregion

        #region Forms

        internal void InitForms()
        {
            Device.PlatformServices = new PlatformServices(this);
            Device.Info = new PhoneInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, SystemResources>();
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
        }

        internal void LoadApplication(Xamarin.Forms.Application application)
        {
            mApplication = application;
            ShowTopPage();
        }

        /// <summary>
        /// Forms without a platform does not tell pages they are shown or hidden: whenever the
        /// page on top changes, the old one disappears and the new one appears.
        /// </summary>
        internal void ShowTopPage()
        {
            for (var i = 0; i < 10 && mApplication != null; i++)
            {
                var root = mApplication.MainPage;
                var top = root;
                while (top is IPageContainer<Page> container && container.CurrentPage != null)
                    top = container.CurrentPage;

                if (root == mShownRoot && top == mShownTop) return;
                var old = root != mShownRoot ? mShownRoot : mShownTop;
                var appearing = root != mShownRoot ? root : top;
                mShownRoot = root;
                mShownTop = top;
                old?.SendDisappearing();
                Show(top);
                appearing?.SendAppearing();
            }
        }

        void Show(Page page)
        {
            if (page == null) return;
            if (mWatchedPages.Add(page))
                page.DescendantAdded += (s, e) => { if (page == mShownTop) Render(e.Element); };
            foreach (var element in Tree(page))
                Render(element);
        }

        static IEnumerable<Element> Tree(Element element)
        {
            yield return element;
            foreach (var child in ((IElementController)element).LogicalChildren.ToList())
                foreach (var e in Tree(child))
                    yield return e;
        }

        void Render(Element element)
        {
            // A renderer is made only for elements whose registered handler implements
            // IVisualElementRenderer, and it is kept for the phone's lifetime. On Android every
            // visual element gets a renderer, a default one where none is registered.
            if (!(element is VisualElement visual) || mRenderers.ContainsKey(element)) return;
            var type = Registrar.Registered.GetHandlerType(element.GetType());
            if (type == null || !typeof(IVisualElementRenderer).IsAssignableFrom(type)) return;
            var renderer = (IVisualElementRenderer)Activator.CreateInstance(type, (Context)TopActivity);
            mRenderers[element] = renderer;
            renderer.SetElement(visual);
        }

        /// <summary>
        /// The link is only recorded and noted on the next screen; Android would hand it to another
        /// app, such as a browser.
        /// </summary>
        internal void OpenUri(Uri uri)
        {
            OpenedUris.Add(uri);
            mNotes.Add("(opened " + uri + ")");
        }

        #endregion

        #region Screen

        /// <summary>
        /// The screen as text: the title of the page on top, then a line per visible element.
        /// </summary>
        public string Screen() => Run(() => Draw().Text);

        sealed class Drawing
        {
            public readonly List<string> Lines = new List<string>();
            public readonly List<KeyValuePair<string, Element>> Targets = new List<KeyValuePair<string, Element>>();
            public string Text;
        }

        Drawing Draw()
        {
            var drawing = new Drawing();
            var page = mShownTop;
            var text = new StringBuilder();
            if (page != null)
            {
                text.AppendLine("== " + page.Title + " ==");
                Draw(page, drawing.Lines, drawing.Targets);
                foreach (var line in drawing.Lines) text.AppendLine(line);
            }
            foreach (var note in mNotes) text.AppendLine(note);
            mNotes.Clear();
            drawing.Text = text.ToString();
            return drawing;
        }

        void Draw(Element element, List<string> lines, List<KeyValuePair<string, Element>> targets)
        {
            if (element is VisualElement visual && !visual.IsVisible) return;

            string shown = null;
            switch (element)
            {
                case Label label: shown = label.Text ?? label.FormattedText?.ToString(); break;
                case Button button: shown = string.IsNullOrEmpty(button.Text) ? ImageText(button.ImageSource) : button.Text; break;
                case Image image: shown = ImageText(image.Source); break;
                case ListView list: DrawList(list, lines, targets); return;
                case CarouselView carousel: DrawCarousel(carousel, lines, targets); return;
                case XMap map: DrawMap(map, lines); return;
                case TextCell cell: shown = cell.Text; break;
                default:
                    foreach (var child in ((IElementController)element).LogicalChildren.ToList())
                        Draw(child, lines, targets);
                    return;
            }

            if (string.IsNullOrEmpty(shown)) return;
            lines.Add(shown);
            targets.Add(new KeyValuePair<string, Element>(shown, element));
        }

        static string ImageText(ImageSource source) =>
            source is FileImageSource file ? "[image " + file.File + "]" : source != null ? "[image]" : null;

        string Joined(Element element, List<KeyValuePair<string, Element>> targets)
        {
            var lines = new List<string>();
            Draw(element, lines, targets);
            return string.Join(" | ", lines);
        }

        void DrawList(ListView list, List<string> lines, List<KeyValuePair<string, Element>> targets)
        {
            var items = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
            if (list.IsGroupingEnabled)
            {
                for (var g = 0; g < items.Count; g++)
                {
                    var group = items.GetGroup(g);
                    lines.Add("# " + Joined(group.HeaderContent, targets));
                    foreach (var cell in group)
                        lines.Add("- " + Joined(cell, targets));
                }
            }
            else
            {
                foreach (var cell in items)
                    lines.Add("- " + Joined(cell, targets));
            }
        }

        void DrawCarousel(CarouselView carousel, List<string> lines, List<KeyValuePair<string, Element>> targets)
        {
            var items = carousel.ItemsSource?.Cast<object>().ToList() ?? new List<object>();
            if (items.Count == 0 && carousel.EmptyView is string empty)
                lines.Add(empty);
            for (var i = 0; i < items.Count; i++)
                lines.Add((i == carousel.Position ? "* " : "  ") + Joined(Card(carousel, items[i]), targets));
        }

        /// <summary>
        /// A carousel's card for an item, made from its template once, as the platform makes it.
        /// </summary>
        View Card(CarouselView carousel, object item)
        {
            if (!mCards.TryGetValue(carousel, out var cards))
                mCards[carousel] = cards = new Dictionary<object, View>();
            if (!cards.TryGetValue(item, out var card))
            {
                var template = carousel.ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, carousel) : carousel.ItemTemplate;
                cards[item] = card = (View)template.CreateContent();
                card.BindingContext = item;
                carousel.AddLogicalChild(card);
            }
            return card;
        }

        void DrawMap(XMap map, List<string> lines)
        {
            var region = map.LastMoveToRegion;
            if (region != null)
                lines.Add(string.Format(CultureInfo.InvariantCulture, "map: centre {0},{1} radius {2} mi", region.Center.Latitude, region.Center.Longitude, region.Radius.Miles));
            var googleMap = (mRenderers.TryGetValue(map, out var renderer) ? renderer as MapRenderer : null)?.GoogleMap;
            if (googleMap == null) return;
            foreach (var marker in googleMap.Markers)
                lines.Add("marker: " + marker.Title + " | " + marker.Snippet);
            foreach (var line in googleMap.Polylines)
                lines.Add("line: " + line.Points.Count + " points");
        }

        #endregion

        #region Input

        /// <summary>
        /// Runs one command line and answers with the screen after it, or one line saying what
        /// went wrong.
        /// </summary>
        public string Input(string command)
        {
            command = command.Trim();
            var space = command.IndexOf(' ');
            var verb = space < 0 ? command : command.Substring(0, space);
            var text = space < 0 ? "" : command.Substring(space + 1).Trim();
            try
            {
                switch (verb)
                {
                    case "tap" when text != "": Tap(text); break;
                    case "back" when text == "": Back(); break;
                    case "pull" when text == "": Pull(); break;
                    case "marker" when text != "": Marker(text); break;
                    case "info" when text != "": Info(text); break;
                    case "map" when text == "": MapTap(); break;
                    default: return "unknown command: " + command + Environment.NewLine;
                }
            }
            catch (PhoneException e)
            {
                return e.Message + Environment.NewLine;
            }
            return Screen();
        }

        /// <summary>
        /// The element showing the text takes a finger tap: the nearest thing holding it that
        /// handles taps. A carousel card on the way first becomes the current card.
        /// </summary>
        public void Tap(string text)
        {
            Act(() =>
            {
                var targets = Draw().Targets;
                var target = targets.FirstOrDefault(t => t.Key == text).Value ?? targets.FirstOrDefault(t => t.Key.Contains(text)).Value;
                if (target == null) throw new PhoneException("not on screen: " + text);
                TapElement(target);
            });
        }

        static void TapElement(Element element)
        {
            for (var e = element; e != null; e = e.Parent)
            {
                if (e is VisualElement visual && !visual.IsEnabled) return;
                if (e.Parent is CarouselView carousel)
                    carousel.Position = carousel.ItemsSource.Cast<object>().ToList().IndexOf(e.BindingContext);
                if (e is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().Any())
                {
                    foreach (var tap in view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList())
                        tap.SendTapped(view);
                    return;
                }
                if (e is Button button)
                {
                    ((IButtonController)button).SendClicked();
                    return;
                }
                if (e is Cell cell && cell.Parent is ListView list)
                {
                    TapRow(list, cell);
                    return;
                }
                if (e.Parent is CarouselView) return;
            }
        }

        static void TapRow(ListView list, Cell cell)
        {
            var items = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
            var controller = (IListViewController)list;
            if (!list.IsGroupingEnabled)
            {
                controller.NotifyRowTapped(items.IndexOf(cell), cell);
                return;
            }
            for (var g = 0; g < items.Count; g++)
            {
                var index = items.GetGroup(g).IndexOf(cell);
                if (index >= 0)
                {
                    controller.NotifyRowTapped(g, index, cell);
                    return;
                }
            }
        }

        /// <summary>
        /// The back button goes to the activity on top.
        /// </summary>
        public void Back() => Act(() =>
        {
            if (TopActivity == null) throw new PhoneException("the app is closed");
            TopActivity.OnBackPressed();
        });

        /// <summary>
        /// Pull-to-refresh on the page's list.
        /// </summary>
        public void Pull() => Act(() =>
        {
            var list = mShownTop == null ? null : Tree(mShownTop).OfType<ListView>().FirstOrDefault(l => l.IsVisible && l.IsPullToRefreshEnabled);
            if (list == null) throw new PhoneException("no list to pull on this page");
            ((IListViewController)list).SendRefreshing();
        });

        public void Marker(string title) => Act(() => OnScreenMap().SendMarkerClick(FindMarker(title)));

        public void Info(string title) => Act(() => OnScreenMap().SendInfoWindowClick(FindMarker(title)));

        public void MapTap() => Act(() =>
        {
            var region = MapOnScreen().LastMoveToRegion;
            OnScreenMap().SendMapClick(new LatLng(region?.Center.Latitude ?? 0, region?.Center.Longitude ?? 0));
        });

        /// <summary>
        /// The native map of the map on screen.
        /// </summary>
        public Android.Gms.Maps.GoogleMap OnScreenMap() =>
            (mRenderers[MapOnScreen()] as MapRenderer)?.GoogleMap ?? throw new PhoneException("no map on screen");

        XMap MapOnScreen() =>
            (mShownTop == null ? null : Tree(mShownTop).OfType<XMap>().FirstOrDefault(m => m.IsVisible && mRenderers.ContainsKey(m))) ?? throw new PhoneException("no map on screen");

        /// <summary>
        /// The first marker with the title, or shown as "TITLE | SNIPPET".
        /// </summary>
        Android.Gms.Maps.Model.Marker FindMarker(string title) =>
            OnScreenMap().Markers.FirstOrDefault(m => m.Title == title || m.Title + " | " + m.Snippet == title) ?? throw new PhoneException("no marker: " + title);

        /// <summary>
        /// Runs the input on the main thread, then lets the app settle.
        /// </summary>
        void Act(Action action)
        {
            Run(action);
            WaitQuiet();
        }

        #endregion

        #region Main looper

        /// <summary>
        /// The main thread: runs posted work in order; awaits in page code come back to it.
        /// </summary>
        sealed class MainLooper : SynchronizationContext
        {
            readonly BlockingCollection<(SendOrPostCallback, object)> mQueue = new BlockingCollection<(SendOrPostCallback, object)>();
            readonly Thread mThread;
            readonly Phone mPhone;
            readonly Stopwatch mSinceLast = Stopwatch.StartNew();
            int mBusy, mPending;

            public MainLooper(Phone phone)
            {
                mPhone = phone;
                mThread = new Thread(Loop) { IsBackground = true, Name = "main" };
                mThread.Start();
            }

            public bool IsMainThread => Thread.CurrentThread == mThread;

            public override void Post(SendOrPostCallback d, object state)
            {
                lock (mSinceLast)
                {
                    mSinceLast.Restart();
                    if (!mQueue.IsAddingCompleted)
                        mQueue.Add((d, state));
                }
            }

            public override void Send(SendOrPostCallback d, object state)
            {
                if (IsMainThread)
                {
                    d(state);
                    return;
                }
                Exception error = null;
                using (var done = new ManualResetEventSlim())
                {
                    Post(_ =>
                    {
                        try { d(state); }
                        catch (Exception e) { error = e; }
                        finally { done.Set(); }
                    }, null);
                    done.Wait();
                }
                if (error != null) throw error is PhoneException ? error : new PhoneException(error.ToString());
            }

            public override SynchronizationContext CreateCopy() => this;

            // An async void handler started here (a page's OnAppearing, a refresh) is busy until it ends.
            public override void OperationStarted() { lock (mSinceLast) mPending++; }

            public override void OperationCompleted()
            {
                lock (mSinceLast)
                {
                    mPending--;
                    mSinceLast.Restart();
                }
            }

            public void WaitQuiet(TimeSpan spell)
            {
                while (true)
                {
                    Thread.Sleep(20);
                    lock (mSinceLast)
                        if (mQueue.Count == 0 && mBusy == 0 && mPending == 0 && mSinceLast.Elapsed >= spell) return;
                }
            }

            public void Stop() => mQueue.CompleteAdding();

            void Loop()
            {
                SetSynchronizationContext(this);
                foreach (var (d, state) in mQueue.GetConsumingEnumerable())
                {
                    lock (mSinceLast) mBusy = 1;
                    try
                    {
                        d(state);
                        mPhone.ShowTopPage();
                    }
                    catch (Exception e)
                    {
                        // The error is printed and the loop goes on to the next item; on Android
                        // an uncaught exception on the main thread ends the app.
                        Console.Error.WriteLine("(app error: " + e + ")");
                    }
                    finally
                    {
                        lock (mSinceLast)
                        {
                            mBusy = 0;
                            mSinceLast.Restart();
                        }
                    }
                }
            }
        }

        #endregion

        #region Forms platform services

        sealed class PlatformServices : IPlatformServices
        {
            readonly Phone mPhone;

            public PlatformServices(Phone phone) { mPhone = phone; }

            public bool IsInvokeRequired => !mPhone.mLooper.IsMainThread;

            /// <summary>
            /// Always Light here; Android reports the system's current light or dark setting.
            /// </summary>
            public OSAppTheme RequestedTheme => OSAppTheme.Light;

            public string RuntimePlatform => Device.Android;

            public void BeginInvokeOnMainThread(Action action) => mPhone.Post(action);

            public Ticker CreateTicker() => new PhoneTicker(mPhone);

            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

            public string GetHash(string input) => GetMD5Hash(input);

            public string GetMD5Hash(string input)
            {
                using (var md5 = MD5.Create())
                    return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));
            }

            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
            {
                switch (size)
                {
                    case NamedSize.Micro: return 10;
                    case NamedSize.Small: return 14;
                    case NamedSize.Medium: return 17;
                    case NamedSize.Large: return 22;
                    case NamedSize.Title: return 24;
                    case NamedSize.Caption: return 12;
                    default: return 16;
                }
            }

            public Color GetNamedColor(string name) => Color.Default;

            /// <summary>
            /// The cancellation token is ignored here, so a cancelled load still runs to the end;
            /// the Android platform passes the token on to the request.
            /// </summary>
            public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
            {
                using (var client = new HttpClient())
                    return new MemoryStream(await client.GetByteArrayAsync(uri));
            }

            public IIsolatedStorageFile GetUserStoreForApplication() => new UserStore();

            public void OpenUriAction(Uri uri) => mPhone.OpenUri(uri);

            public void StartTimer(TimeSpan interval, Func<bool> callback)
            {
                Timer timer = null;
                timer = new Timer(_ => mPhone.Post(() =>
                {
                    if (!callback()) timer.Dispose();
                }), null, interval, interval);
            }

            public void QuitApplication() => mPhone.Post(() => mPhone.mActivities.ToList().ForEach(a => a.Finish()));

            /// <summary>
            /// Always a zero size, whatever the view and constraints, whereas on Android the native
            /// control is measured.
            /// </summary>
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(0, 0));
        }

        sealed class PhoneTicker : Ticker
        {
            readonly Phone mPhone;
            Timer mTimer;

            public PhoneTicker(Phone phone) { mPhone = phone; }

            protected override void EnableTimer() =>
                mTimer = new Timer(_ => mPhone.Post(() => SendSignals()), null, 16, 16);

            protected override void DisableTimer() => mTimer?.Dispose();
        }

        sealed class PhoneInfo : DeviceInfo
        {
            /// <summary>
            /// Fixed sizes and scale for every run; on a phone they come from the display and
            /// change with rotation.
            /// </summary>
            public override Size PixelScreenSize => new Size(1080, 1920);

            public override Size ScaledScreenSize => new Size(360, 640);

            public override double ScalingFactor => 3;
        }

        /// <summary>
        /// The app's own storage (Forms keeps its image cache there): a folder in the personal folder.
        /// </summary>
        sealed class UserStore : IIsolatedStorageFile
        {
            static string Full(string path) => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), ".store", path);

            public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Full(path)));

            public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));

            public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));

            public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTime(Full(path))));

            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);

            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) =>
                Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
        }

        sealed class SystemResources : ISystemResourcesProvider
        {
            public IResourceDictionary GetSystemResources() => new ResourceDictionary();
        }

        #endregion
    }
}
