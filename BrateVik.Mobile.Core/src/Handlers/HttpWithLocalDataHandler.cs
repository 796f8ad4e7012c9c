/*
 * Keeps a local SQLite data store that is seeded from a zip embedded in the handler's assembly and
 * can later be replaced by a zip downloaded from the API. Init compares the tick in the on-disk
 * info file with the embedded info and, under a lock, installs the embedded archive when files are
 * missing or older. Every install goes through UpdateLocalDbFromStream: extract to a random temp
 * directory, optionally validate, delete the live data directory, move the temp directory into
 * place, then call LocalDbReplaced. The route methods let a client check for updates, start a
 * background download and poll the state and progress that the download writes into properties.
 */
using BrateVik.Mobile.Core.Handlers.Http;
using BrateVik.Mobile.Core.Helpers;
using BrateVik.Mobile.Core.Models;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace BrateVik.Mobile.Core.Handlers
{
    public abstract class HttpWithLocalDataHandler : HttpWithDbHandler
    {
        /// <summary>
        /// Lives beside the db file in the db root; its UpdateDateTick is what ShouldUpdateDb
        /// compares against the embedded info.
        /// </summary>
        public const string DbInfoFileName = "data_store.db3.json";
        public const string EmbeddedDbZipResourceName = "data.zip";
        public const string EmbeddedDbInfoResourceName = "data.info.json";


        /// <summary>
        /// Guards Init so concurrent callers install the embedded archive only once; IsDbInit is
        /// read before and again after taking it.
        /// </summary>
        private readonly object DbInitLock = new object();


        /// <summary>
        /// Source of the download in progress, so a newer DownloadUpdate call can cancel it.
        /// </summary>
        private CancellationTokenSource UpdateDownloadCancellationTokenSource = null;

        /// <summary>
        /// Runs against a connection to the extracted temp copy; returning false or throwing aborts
        /// the update before the live directory is touched.
        /// </summary>
        protected abstract bool ValidateDb(SQLite.SQLiteConnection db);

        /// <summary>
        /// Gets a full file name of the local database info data store.
        /// DB Info filename - <see cref="HttpWithLocalDataHandler.DbInfoFileName"/>.
        /// </summary>
        public virtual string GetDbInfoFullFileName()
            => Path.Combine(GetDbRoot(), DbInfoFileName);

        /// <summary>
        /// Random name inside the db root, so two downloads never write to the same archive file.
        /// </summary>
        public virtual string GetTempArchiveFileName()
            => Path.Combine(GetDbRoot(), $"temp_{Path.GetRandomFileName()}.zip");


        /// <summary>
        /// Random directory per call, so each extraction starts empty and never mixes with the live
        /// data.
        /// </summary>
        public virtual string GetTempDbRoot()
            => GetFilePath($"temp-data-{Path.GetRandomFileName()}");

        public bool IsDbInit { get; private set; }

        public UpdateTaskState UpdateTaskState { get; private set; }

        public float? UpdateDownloadTaskProgress { get; private set; }


        /// <summary>
        /// True when either file is missing; otherwise e.g. local tick 100 and embedded tick 200
        /// gives true, while equal ticks or a newer downloaded tick give false.
        /// </summary>
        public bool ShouldUpdateDb()
        {
            // if db file does not exists
            if (!DbFileExists() || !DbInfoFileExists())
            {
                return true;
            }


            var dbInfo = GetDbInfo();
            var embeddedDbInfo = GetEmbeddedDbInfo();

            return dbInfo.UpdateDateTick < embeddedDbInfo.UpdateDateTick;
        }

        public bool DbInfoFileExists()
            => File.Exists(GetDbInfoFullFileName());

        public DbInfoModel GetDbInfo()
            => JsonHelper.FromFile<DbInfoModel>(GetDbInfoFullFileName());

        public Stream GetEmbeddedDbZipResource()
            => this.Providers.Assembly.GetEmbededResource(EmbeddedDbZipResourceName);

        public DbInfoModel GetEmbeddedDbInfo()
            => this.Providers.Assembly.GetEmbededJson<DbInfoModel>(EmbeddedDbInfoResourceName);


        public override void Init()
        {
            base.Init();

            if (IsDbInit)
            {
                return;
            }
            lock (DbInitLock)
            {
                if (IsDbInit) return;
                try
                {
                    if (ShouldUpdateDb())
                    {
                        App.LogInfo($"Updating local database of http handler '{Scope}'");

                        var tempRoot = GetTempDbRoot();
                        var dbRoot = GetDbRoot();

                        using (var embeddedDbStream = GetEmbeddedDbZipResource())
                        {
                            // The embedded package skips validation; only downloaded packages are
                            // checked with ValidateDb.
                            UpdateLocalDbFromStream(embeddedDbStream, validateDb: false);

                        }

                    }
                    IsDbInit = true;
                }
                catch (Exception ex)
                {
                    // Any failure leaves IsDbInit false, so a later Init call retries the install.
                    throw new Exception("Unable to initialize handler's db", ex);
                }
            }
        }


        /// <summary>
        /// Opens a connection to the db file under the given root and disposes it once the
        /// validation result is known.
        /// </summary>
        protected virtual bool ValidateDb(string root)
        {
            var dbFile = GetDbFullFileName(root);
            using (var db = GetDbConnection(dbFile))
            {
                return ValidateDb(db);
            }
        }


        private void UpdateLocalDbFromStream(System.IO.Stream dbZipStream, bool validateDb = true)
        {
            var tempRoot = GetTempDbRoot();
            var dbRoot = GetDbRoot();
            try
            {
                App.LogInfo($"Updating local database of http handler '{Scope}'");

                // Write data to temp directory.
                ZipHelper.ExtractToDirectory(dbZipStream, tempRoot, true);


                // Validate database's content in temp directory.
                if (validateDb)
                {
                    //  If the db is not valid, an error will be thrown
                    try
                    {
                        // A false result and an exception thrown by the validator both surface as
                        // "Db validation failed." with the cause inside.
                        if (!ValidateDb(tempRoot))
                            throw new Exception("Db is invalid");
                    }
                    catch (Exception ex)
                    {
                        throw new System.Exception("Db validation failed.", ex);
                    }
                }

                // Remove previous data if exists and move data files to main local data directory.
                IOHelper.DeleteDirectoryIfExists(dbRoot);
                // The live directory is deleted only after extraction and validation succeed, then
                // the temp directory takes its place.
                IOHelper.MoveDirectory(tempRoot, dbRoot);
                LocalDbReplaced();
                App.LogInfo($"Updated local database of http handler '{Scope}'");
            }
            catch (Exception ex)
            {

                // Remvoe temp data directory
                IOHelper.DeleteDirectoryIfExists(tempRoot);
                // The temp directory is removed first, then the error is logged and rethrown so
                // Init or the download task sees the failure.
                App.LogInfo($"Unable to update local database of http handler '{Scope}'. Error: {ex}");
                throw ex;
            }


        }




        /// <summary>
        /// Runs once a new local database is in place, for what the handler keeps from the old one.
        /// </summary>
        protected virtual void LocalDbReplaced()
        {
        }

        #region Route Definitions

        [Route("get-update-task-status", "get")]
        public Task<JToken> GetUpdateTaskState()
        {
            // A null progress reads as 0 and values are clamped to 0..100, e.g. 130 becomes 100.
            var progress = UpdateDownloadTaskProgress ?? 0;
            var data = JToken.FromObject(new
            {
                state = UpdateTaskState,
                progress = Math.Max(0, Math.Min(100, progress))
            });
            return Task.FromResult(data);
        }

        [Route("check-for-updates", "get")]
        public async Task<JToken> CheckForUpdates(HttpRequestDataModel request)
        {
            // Before Init has installed a db there is no info file to compare, so no server call
            // is made.
            if (!IsDbInit)
            {
                return JToken.FromObject(new
                {
                    canUpdate = false
                });
            }
            // Sent to the server as "1" unless the caller's query supplies maxDbVersion.
            var maxDbVersion = "1";
            if (request?.QueryParams != null && request.QueryParams.TryGetValue("maxDbVersion", out var requestedMaxDbVersion))
            {
                maxDbVersion = requestedMaxDbVersion;
            }

            var current = GetDbInfo();
            // Sends the local tick with build, package and platform data so the server can decide
            // whether a newer package applies.
            var response = await Get(new HttpRequestDataModel
            {
                Endpoint = "db/check-for-updates",
                QueryParams = new Dictionary<string, string>
                {
                    { "tick", current.UpdateDateTick.ToString() },
                    { "build", AppInfo.BuildString },
                    { "packageId", AppInfo.PackageName  },
                    { "os", DeviceInfo.Platform.ToString() },
                    { "maxDbVersion", maxDbVersion }
                    
                }
            });
            // Accepts PascalCase or camelCase keys from the server; missing values become false
            // and 0.
            return JToken.FromObject(new
            {
                canUpdate = response.Value<bool?>("CanUpdate") ?? response.Value<bool?>("canUpdate") ?? false,
                packageSize = response.Value<int?>("PackageSize") ?? response.Value<int?>("packageSize") ?? 0
            });
        }

        [Route("download-update", "post")]
        public async Task<JToken> DownloadUpdate()
        {
            // Cancels an earlier download; that task's finally clears the field only while it
            // still holds its own source.
            if (UpdateDownloadCancellationTokenSource != null)
            {
                UpdateDownloadCancellationTokenSource.Cancel();
            }


            try
            {
                await App.Host.BackgroundService.RunAsync(async backgroundCanellationToken =>
                {

                    var uriBuilder = GetUrlBuilder(new HttpRequestDataModel
                    {
                        Endpoint = "db"
                    });
                    var tempFileName = GetTempArchiveFileName();

                    this.UpdateTaskState = UpdateTaskState.Started;
                    UpdateDownloadTaskProgress = 0;

                    var cancellationSource = new CancellationTokenSource();
                    UpdateDownloadCancellationTokenSource = cancellationSource;
                    try
                    {
                        // Cancels when either a newer DownloadUpdate call or the background
                        // service requests it.
                        var linkedCancellation = CancellationTokenSource.CreateLinkedTokenSource(cancellationSource.Token, backgroundCanellationToken);

                        var cancelationToken = linkedCancellation.Token;
                        using (var file = new FileStream(tempFileName, FileMode.Create, FileAccess.Write))
                            await HttpClient.DownloadAsync(uriBuilder.Uri.AbsoluteUri, file, (p) =>
                            {
                                UpdateDownloadTaskProgress = p;
                            }, cancelationToken);

                        // Checked before the swap so a cancelled download never replaces the db.
                        // This throws OperationCanceledException, which the generic catch below
                        // logs and rethrows.
                        cancelationToken.ThrowIfCancellationRequested();

                        using (var stream = new FileStream(tempFileName, FileMode.Open))
                        {
                            // Downloaded packages go through ValidateDb because validateDb
                            // defaults to true.
                            UpdateLocalDbFromStream(stream);
                        }

                        // A cancel arriving after the swap still reports Failed although the new
                        // db is already in place.
                        cancelationToken.ThrowIfCancellationRequested();
                        UpdateDownloadTaskProgress = 100;
                        this.UpdateTaskState = UpdateTaskState.Succeeded;
                    }
                    catch (TaskCanceledException)
                    {
                        // Only TaskCanceledException is swallowed here; every other error is
                        // rethrown after marking the state Failed.
                        this.UpdateTaskState = UpdateTaskState.Failed;
                        App.LogError("Content update download task has been canceled.");
                    }
                    catch (Exception ex)
                    {
                        this.UpdateTaskState = UpdateTaskState.Failed;
                        App.LogError($"Unable to download content update. {ex}");
                        throw;
                    }
                    finally
                    {
                        // Clears the shared field only if no newer download has replaced it, so a
                        // newer download's source is kept.
                        Interlocked.CompareExchange(ref UpdateDownloadCancellationTokenSource, null, cancellationSource);
                        cancellationSource.Dispose();
                        IOHelper.DeleteFileIfExists(tempFileName);
                    }
                }, taskName: $"ContentUpdate_{IOScope}_{DateTime.Now.Ticks}");

            }
            catch
            {
                // Covers errors thrown out of RunAsync itself, outside the task's own handlers.
                this.UpdateTaskState = UpdateTaskState.Failed;
                throw;
            }

            return JToken.FromObject(true);
        }
        #endregion
    }
}
