/*
 * Copies one stream into another through a fixed-size buffer. After each write it reports the
 * cumulative number of bytes copied, which is what the HTTP download uses to compute percentages.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace BrateVik.Mobile.Core
{
    public static class StreamExtension
    {
        ///<summary>Copies the contents of input to output. Doesn't close either stream.</summary>
        public static async Task CopyToAsync(this Stream source, Stream destination,
            int bufferSize, IProgress<long> progress = null, CancellationToken cancellationToken = default)
        {
            if (source == null) throw new ArgumentNullException("source");
            if (!source.CanRead) throw new ArgumentException("Has to be readable", "source");
            if (destination == null) throw new ArgumentNullException("destination");
            if (!destination.CanWrite) throw new ArgumentException("Has to be writable", "destination");
            // A size of 0 passes this check; only negative sizes throw.
            if (bufferSize < 0) throw new ArgumentOutOfRangeException("bufferSize");

            var buffer = new byte[bufferSize];
            long totalBytesRead = 0;
            int bytesRead;

            // A read returning 0 marks the end of the source. `ConfigureAwait(false)` lets
            // continuations run without returning to the caller's synchronization context.
            while ((bytesRead = await source.ReadAsync(buffer, 0, buffer.Length, cancellationToken).ConfigureAwait(false)) != 0)
            {
                await destination
                    .WriteAsync(buffer, 0, bytesRead, cancellationToken)
                    .ConfigureAwait(false);

                totalBytesRead += bytesRead;

                // The reported value is a running total, not the size of this chunk. For example,
                // chunks of 100 and 50 bytes report 100 and then 150.
                progress?.Report(totalBytesRead);
            }
        }
    }
}
