/*
 * Collapses a list of collected errors into one exception or null, which ThrowIfNotNull then
 * throws only when present, so callers can gather failures and raise them once.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BrateVik.Core.Extensions {
	public static class ExceptionExtensions {
		public static Exception AggregateErrors(this ICollection<Exception> exceptions, string aggregateExceptionMessage = null)
		{
			if (exceptions == null)
			{
				throw new ArgumentNullException(nameof(exceptions));
			}
			switch (exceptions.Count)
			{
				case 0:
					return null;
				// A single error is returned as is, not wrapped.
				case 1:
					return exceptions.First();
            }
            aggregateExceptionMessage ??= "Multiple errors occurred";
			return new AggregateException(aggregateExceptionMessage, exceptions);
		}

		public static void ThrowIfNotNull(this Exception exception) {
			if (exception != null) {
				throw exception;
			}
		}
	}
}
