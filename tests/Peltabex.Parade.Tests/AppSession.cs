using System;
using System.IO;
using System.Reflection;
using ParadeDevice;
using ParadeServer;
using PhoneStandIn;

namespace Peltabex.Parade.Tests
{
    /// <summary>
    /// The service stand-in on a free port, the app pointed at it, and a phone whose personal folder
    /// is fresh. Launching starts the app as a new process would: its static caches are cleared.
    /// </summary>
    public sealed class AppSession : IDisposable
    {
        public ParadeService Server { get; private set; }
        public Phone Phone { get; private set; }
        public string DataDir { get; }

        public AppSession(bool launch = true)
        {
            Environment.SetEnvironmentVariable("HOME", Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "parade-" + Guid.NewGuid())).FullName);
            DataDir = Path.Combine(Path.GetTempPath(), "parade-data-" + Guid.NewGuid());
            Copy(Path.Combine(AppContext.BaseDirectory, "data"), DataDir);
            StartServer();
            if (launch) Launch();
        }

        public void StartServer()
        {
            Server = ParadeService.Start(0, DataDir);
            ServerSetting.Apply(Server.Url);
        }

        public void StopServer() => Server.Dispose();

        /// <summary>
        /// Changes what the service serves from one of its data files.
        /// </summary>
        public void EditData(string file, Func<string, string> change) => File.WriteAllText(Path.Combine(DataDir, file), change(File.ReadAllText(Path.Combine(DataDir, file))));

        public Phone Launch()
        {
            foreach (var field in typeof(App).GetFields(BindingFlags.NonPublic | BindingFlags.Static))
                field.SetValue(null, null);
            typeof(MainPageCarousel).GetField("isInitialLoad", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, true);
            return Phone = Phone.Launch(typeof(Droid.MainActivity).Assembly);
        }

        public string Screen => Phone.Screen();

        /// <summary>
        /// The screen after an input (tap TEXT, back, pull, marker TITLE, info TITLE, map).
        /// </summary>
        public string Do(string command) => Phone.Input(command);

        public T Page<T>() where T : Xamarin.Forms.Page => Phone.Run(() => Phone.TopPage as T);

        static void Copy(string from, string to)
        {
            foreach (var file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
            {
                var target = Path.Combine(to, Path.GetRelativePath(from, file));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target);
            }
        }

        public void Dispose()
        {
            Phone?.Dispose();
            Server?.Dispose();
        }
    }
}
