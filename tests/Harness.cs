using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using GarlaZa.Business;
using GarlaZa.Data;
using Windows.Storage;
using Windows.UI.Core;
using Windows.UI.Popups;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Xunit;

// The tests share static settings, the window and the console: one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GarlaZa.Tests
{
    /// <summary>
    /// Each test starts fresh: nothing stored, no open dialog, an empty window, short waits, the ad
    /// server stand-in on this machine, and what is printed captured.
    /// </summary>
    public abstract class Harness
    {
        protected static readonly string ServerUrl = StartServer();
        private readonly StringWriter _output = new StringWriter();
        private readonly TextWriter _console;

        protected Harness()
        {
            _console = TextWriter.Synchronized(_output);
            Console.SetOut(_console);
            Config.PromoMeServerUrl = Config.LanteBexServerUrl = ServerUrl;
            Config.WaitSecondsBeforeReminder = 0.2;
            Config.BannerOneSideSeconds = 0.2;
            foreach (var file in Directory.GetFiles(ApplicationData.Current.LocalFolder.Path))
                File.Delete(file);
            AdSettings.Instance = AdSettings.Load();
            AdInstallLogic.WasRunning = AdInstallLogic.WasFinished = false;
            AdInstallLogic.Auto.Reset();
            lock (MessageDialog.Open)
                MessageDialog.Open.Clear();
            new Application();
            Window.Current.Content = null;
            Pump();
        }

        /// <summary>
        /// What was printed so far, read under the writer's own lock.
        /// </summary>
        protected string Output
        {
            get
            {
                lock (_console)
                    return _output.ToString();
            }
        }

        /// <summary>
        /// xunit waits for the async void methods that a test starts on its own synchronization
        /// context, and a dialog of the library may stay open; so each test runs the library with
        /// none, as the stand-in's callers on other threads do. The first line of each test.
        /// </summary>
        protected static void Detach()
        {
            SynchronizationContext.SetSynchronizationContext(null);
        }

        private static string StartServer()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            PromoServer.Server.Start(port);
            return "http://127.0.0.1:" + port + "/";
        }

        protected static void Pump()
        {
            Window.Current.Dispatcher.ProcessEvents(CoreProcessEventsOption.ProcessAllIfPresent);
        }

        /// <summary>
        /// Runs the UI queue until condition holds; fails after ten seconds.
        /// </summary>
        protected static void Until(Func<bool> condition)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                Assert.True(watch.Elapsed < TimeSpan.FromSeconds(10), "timed out");
                Pump();
                Thread.Sleep(10);
            }
        }

        protected void UntilPrinted(string text)
        {
            Until(() => Output.Contains(text));
        }

        /// <summary>
        /// Lets queued work and replies settle, for a check that something did not happen.
        /// </summary>
        protected static void Settle()
        {
            for (var i = 0; i < 30; i++)
            {
                Pump();
                Thread.Sleep(10);
            }
        }

        /// <summary>
        /// A line of the user's input, as the UI loop reads it.
        /// </summary>
        protected static void Input(string line)
        {
            Window.Current.CoreWindow.Input(line);
            Pump();
        }

        /// <summary>
        /// A frame in the window showing a page with this content, as the example places it.
        /// </summary>
        protected static Frame Show(UIElement content)
        {
            var frame = new Frame();
            Window.Current.Content = frame;
            frame.Content = new Page { Content = content, Frame = frame };
            Pump();
            return frame;
        }

        /// <summary>
        /// A banner along the bottom of the window, 80 high, as the example places it.
        /// </summary>
        protected static Banner ShowBanner(UIElement cover = null)
        {
            var banner = new Banner { AdId = "1", Height = 80, VerticalAlignment = VerticalAlignment.Bottom };
            var layoutRoot = new Grid();
            layoutRoot.Children.Add(banner);
            if (cover != null)
                layoutRoot.Children.Add(cover);
            Show(layoutRoot);
            return banner;
        }

        protected static AppToPromo App(long id, string guid)
        {
            return new AppToPromo { Id = id, Title = "App " + id, AppGuid = guid, AppCategoryTitle = "", Keywords = "", MessageBoxCaption = "Try app " + id, MessageBoxBody = "Open app " + id + "?" };
        }

        protected static int Count(string text, string part)
        {
            return text.Split(new[] { part }, StringSplitOptions.None).Length - 1;
        }
    }
}
