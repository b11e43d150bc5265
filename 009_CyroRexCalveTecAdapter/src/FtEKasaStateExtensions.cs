/*
 * Turns the library's FtEKasaState status into the adapter's EKasaErrorStatus by a plain enum
 * cast, and throws on a null state.
 */
using System;
using CalveTec;

namespace CyroRex.CalveTecAdapter
{
    public static class FtEKasaStateExtensions
    {
        public static Models.EKasaErrorStatus GetErrorStatus(this FtEKasaState self) =>
            self != null ? (Models.EKasaErrorStatus)self.Status : throw new ArgumentNullException(nameof(self));
    }
}
