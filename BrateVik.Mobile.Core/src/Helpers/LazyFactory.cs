/*
 * Shortcuts for building Lazy values, either from a parameterless constructor or from a supplied
 * factory. The factory runs on the first read of Value.
 */
using System;

namespace BrateVik.Mobile.Core.Helpers
{
    public class LazyFactory
    {
        public static LazyFactory<T> For<T>() where T : new()
        {
            return new LazyFactory<T>(() => new T());
        }

        public static LazyFactory<T> From<T>(Func<T> factory)
        {
            return new LazyFactory<T>(factory);
        }
    }

    /// <summary>
    /// Adds no behaviour of its own, so it keeps Lazy's default thread-safe mode, in which the
    /// factory runs only once.
    /// </summary>
    public class LazyFactory<T> : Lazy<T>
    {
        public LazyFactory(Func<T> valueFactory) : base(valueFactory)
        {
        }
    }
}
