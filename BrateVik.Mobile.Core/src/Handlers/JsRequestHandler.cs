/*
 * Takes JSON requests from a web view, routes each one to a handler chosen by name and scope, and
 * replies by running JavaScript in that view. Respond passes the handler a cancellation token
 * keyed by the message's ct id. It then calls resolve, reject or cancelled with the request id,
 * and removes the token whatever the outcome. A cancel message cancels that same token. The store
 * base class keeps values either in Preferences, in a container per scope, or in JSON files. It
 * caches chosen keys for the session and raises a static event after each save.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BrateVik.Mobile.Core.Handlers.Http;
using BrateVik.Mobile.Core.Models;
using BrateVik.Mobile.Core.Models.Store;
using BrateVik.Mobile.Core.Providers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xamarin.Essentials;

namespace BrateVik.Mobile.Core.Handlers
{
    public class DbInfoModel
    {
        public long UpdateDateTick { get; set; }
    }
    /// <summary>
    /// Maps a request's ct id to its token source. GetOrCreateToken creates the source when the
    /// request starts, a cancel message reaches Respond and cancels it, and TryDisposeToken removes
    /// it when the request ends.
    /// </summary>
    public class JsRequestCancellationHandler : IHandler
    {
        public ConcurrentDictionary<string, CancellationTokenSource> Sources { get; }

        public JsRequestCancellationHandler() => Sources = new ConcurrentDictionary<string, CancellationTokenSource>();

        public Task<JToken> Respond(string methodName, JToken request, IJsRequestHandler jsRequestHandler, CancellationToken cancellationToken = default)
        {
            // The id comes from the request's ct field. An empty id is an error, and so is an id
            // with no source, for example one whose request has already finished and been removed.
            // Either error is reported to the page as a rejection.
            var id = request?.Value<string>("ct");
            if (id.IsEmpty()) throw new Exception("Cancellation token id 'cTId' is undefined.");
            if (!TryCancelToken(id)) throw new Exception("No cancellation token found with the ID: '" + id + "'. The token might have already been consumed.");
            return Task.FromResult(JToken.FromObject(true));
        }

        public CancellationToken GetOrCreateToken(string cancellationTokenId)
        {
            // Without an id the request cannot be cancelled, so it gets CancellationToken.None and
            // nothing is stored.
            if (cancellationTokenId.IsEmpty()) return CancellationToken.None;
            // A repeated id reuses the source already stored, so both requests share one token.
            if (!Sources.TryGetValue(cancellationTokenId, out var tokenSource))
            {
                tokenSource = new CancellationTokenSource();
                Sources.TryAdd(cancellationTokenId, tokenSource);
            }

            return tokenSource.Token;
        }

        public bool TryCancelToken(string cancellationTokenId)
        {
            if (!cancellationTokenId.IsNotEmpty() ||
                !Sources.TryGetValue(cancellationTokenId, out var tokenSource)) return false;
            // Cancelling twice is harmless: the second call skips Cancel and still reports
            // success.
            if (!tokenSource.IsCancellationRequested) tokenSource.Cancel();
            return true;
        }

        public bool TryDisposeToken(string cancellationTokenId)
        {
            // An empty or unknown id is not treated as an error, so the result is true in every
            // case.
            if (!cancellationTokenId.IsNotEmpty() ||
                !Sources.TryRemove(cancellationTokenId, out var tokenSource)) return true;
            tokenSource.Dispose();
            return true;
        }

        /// <summary>
        /// No reflected methods are exposed; cancel messages are handled directly by Respond.
        /// </summary>
        public Dictionary<string, System.Reflection.MethodInfo> HandlerMethods => null;
    }
    public class JsRequestHandler : IJsRequestHandler
    {
        public JsRequestCancellationHandler CancellationHandler { get; }

        public JsRequestHandler(IWebViewWrapper webViewWrapper)
        {
            WebViewWrapper = webViewWrapper;
            CancellationHandler = new JsRequestCancellationHandler();
        }

        public static bool OutputJsRequestResponse = false;
        public IWebViewWrapper WebViewWrapper { get; set; }

        public async Task Respond(string request)
        {
            try
            {
                // A malformed message fails here, before an id is known. The outer catch can then
                // only dispatch the general native.handler.error event and cannot reject a
                // specific request.
                var message = JObject.Parse(request);

                var id = message.Value<int>("id");
                // Value<int> yields 0 when id is absent, so 0 counts as missing and cannot serve
                // as a real request id.
                if (id == 0) throw new Exception("missing required arguments 'id'");
                // Handler, method and scope are trimmed and lower-cased, which makes matching
                // case-insensitive. A missing field stays null.
                var handlerName = message.Value<string>("handler")?.Trim().ToLower();
                var methodName = message.Value<string>("method")?.Trim().ToLower();
                var scope = message.Value<string>("scope")?.Trim().ToLower();
                var data = message["data"];
                var cTId = message.Value<string>("ct");

                try
                {
                    // The token is tied to the ct id, so a cancel message naming the same id can
                    // stop this call.
                    var response = await GetHandler(handlerName, scope).Respond(methodName, data, this, CancellationHandler.GetOrCreateToken(cTId));
                    this.ResolveJsRequest(scope, id, response);
                    return;
                }
                catch (HandlerException e)
                {
                    this.RejectJsRequest(scope, id, e.HandlerError);
                    App.LogError($"JS Handler HandlerException: {handlerName} {methodName} {scope} {data} {e}");
                    return;
                }
                catch (OperationCanceledException)
                {
                    // Cancellation gets its own cancelled reply instead of a rejection, so the
                    // page can tell the two apart.
                    this.CancelledJsRequest(scope, id);
                    return;
                }
                catch (Exception e)
                {
                    // Only the message goes back to the page; the full exception, with handler,
                    // method, scope and data, goes to the log.
                    this.RejectJsRequest(scope, id, e.Message);
                    App.LogError($"JS Handler Exception: {handlerName} {methodName} {scope} {data} {e}");
                    return;
                }
                finally
                {
                    // Runs on every path, including the early returns, so each id's source is
                    // removed when its request ends. A later cancel for that id then fails as not
                    // found.
                    this.CancellationHandler.TryDisposeToken(cTId);
                }
            }
            catch (Exception e)
            {
                // Reaching here means the message itself could not be handled, so the page gets an
                // event and no request is settled.
                this.DispatchJsMessage("native.handler.error", e.Message);
                App.LogError($"JS Handler Failure: {e}");
            }
        }

        public void DispatchJsMessage(string eventName) => this.DispatchJsMessage<string>(eventName);
        public void DispatchJsMessage<T>(string eventName, T data = default(T)) => ExecuteJs("dispatch", eventName, data);
        public void ResolveJsRequest(string scope, int requestId) => this.ResolveJsRequest<string>(scope, requestId);
        /// <summary>
        /// Replies carry scope and request id first so the page can match them to its pending call.
        /// The overload without data sends null, for example resolve("global",7,null).
        /// </summary>
        public void ResolveJsRequest<T>(string scope, int requestId, T data = default(T)) => ExecuteJs("resolve", scope, requestId, data);
        public void RejectJsRequest(string scope, int requestId) => this.RejectJsRequest<string>(scope, requestId);
        public void RejectJsRequest<T>(string scope, int requestId, T error = default(T)) => ExecuteJs("reject", scope, requestId, error);
        public void CancelledJsRequest(string scope, int requestId) => ExecuteJs("cancelled", scope, requestId);

        public void ExecuteJs(string method, params object[] args)
        {
            // Each argument is JSON-serialized, so strings arrive quoted and objects as literals.
            // For example, ExecuteJs("resolve", "global", 7, true) runs resolve("global",7,true).
            var jsCommand = args == null || args.Length == 0
                ? $"{method}()"
                : $"{method}({string.Join(",", args.Select(x => JsonConvert.SerializeObject(x)))})";
            ExecuteRawJs(jsCommand);
        }

        public void ExecuteRawJs(string js)
        {
            this.WebViewWrapper.ExecuteJs(js);
        }

        private IHandler GetHandler(string handlerName, string scope)
        {
            // The names ui and activity go to the web view wrapper, and cancel goes to the
            // cancellation handler, whatever the scope. Any other name needs a scope and is looked
            // up in the app's handler registry.
            if (handlerName.IsEmpty()) throw new ArgumentException("'handlerName' cannot be null or whitespace", nameof(handlerName));
            switch (handlerName)
            {
                case "ui":
                case "activity":
                    return WebViewWrapper;
                case "cancel":
                    return CancellationHandler;
            }

            if (string.IsNullOrWhiteSpace(scope))
                throw new ArgumentException("'scope' cannot be null or whitespace", nameof(scope));
            return App.GetRegisteredHandler(handlerName, scope);
        }
    }
    public abstract class StoreHandler : Handler, IStoreHandler
    {
        /// <summary>
        /// Per-instance session cache. It is created on the first cached write and holds only items
        /// whose key appears in CacheableKeys.
        /// </summary>
        public Dictionary<string, StoreKeyValue> CachedItems;
        /// <summary>
        /// Each scope gets its own container, for example "ralnezo-global".
        /// </summary>
        public string ContainerName => "ralnezo" + "-" + Scope;

        /// <summary>
        /// Static, so subscribers hear saves from the stores of every scope. Each saved item is
        /// delivered once to every subscriber.
        /// </summary>
        public static event EventHandler<StoreKeyValue> OnStoreValuesUpdated;

        public string CleanItemKey(string key) => key?.Trim();
        /// <summary>
        /// Reads data.key and trims it. A missing key becomes an empty string through the string
        /// interpolation.
        /// </summary>
        public string GetRequestedKey(JToken request) => CleanItemKey($"{request.SelectToken("data.key")}");

        [HandlerMethod("get")]
        public async Task<JToken> Get(JToken request)
        {
            var key = GetRequestedKey(request);
            var item = await GetAsync(key);
            return item?.Value;
        }

        [HandlerMethod("get-multiple")]
        public async Task<JToken> GetMultiple(JToken request)
        {
            var keys = request.SelectToken("data.keys").ToObject<string[]>();
            var result = await GetAsync(keys);
            // The reply is one JSON object mapping each key to its value.
            return JToken.FromObject(result.ToDictionary(x => x.Key, x => x.Value));
        }

        [HandlerMethod("set")]
        public async Task<JToken> Set(JToken request)
        {
            var key = GetRequestedKey(request);
            var value = request.SelectToken("data.value");
            return await Set(key, value);
        }

        [HandlerMethod("set-multiple")]
        public async Task<JToken> Setmultiple(JToken request)
        {
            // A missing data.items becomes an empty array. StorePreferences returns early on an
            // empty array, so nothing is saved and no event fires.
            var values = (request.SelectToken("data.items")?.ToObject<Dictionary<string, JToken>>() ??
                          new Dictionary<string, JToken>())
                .Select(x => new StoreKeyValue { Key = x.Key, Value = x.Value }).ToArray();
            return await Set(values);
        }

        [HandlerMethod("remove")]
        public async Task<JToken> Remove(JToken request)
        {
            var key = GetRequestedKey(request);
            return await Remove(new[] { key });
        }

        public StoreKeyValue Get(string key)
        {
            // A cached item comes back as stored. Otherwise the item is read from Preferences or a
            // file, passed through StoreValueOrDefault, and cached if its key allows it.
            if (TryGetCached(key, out var cached)) return cached;
            return GetPreferences(key, true);
        }

        public async Task<StoreKeyValue> GetAsync(string key)
        {
            return await Task.FromResult(Get(key));
        }

        public async Task<JToken> GetValue(string key)
        {
            return (await GetAsync(key))?.Value;
        }

        public virtual StoreKeyValue[] Get(params string[] keys)
        {
            // retrieveKeys starts with all keys and loses each one found in the cache, so only
            // misses are read from storage. The result lists cached items first and fetched ones
            // after, not in request order.
            var retrieveKeys = keys.ToList();
            var storeItems = new List<StoreKeyValue>();
            foreach (var key in keys)
            {
                if (TryGetCached(key, out var cachedItem))
                {
                    retrieveKeys.Remove(key);
                    storeItems.Add(cachedItem);
                }
            }

            if (retrieveKeys.Count > 0)
            {
                var items = GetPreferences(retrieveKeys.ToArray(), true);
                storeItems.AddRange(items);
            }

            return storeItems.ToArray();
        }

        public virtual async Task<StoreKeyValue[]> GetAsync(params string[] keys)
        {
            return await Task.FromResult(Get(keys));
        }

        /// <summary>
        /// Hook for supplying a default when a stored value is missing or empty. The base version
        /// returns the item unchanged, even when it is null.
        /// </summary>
        public virtual StoreKeyValue StoreValueOrDefault(string key, StoreKeyValue item)
        {
            return item;
        }

        /// <summary>
        /// Called inside the store lock after each save, with the saved items and before
        /// subscribers are notified.
        /// </summary>
        public virtual void StoreValuesUpdated(StoreKeyValue[] items)
        {
        }


        /// <summary>List of cachable keys - cached forever (only for the app session)</summary>
        public virtual string[] CacheableKeys { get; }

        private bool TryGetCached(string key, out StoreKeyValue cachedItem)
        {
            // A null cache means nothing has been cached yet, so every key is a miss.
            if (CachedItems is null)
            {
                cachedItem = null;
                return false;
            }

            return CachedItems.TryGetValue(key, out cachedItem);
        }

        private void SetCachedItem(StoreKeyValue item)
        {
            if (CachedItems is null) CachedItems = new Dictionary<string, StoreKeyValue>();
            CachedItems[item.Key] = item;
        }

        private void SetCacheableItems(params StoreKeyValue[] items)
        {
            // Only keys listed in CacheableKeys are cached; when there is no list, nothing is
            // cached.
            if (CacheableKeys is null || items is null) return;
            foreach (var item in items)
            {
                if (CacheableKeys.Contains(item.Key)) SetCachedItem(item);
            }
        }

        private void RemoveCacheableItems(params string[] keys)
        {
            if (CacheableKeys is null || keys is null) return;
            // Empty keys are skipped. A cacheable key is dropped from the cache so that the next
            // read goes back to storage.
            foreach (var key in keys.Where(x => x.IsNotEmpty()))
            {
                if (CacheableKeys.Contains(key))
                {
                    if (CachedItems?.ContainsKey(key) != true) continue;
                    CachedItems?.Remove(key);
                }
            }
        }

        public virtual async Task<bool> Set(string key, object value) => await Set(key, JToken.FromObject(value));

        public virtual async Task<bool> Set(string key, JToken value)
        {
            return await Set(new StoreKeyValue { Key = key, Value = value });
        }

        /// <summary>Saves value/s in the store</summary>
        public virtual async Task<bool> Set(params StoreKeyValue[] items)
        {
            // The work is synchronous; Task.FromResult only fits it to the Task return type.
            SetPreferences(items);
            return await Task.FromResult(true);
        }

        /// <summary>Deletes data by a key</summary>
        public virtual async Task<bool> Remove(params string[] key)
        {
            RemovePreferences(key);
            return await Task.FromResult(true);
        }

        #region Preferences

        /// <summary>
        /// This is the lock object used to acquire lock in non-async codes.
        /// </summary>
        private readonly object dbStoreLock = new object();

        public StoreKeyValue GetPreferences(string key, bool selfOrDefault = true)
        {
            // The key is trimmed first so that the cache and the storage see the same form. The
            // item is cached after the default is applied, so later cached reads also get the
            // default.
            key = CleanItemKey(key);
            var item = GetPreferences(new[] { key }, true).FirstOrDefault();
            if (!selfOrDefault) return item;
            var valueOrDefaultItem = StoreValueOrDefault(key, item);
            SetCacheableItems(valueOrDefaultItem);
            return valueOrDefaultItem;
        }

        private StoreKeyValue[] GetPreferences(string[] keys, bool selfOrDefault = true)
        {
            return ReadPreferences(keys, selfOrDefault);
        }

        private void SetPreferences(params StoreKeyValue[] items)
        {
            StorePreferences(items);
        }

        protected virtual StoreKeyValue[] ReadPreferences(string[] keys, bool selfOrDefault = true)
        {
            StoreKeyValue[] items = null;
            if (keys != null && keys.Length != 0)
            {
                keys = keys.Select(x => CleanItemKey(x)).ToArray();
                var itemList = new List<StoreKeyValue>();
                foreach (var key in keys)
                {
                    // Keys in JsonFileStorageKeys are read from their own JSON file. Other keys
                    // come from Preferences in this scope's container, with an empty string when a
                    // key is absent.
                    if (IsJsonFileStorageKey(key))
                    {
                        itemList.Add(ReadFromFileSystem(key));
                    }
                    else
                    {
                        var itemString = Preferences.Get(key, string.Empty, ContainerName);
                        itemList.Add(new StoreKeyValue(key, itemString));
                    }
                }

                items = itemList.ToArray();
            }

            if (items is null) items = new StoreKeyValue[0];
            if (selfOrDefault)
                foreach (var key in keys)
                {
                    // StoreValueOrDefault's return value is not used here. Defaults reach the
                    // array only through changes it makes to the item passed in.
                    StoreValueOrDefault(key, items.FirstOrDefault(x => x.Key == key));
                }

            SetCacheableItems(items);
            return items;
        }

        protected virtual void StorePreferences(params StoreKeyValue[] items)
        {
            // The lock puts writes, cache updates and event raising in sequence across concurrent
            // saves.
            lock (dbStoreLock)
            {
                // An empty array returns before any write, cache update or event.
                if (items != null && items.Length == 0) return;
                foreach (var item in items)
                {
                    // The key is trimmed in place on the caller's item, so the stored entry, the
                    // cache and the event subscribers all see the cleaned key.
                    item.Key = CleanItemKey(item.Key);
                    if (IsJsonFileStorageKey(item.Key))
                    {
                        StoreAsJsonInFileSystem(item);
                        continue;
                    }

                    var json = item.GetSerializedValue();
                    Preferences.Set(item.Key, json, ContainerName);
                }

                SetCacheableItems(items);
                StoreValuesUpdated(items);
                if (OnStoreValuesUpdated is null) return;
                foreach (var item in items)
                {
                    // The invocation list is copied first, so subscribers added or removed during
                    // the loop do not change this round. Each subscriber runs in its own try
                    // block, so one failure is logged and does not stop the others.
                    foreach (var handler in OnStoreValuesUpdated?.GetInvocationList().Cast<EventHandler<StoreKeyValue>>().ToList() ?? new List<EventHandler<StoreKeyValue>>())
                    {
                        try
                        {
                            handler(this, item);
                        }
                        catch (Exception e)
                        {
                            App.LogError($"An error occurred while executing OnStoreValuesUpdated event handler. {e}");
                        }
                    }
                }
            }
        }

        protected virtual void RemovePreferences(params string[] keys)
        {
            if (keys is null) return;
            foreach (var key in keys.Where(x => x.IsNotEmpty()))
            {
                if (IsJsonFileStorageKey(key))
                    RemoveJsonFromFileSystem(key);
                else
                    Preferences.Remove(key, ContainerName);
                // Clearing the cache entry keeps a later read from returning the removed value.
                RemoveCacheableItems(key);
            }
        }


        #endregion


        #region JSON-File Storage

        /// <summary>Keys of data which will be stored as json in the file system</summary>
        public virtual string[] JsonFileStorageKeys { get; }

        /// <summary>Check for file storage key</summary>
        public virtual bool IsJsonFileStorageKey(string key) =>
            JsonFileStorageKeys is not null && JsonFileStorageKeys.Contains(key);

        /// <summary>Gets the name of a storage-file for a given item key</summary>
        public string GetJsonFileNameForKey(string key) => GetFilePath(TidyValueForFileSystem(key) + ".json");

        /// <summary>Reads stored data as json</summary>
        public StoreKeyValue ReadFromFileSystem(string key)
        {
            // The file name is the key, tidied for the file system, plus ".json". A missing file
            // yields an item that holds only the key.
            var filename = GetJsonFileNameForKey(key);
            var value = new StoreKeyValue { Key = key };
            if (File.Exists(filename)) value.SetValueFromSerialized(File.ReadAllText(filename));
            return value;
        }

        /// <summary>Saves data as json</summary>
        public void StoreAsJsonInFileSystem(StoreKeyValue item) =>
            File.WriteAllText(GetJsonFileNameForKey(item.Key), item.GetSerializedValue());

        /// <summary>Deletes data from file system</summary>
        public void RemoveJsonFromFileSystem(string key)
        {
            var filename = GetJsonFileNameForKey(key);
            // A missing file is skipped, so removing an absent key does nothing.
            if (File.Exists(filename)) File.Delete(filename);
        }

        #endregion
    }
}
