// Stand-in for Xamarin.Forms' Android platform: the headless platform that replaces Xamarin.Forms' Android renderers.
// One main loop (work queue, timers, SynchronizationContext), the application's lifecycle, and the typed commands' gate.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    /// <summary>
    /// There is no Android UI thread or activity: the thread that calls Run becomes the main loop.
    /// Each pass runs posted work and due timers first, then settles page lifecycle and layout,
    /// renders the text screen, and only then takes one line of input as a command. While async
    /// operations are still pending, it waits for a second without work before taking the next
    /// command. A null line ends the loop.
    /// </summary>
    public static class HeadlessPlatform
    {
        class Timer { public long Due, Every; public Func<bool> Tick; }

        // how long the loop waits for quiet before taking the next command while async work is still in flight
        const long QuietMs = 1000;
        static readonly Rectangle Full = new Rectangle(0, 0, 360, 640);
        static readonly object Gate = new object(), Out = new object(), Subscriber = new object();
        static readonly Queue<Action> Work = new Queue<Action>();
        static readonly Queue<string> Commands = new Queue<string>();
        static readonly List<Timer> Timers = new List<Timer>();
        static readonly Stopwatch Clock = Stopwatch.StartNew();
        static Thread loopThread;
        static int busy;
        static long lastWork, waitUntil;
        static bool quit, initialized;
        static Action onBack;
        static List<Page> shown = new List<Page>();
        internal static Application App;
        internal static bool Asleep;
        internal static readonly PlatformNavigation Navigation = new PlatformNavigation();

        internal static bool IsInvokeRequired => loopThread != null && Thread.CurrentThread != loopThread;

        public static void Run(Action start, TextReader input)
        {
            lock (Gate) { Work.Clear(); Commands.Clear(); Timers.Clear(); quit = false; waitUntil = 0; busy = 0; }
            loopThread = Thread.CurrentThread;
            var previous = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(new LoopContext());
            Post(start);
            new Thread(() =>
            {
                string line;
                while ((line = ReadLine(input)) != null)
                    Enqueue(line);
                Enqueue(null);
            }) { IsBackground = true, Name = "stdin" }.Start();
            try { Loop(); }
            finally { SynchronizationContext.SetSynchronizationContext(previous); }
        }

        static string ReadLine(TextReader input)
        {
            try { return input.ReadLine(); }
            catch (Exception) { return null; }
        }

        static void Enqueue(string command)
        {
            lock (Gate) { Commands.Enqueue(command); Monitor.PulseAll(Gate); }
        }

        static void Loop()
        {
            while (!quit)
            {
                Action next = null;
                lock (Gate)
                {
                    long now = Clock.ElapsedMilliseconds;
                    foreach (var t in Timers.Where(t => t.Due <= now).ToList())
                    {
                        Timers.Remove(t);
                        Work.Enqueue(() => { if (t.Tick()) AddTimer(t); });
                    }
                    if (Work.Count > 0) next = Work.Dequeue();
                }
                if (next != null)
                {
                    Execute(next);
                    lastWork = Clock.ElapsedMilliseconds;
                    continue;
                }
                Execute(Settle);
                lock (Gate) if (Work.Count > 0) continue;
                Execute(TextScreen.Render);
                string command = null;
                bool take = false;
                lock (Gate)
                {
                    if (Work.Count > 0) continue;
                    long now = Clock.ElapsedMilliseconds;
                    long ready = Math.Max(waitUntil, busy > 0 && !TextScreen.AlertOpen ? lastWork + QuietMs : 0);
                    if (Commands.Count > 0 && now >= ready)
                    {
                        command = Commands.Dequeue();
                        take = true;
                    }
                    else
                    {
                        long until = Timers.Count > 0 ? Timers.Min(t => t.Due) : long.MaxValue;
                        if (Commands.Count > 0) until = Math.Min(until, ready);
                        Monitor.Wait(Gate, until == long.MaxValue ? Timeout.Infinite : (int)Math.Clamp(until - now, 1, int.MaxValue));
                    }
                }
                if (!take) continue;
                if (command == null) return;
                Execute(() => TextScreen.Command(command));
                lastWork = Clock.ElapsedMilliseconds;
            }
        }

        /// <summary>
        /// An exception thrown by posted work is printed as an ERROR line and the loop goes on,
        /// whereas on Android an unhandled exception on the UI thread ends the process.
        /// </summary>
        static void Execute(Action action)
        {
            try { action(); }
            catch (Exception e) { Error(e); }
        }

        internal static void Error(Exception e)
        {
            while ((e is TargetInvocationException || e is AggregateException) && e.InnerException != null)
                e = e.InnerException;
            Print("!!! ERROR " + e.Message);
            Console.Error.WriteLine(e);
        }

        public static void Post(Action action)
        {
            lock (Gate) { Work.Enqueue(action); Monitor.PulseAll(Gate); }
        }

        internal static void RunOnLoop(Action action)
        {
            if (IsInvokeRequired) Post(action);
            else action();
        }

        public static void Print(string line)
        {
            lock (Out) { Console.Out.WriteLine(line); Console.Out.Flush(); }
        }

        internal static void StartTimer(TimeSpan interval, Func<bool> tick) =>
            AddTimer(new Timer { Every = Math.Max(1, (long)interval.TotalMilliseconds), Tick = tick });

        static void AddTimer(Timer t)
        {
            lock (Gate) { t.Due = Clock.ElapsedMilliseconds + t.Every; Timers.Add(t); Monitor.PulseAll(Gate); }
        }

        internal static void Wait(double seconds)
        {
            lock (Gate) waitUntil = Clock.ElapsedMilliseconds + (long)(seconds * 1000);
        }

        internal static void Quit()
        {
            lock (Gate) { quit = true; Monitor.PulseAll(Gate); }
        }

        public static void Init()
        {
            if (initialized) return;
            initialized = true;
            Device.PlatformServices = new HeadlessServices();
            Device.Info = new HeadlessDeviceInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, SystemResources>();
            DependencyService.Register<IDeserializer, MemoryDeserializer>();
            MessagingCenter.Subscribe<Page, AlertArguments>(Subscriber, Page.AlertSignalName, (page, args) => RunOnLoop(() => TextScreen.Open(args)));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(Subscriber, Page.ActionSheetSignalName, (page, args) => RunOnLoop(() => TextScreen.Open(args)));
        }

        public static void LoadApplication(Application app, Action onBackPressed)
        {
            Init();
            App = app;
            onBack = onBackPressed;
            Asleep = false;
            shown = new List<Page>();
            Navigation.Modals.Clear();
            TextScreen.Reset();
            Application.SetCurrentApplication(app);
            app.NavigationProxy.Inner = Navigation;
            app.DescendantAdded += (s, e) => Enable(e.Element, true, false);
            app.DescendantRemoved += (s, e) => Enable(e.Element, false, false);
            foreach (var element in app.Descendants())
                Enable(element, true, false);
            app.SendStart();
        }

        internal static void Enable(Element element, bool on, bool withDescendants)
        {
            foreach (var e in withDescendants ? new[] { element }.Concat(element.Descendants()) : new[] { element })
            {
                if (!(e is VisualElement v)) continue;
                v.IsPlatformEnabled = on;
                v.FocusChangeRequested -= OnFocusChangeRequested;
                if (on) v.FocusChangeRequested += OnFocusChangeRequested;
            }
        }

        static void OnFocusChangeRequested(object sender, VisualElement.FocusRequestArgs args)
        {
            args.Result = true;
            TextScreen.SetFocus((VisualElement)sender, args.Focus);
        }

        internal static void PressBack()
        {
            if (onBack != null) onBack();
            else Back();
        }

        /// <summary>
        /// When nothing handles back and nothing is left to pop, the app is sent to sleep here
        /// rather than the activity being finished.
        /// </summary>
        public static void Back() => RunOnLoop(() =>
        {
            if (App == null || Asleep) return;
            var root = Navigation.Modals.LastOrDefault() ?? App.MainPage;
            if (root != null && root.SendBackButtonPressed()) return;
            var nav = Chain().OfType<NavigationPage>().LastOrDefault(n => n.StackDepth > 1);
            if (Navigation.Modals.Count > 0) Watch(App.NavigationProxy.PopModalAsync());
            else if (nav != null) Watch(nav.PopAsync());
            else Sleep();
        });

        internal static void Watch(Task task) =>
            task.ContinueWith(t => Post(() => Error(t.Exception)), TaskContinuationOptions.OnlyOnFaulted);

        internal static void Sleep()
        {
            Asleep = true;
            Lifecycle();
            Watch(App.SendSleepAsync());
        }

        // An activity started while the app is in the background brings it back, as Android does.
        public static void Foreground()
        {
            if (App != null && Asleep) Resume();
        }

        internal static void Resume()
        {
            Asleep = false;
            App.SendResume();
            Lifecycle();
        }

        // The pages on screen: the top modal (else the main page) and the pages it shows (flyout and detail, current page).
        internal static List<Page> Chain()
        {
            var list = new List<Page>();
            if (App != null && !Asleep) AddShown(Navigation.Modals.LastOrDefault() ?? App.MainPage, list);
            return list;
        }

        static void AddShown(Page page, List<Page> list)
        {
            if (page == null || list.Contains(page)) return;
            list.Add(page);
            if (page is FlyoutPage flyout) { AddShown(flyout.Flyout, list); AddShown(flyout.Detail, list); }
            else if (page is IPageContainer<Page> container) AddShown(container.CurrentPage, list);
        }

        internal static Page TopPage()
        {
            var page = App == null ? null : Navigation.Modals.LastOrDefault() ?? App.MainPage;
            while (page != null)
            {
                var inner = page is FlyoutPage f ? (f.IsPresented ? f.Flyout : f.Detail) : (page as IPageContainer<Page>)?.CurrentPage;
                if (inner == null) return page;
                page = inner;
            }
            return null;
        }

        // Appearing/Disappearing as pages come and go: compares the pages on screen with those shown before.
        static void Lifecycle()
        {
            var before = shown;
            shown = Chain();
            foreach (var page in Enumerable.Reverse(before).Where(p => !shown.Contains(p)).ToList())
                Execute(page.SendDisappearing);
            foreach (var page in shown.Where(p => !before.Contains(p)).ToList())
                Execute(page.SendAppearing);
        }

        /// <summary>
        /// No real screen is measured: the first page on screen is always laid out at a fixed 360
        /// by 640, and a flyout is given 300 units of width.
        /// </summary>
        static void Settle()
        {
            if (App == null) return;
            Lifecycle();
            foreach (var page in shown)
            {
                if (page is IFlyoutPageController flyout && flyout.DetailBounds != Full)
                {
                    flyout.FlyoutBounds = new Rectangle(0, 0, 300, Full.Height);
                    flyout.DetailBounds = Full;
                }
                if (page == shown[0] ? page.Bounds != Full : page.Bounds.Width <= 0)
                    page.Layout(Full);
            }
        }

        class LoopContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => HeadlessPlatform.Post(() => d(state));

            public override void Send(SendOrPostCallback d, object state)
            {
                if (!IsInvokeRequired) { d(state); return; }
                var task = new TaskCompletionSource<bool>();
                HeadlessPlatform.Post(() => { try { d(state); task.SetResult(true); } catch (Exception e) { task.SetException(e); } });
                task.Task.GetAwaiter().GetResult();
            }

            public override void OperationStarted() => Interlocked.Increment(ref busy);
            public override void OperationCompleted() => Interlocked.Decrement(ref busy);
            public override SynchronizationContext CreateCopy() => this;
        }
    }
}
