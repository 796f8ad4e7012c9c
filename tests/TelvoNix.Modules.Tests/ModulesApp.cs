using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using BrateVik.Mobile.Core;
using BrateVik.Mobile.Core.Handlers;
using BrateVik.Mobile.Core.Services;
using BrateVik.Mobile.SimpleAudioPlayer;
using Microsoft.Maui.Devices.Sensors;
using Newtonsoft.Json.Linq;
using TelvoNix.MagneticTool;
using TelvoNix.MagneticTool.MagnitudeCalculations;
using TelvoNix.Refrigerants;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TelvoNix.Modules.Tests
{
    /// <summary>
    /// Sets App up as the app's start does for the modules under test (config, host, container of
    /// their [Handler]s and the refrigerants module's providers), with a local HTTP listener as the
    /// web API: it serves an empty data package at .../db and echoes the path of anything else.
    /// </summary>
    public static class ModulesApp
    {
        public static string ApiHost { get; }

        static ModulesApp()
        {
            var data = Path.Combine(Path.GetTempPath(), "modules-tests-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("APP_DATA_DIR", data);
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            ApiHost = $"http://localhost:{((IPEndPoint)probe.LocalEndpoint).Port}/";
            probe.Stop();
            StartApi(EmptyPackage(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".db3")));

            App.Config = new AppConfig { AppScope = "global", BrateVikApiHost = ApiHost };
            App.Host = new TestHost();
            var builder = new ContainerBuilder();
            RefrigerantsModule.Initialize(builder);
            var modules = new[] { typeof(RefrigerantsModule), typeof(MagneticToolModule), typeof(TXVSelection.TXVSelectionModule), typeof(LowGwp.LowGwpModule), typeof(SpareParts.SparePartsModule) };
            foreach (var type in modules.SelectMany(x => x.Assembly.GetTypes()).Where(x => !x.IsAbstract && x.GetCustomAttribute<HandlerAttribute>() != null))
            {
                var attribute = type.GetCustomAttribute<HandlerAttribute>();
                builder.RegisterType(type).Keyed<IHandler>(Handler.GetInjectionKey(attribute.Name, attribute.Scope)).SingleInstance();
            }
            builder.RegisterType<SilentSensor>().As<IMagneticSensorService>();
            App.Container = builder.Build();
        }

        /// <summary>A data package whose database has the low-GWP table but no rows.</summary>
        static byte[] EmptyPackage(string file)
        {
            using (var db = new SQLite.SQLiteConnection(file)) db.Execute("CREATE TABLE valves_refs (Path TEXT PRIMARY KEY, ValveId TEXT)");
            using var zip = new MemoryStream();
            using (var archive = new ZipArchive(zip, ZipArchiveMode.Create, true)) archive.CreateEntryFromFile(file, "data_store.db3");
            return zip.ToArray();
        }

        static void StartApi(byte[] emptyPackage)
        {
            var listener = new HttpListener();
            listener.Prefixes.Add(ApiHost);
            listener.Start();
            Task.Run(async () =>
            {
                while (true)
                {
                    var context = await listener.GetContextAsync();
                    var path = context.Request.Url.PathAndQuery;
                    var bytes = path.EndsWith("/db") ? emptyPackage : Encoding.UTF8.GetBytes(new JObject { ["path"] = path }.ToString());
                    await context.Response.OutputStream.WriteAsync(bytes);
                    context.Response.Close();
                }
            });
        }

        /// <summary>Sends a request to the scope's http handler as the page's bridge message does.</summary>
        public static Task<JToken> Http(string scope, string endpoint, object parameters = null, string data = null, string method = "get")
            => App.GetRegisteredHandler("http", scope).Respond(method, new JObject
            {
                ["endpoint"] = endpoint,
                ["params"] = parameters == null ? null : JObject.FromObject(parameters),
                ["data"] = data == null ? null : JToken.Parse(data),
            }, null);

        /// <summary>A fresh handler, built as the container builds it, once App is set up.</summary>
        public static T New<T>() where T : new() => new T();

        public static Task<JToken> Init(string scope) => App.GetRegisteredHandler("http", scope).Respond("init", null, null);
    }

    /// <summary>
    /// Stands for the Android host (019's BrateVikAndroidHost): background work runs at once and the
    /// magnetic tool's sound player only counts what it is asked to play.
    /// </summary>
    public class TestHost : Host, IHost, IBackgroundService, ISimpleAudioPlayerHost
    {
        public IHardwareService Hardware => null;
        public IFirebaseService FirebaseService => null;
        public IInstabugService InstabugService => null;
        public IBackgroundService BackgroundService => this;
        public ISecureStorageService SecureStorageService => null;
        public override IUIService UIService => null;
        public string DeviceCountryIso => "DE";
        public ISimpleAudioPlayer SimpleAudioPlayer { get; } = new RecordingPlayer();

        public Task RunAsync(Func<CancellationToken, Task> action, Func<Task> onEnded = null, Func<Task> onExpiring = null, Action<Exception> onError = null, string scope = null)
            => action(CancellationToken.None);
    }

    public class RecordingPlayer : ISimpleAudioPlayer
    {
        public int Plays;
        public double Volume { get; set; }
        public bool Load(Stream audioStream) => audioStream != null;
        public void Play() => Interlocked.Increment(ref Plays);
    }

    /// <summary>Stands for the Android magnetometer service; the tests hand readings to the handler.</summary>
    public class SilentSensor : IMagneticSensorService
    {
        public event EventHandler<MagneticField> ReadingChanged { add { } remove { } }
        public bool IsMonitoring => true;
        public void Start(SensorSpeed sensorSpeed = SensorSpeed.Game) { }
        public void Stop() { }
    }
}
