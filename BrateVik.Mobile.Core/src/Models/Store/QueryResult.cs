/*
 * Holds one typed convertible value.
 */
using System;

namespace BrateVik.Mobile.Core.Models.Store
{
    public class QueryResult<T> where T : IConvertible
    {
        public T Value { get; set; }
    }
}
