/*
 * Base for objects that expose methods to the web view by name. Public instance methods tagged
 * with HandlerMethodAttribute, inherited ones included, are gathered once into a case-insensitive
 * map. Respond looks a name up there, fills each parameter from the injected js request handler,
 * the cancellation token or the JSON request, and awaits the returned Task<JToken>. Scope also
 * yields a folder-safe IOScope that GetFilePath uses.
 */
using BrateVik.Mobile.Core.Providers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace BrateVik.Mobile.Core.Handlers
{
    public abstract class Handler : IHandler
    {
        public abstract EmbeddedResourceProvider Providers { get; }

        public abstract string Scope { get; }

        /// <summary>
        /// Stops characters in a string which are invalid for file system.
        /// Useful for creating user scoped folder names
        /// </summary>
        public static string TidyValueForFileSystem(string value)
        {
            // Every invalid file-name character becomes an underscore, so "a:b" gives "a_b" where
            // ':' is invalid, and null gives an empty string.
            return string.Join("_", (value ?? "").Split(Path.GetInvalidFileNameChars()));
        }

        private string _IOScope;
        /// <summary>
        /// the scope scannitized for use as a folder name
        /// </summary>
        public string IOScope => _IOScope ?? (_IOScope = TidyValueForFileSystem(Scope));

        public string GetFilePath(string fileName) => App.GetFilePath(IOScope, fileName);

        /// <summary>
        /// Built on first access from the runtime type, so a derived handler's methods are
        /// included, and reused on every later access.
        /// </summary>
        private Dictionary<string, MethodInfo> _HandlerMethods;
        public Dictionary<string, MethodInfo> HandlerMethods
        {
            get
            {
                if (_HandlerMethods != null)
                {
                    return _HandlerMethods;
                }

                _HandlerMethods = GetHandlerMethods(GetType());

                return _HandlerMethods;
            }
        }

        /// <summary>
        /// Exposed as "init": runs the synchronous Init hook first, then awaits InitAsync, so
        /// derived classes can override either one.
        /// </summary>
        [HandlerMethod("init")]
        public async Task<JToken> InitializeHandler()
        {
            this.Init();
            await InitAsync();
            return true;
        }

        public virtual void Init() { }

        public virtual async Task InitAsync()
        {
            await Task.FromResult(true);
        }

        public Task<JToken> Respond(string methodName, JToken request, IJsRequestHandler jsRequestHandler, CancellationToken cancellationToken = default)
        {
            return Respond(this, methodName, request, jsRequestHandler, cancellationToken);
        }

        public static Dictionary<string, MethodInfo> GetHandlerMethods(Type type)
        {
            var attributeType = typeof(HandlerMethodAttribute);
            // GetMethods returns only the most derived override, and inherit=true still finds an
            // attribute placed on the base declaration. Two tagged methods whose names differ only
            // in letter case make ToDictionary throw.
            return type.GetMethods(BindingFlags.Instance | BindingFlags.Public)
               .Select(m => new { Method = m, Describer = m.GetCustomAttributes(attributeType, true).FirstOrDefault() as HandlerMethodAttribute })
               .Where(x => x.Describer != null)
               .ToList()
               .ToDictionary(x => x.Describer.MethodName, x => x.Method, StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Basic handler method caller.
        /// Executes a given method on a hanlder and injects any cancellation tokens / js request handlers needed
        /// </summary>
        public static async Task<JToken> Respond(IHandler handler, string methodName, JToken request, IJsRequestHandler jsRequestHandler, CancellationToken cancellationToken = default)
        {
            if (methodName.IsEmpty())
            {
                throw new ArgumentException("'methodName' cannot be null or whitespace", nameof(methodName));
            }

            if (!handler.HandlerMethods.TryGetValue(methodName, out var method))
            {
                throw new Exception("Handler does not define method '" + methodName + "'");
            }

            var parmeters = method.GetParameters();
            // method has no arguments
            if (parmeters.Count() == 0)
            {
                // Parameterless methods are called with no arguments, and the result must be a
                // Task<JToken> or the cast throws.
                return await ((Task<JToken>)method.Invoke(handler, null));
            }

            // The whole request is converted separately for every parameter that is not an
            // injected type, so two such parameters would each get the same JSON converted to
            // their own type.
            var args = parmeters.Select(param =>
            {
                var argType = param.ParameterType;

                // assume js request param if argument is of type IJsRequestHandler
                if (argType == typeof(IJsRequestHandler))
                {
                    return jsRequestHandler;
                }

                if (argType == typeof(CancellationToken))
                {
                    return cancellationToken;
                }

                // A missing or JSON-null request falls back to the parameter's default, so
                // "get-relative-pressure" gets 3. Without a default, null is passed, and
                // reflection turns that into a zero value for value-type parameters.
                if ((request == null || request.Type == JTokenType.Null) && param.HasDefaultValue)
                {
                    return param.DefaultValue;
                }

                // assume this is json from the webview
                return request?.ToObject(argType);
            }).ToArray();

            // Exceptions the invoked method throws synchronously arrive wrapped in
            // TargetInvocationException, while faults stored in the returned task are rethrown
            // unwrapped by this await.
            return await ((Task<JToken>)method.Invoke(handler, args));
        }

        /// <summary>
        /// Joins name and scope with a dot, so ("hardware", "main") gives "hardware.main".
        /// </summary>
        public static string GetInjectionKey(string handlerName, string handlerScope)
        {
            return $"{handlerName}.{handlerScope}";
        }
    }
}
