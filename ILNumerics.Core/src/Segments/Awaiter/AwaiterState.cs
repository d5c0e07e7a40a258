/*
 * Names an awaiter's stages, Created to Completed, and pairs a continuation Action with the
 * ExecutionContext stored for it.
 */
using ILNumerics.Core.Multiplaform;
using ILNumerics.Core.Segments;
using System;
using System.Threading;

namespace ILNumerics.Core.Segments.Awaiter {
    internal enum AwaiterState { 
        Created,
        Prepared, 
        Started,
        Completed
    }

    internal struct ContinuationContext { 

        internal ExecutionContext ExecutionContext;
        internal Action           Action;

    }
}
