using System;
using ILNumerics.Core;
using ILNumerics.Core.DeviceManagement;
using ILNumerics.Core.MemoryLayer;

namespace ILNumerics
{
    /// <summary>
    /// Helper to allow passing in a list of scalar parameter values.
    /// Returns a <see cref="Span{T}"/> containing the given items aka 
    /// a parameter array. The items are mainly meant to be passed to 
    /// a method directly (array pass). The memory is guaranteed 
    /// to be valid until the current evaluation is finished. 
    /// </summary>
    /// <remarks>
    /// The resulting Span has to be passed to an argument spanning 
    /// the full lifetime of this memory. Passing a reference only 
    /// might lead to invalid memory references for any call to 
    /// succeed this call. The valid lifetime ends with the 
    /// current executing evaluation. 
    /// </remarks>
    [System.Security.SecuritySafeCritical]
    public sealed unsafe class _params<T> where T: unmanaged
    {
        /// <summary>
        /// Thread local memory buffer (for dispatch controller to run concurrently)
        /// </summary>
        [ThreadStatic] static MemoryHandle s_buffer;

        /// <summary>
        /// Gets the buffer for pinned scalars in threadlocal storage. 
        /// </summary>
        /// <remarks>
        /// The buffer will be allocated on first access. 
        /// </remarks>
        /// <value>
        /// The buffer, thread local.
        /// </value>
        unsafe static T* Buffer
        {
            // The getter has no synchronization of its own, and none is needed, because the field
            // is thread-static and each thread reads and writes only its own slot.
            [System.Security.SecuritySafeCritical]
            get
            {
                // Only the first access on a thread allocates. After that the same handle is
                // reused, so every Get call on this thread writes into the same 32 elements.
                if (s_buffer == null)
                    s_buffer = DeviceManager.GetDevice(device: DeviceManager.PinnedDeviceID)
                                            .New<T>(32);
                // The pointer is read again on every access rather than cached. Each returned span
                // therefore points at the start of the one shared buffer, not at a fresh region.
                return (T*)s_buffer.Pointer;
            }
        }

        /// <summary>
        /// Every Get overload writes into the same thread-local buffer from index 0. A second Get
        /// call on the same thread overwrites the values behind any span returned earlier, so a
        /// span must be used before the next call. For example, a = Get(1, 2) followed by b =
        /// Get(7) leaves a reading 7, 2.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        /// <summary>
        /// Gets a span for the given scalar. 
        /// </summary>
        /// <param name="p0">The first item.</param>
        /// <remarks>
        /// Using these methods to pass in scalar values directly passes range checks etc. 
        /// In contrast to constructing a single span of items, no data is copied. 
        /// 
        /// Only meant to be used as direct argument for methods having corresponding overloads.
        /// 
        /// The memory is guaranteed 
        /// to be valid until the current evaluation is finished. 
        /// 
        /// The resulting Span has to be passed to an argument spanning 
        /// the full lifetime of this memory. Passing a reference only 
        /// might lead to invalid memory references for any call to 
        /// succeed this call. The valid lifetime ends with the 
        /// current executing evaluation. 
        /// </remarks>
        public static Span<T> Get(T p0) { T* cp = Buffer; cp[0 ] = p0;  return new Span<T>(cp, 1); }

        /// <summary>
        /// The two values land in slots 0 and 1, and the span length is 2. The remaining slots of
        /// the 32-element buffer keep whatever an earlier call left there, but the span does not
        /// expose them.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        /// <summary>
        /// Gets a span for the given scalars. 
        /// </summary>
        /// <param name="p0">The first item.</param>
        /// <param name="p1">The second item.</param>
        /// <remarks>
        /// Using these methods to pass in scalar values directly passes range checks etc. 
        /// In contrast to constructing a single span of items, no data is copied. 
        /// 
        /// Only meant to be used as direct argument for methods having corresponding overloads.
        /// 
        /// The memory is guaranteed 
        /// to be valid until the current evaluation is finished. 
        /// 
        /// The resulting Span has to be passed to an argument spanning 
        /// the full lifetime of this memory. Passing a reference only 
        /// might lead to invalid memory references for any call to 
        /// succeed this call. The valid lifetime ends with the 
        /// current executing evaluation. 
        /// </remarks>
        public static Span<T> Get(T p0, T p1)
        {
            // The span length must equal the number of slots written. A larger length would expose
            // stale values from earlier calls on this thread.
            T* cp = Buffer; cp[0] = p0; cp[1] = p1; return new Span<T>(cp, 2);
        }

        /// <summary>
        /// Three values fill slots 0 to 2. This overload follows the same overwrite rule as every
        /// other Get: the buffer is shared per thread.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        /// <summary>
        /// Gets a span for the given scalars. 
        /// </summary>
        /// <param name="p0">The first item.</param>
        /// <param name="p1">The second item.</param>
        /// <param name="p2">The third item.</param>
        /// <remarks>
        /// Using these methods to pass in scalar values directly passes range checks etc. 
        /// In contrast to constructing a single span of items, no data is copied. 
        /// 
        /// Only meant to be used as direct argument for methods having corresponding overloads.
        /// 
        /// The memory is guaranteed 
        /// to be valid until the current evaluation is finished. 
        /// 
        /// The resulting Span has to be passed to an argument spanning 
        /// the full lifetime of this memory. Passing a reference only 
        /// might lead to invalid memory references for any call to 
        /// succeed this call. The valid lifetime ends with the 
        /// current executing evaluation. 
        /// </remarks>
        public static Span<T> Get(T p0, T p1, T p2)
        {
            // The length of 3 matches the three assignments before it, so the span covers exactly
            // the values written.
            T* cp = Buffer; cp[0] = p0; cp[1] = p1; cp[2] = p2; return new Span<T>(cp, 3);
        }

        /// <summary>
        /// Four values fill slots 0 to 3 of the thread-local buffer.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        /// <summary>
        /// Gets a span for the given scalars. 
        /// </summary>
        /// <param name="p0">The first item.</param>
        /// <param name="p1">The second item.</param>
        /// <param name="p2">The third item.</param>
        /// <param name="p3">The fourth item.</param>
        /// <remarks>
        /// Using these methods to pass in scalar values directly passes range checks etc. 
        /// In contrast to constructing a single span of items, no data is copied. 
        /// 
        /// Only meant to be used as direct argument for methods having corresponding overloads.
        /// 
        /// The memory is guaranteed 
        /// to be valid until the current evaluation is finished. 
        /// 
        /// The resulting Span has to be passed to an argument spanning 
        /// the full lifetime of this memory. Passing a reference only 
        /// might lead to invalid memory references for any call to 
        /// succeed this call. The valid lifetime ends with the 
        /// current executing evaluation. 
        /// </remarks>
        public static Span<T> Get(T p0, T p1, T p2, T p3)
        {
            // The length of 4 matches slots 0 to 3. Changing one without the other exposes stale
            // data or drops a value.
            T* cp = Buffer; cp[0] = p0; cp[1] = p1; cp[2] = p2; cp[3] = p3; return new Span<T>(cp, 4);
        }

        /// <summary>
        /// Five values fill slots 0 to 4 of the shared buffer.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        /// <summary>
        /// Gets a span for the given scalars. 
        /// </summary>
        /// <param name="p0">The first item.</param>
        /// <param name="p1">The second item.</param>
        /// <param name="p2">The third item.</param>
        /// <param name="p3">The fourth item.</param>
        /// <param name="p4">The fifth item.</param>
        /// <remarks>
        /// Using these methods to pass in scalar values directly passes range checks etc. 
        /// In contrast to constructing a single span of items, no data is copied. 
        /// 
        /// Only meant to be used as direct argument for methods having corresponding overloads.
        /// 
        /// The memory is guaranteed 
        /// to be valid until the current evaluation is finished. 
        /// 
        /// The resulting Span has to be passed to an argument spanning 
        /// the full lifetime of this memory. Passing a reference only 
        /// might lead to invalid memory references for any call to 
        /// succeed this call. The valid lifetime ends with the 
        /// current executing evaluation. 
        /// </remarks>
        public static Span<T> Get(T p0, T p1, T p2, T p3, T p4)
        {
            // The length of 5 matches the five writes before it.
            T* cp = Buffer; cp[0] = p0; cp[1] = p1; cp[2] = p2; cp[3] = p3; cp[4] = p4; return new Span<T>(cp, 5);
        }

        /// <summary>
        /// Six values fill slots 0 to 5 of the shared buffer.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        /// <summary>
        /// Gets a span for the given scalars. 
        /// </summary>
        /// <param name="p0">The first item.</param>
        /// <param name="p1">The second item.</param>
        /// <param name="p2">The third item.</param>
        /// <param name="p3">The fourth item.</param>
        /// <param name="p4">The fifth item.</param>
        /// <param name="p5">The sixth item.</param>
        /// <remarks>
        /// Using these methods to pass in scalar values directly passes range checks etc. 
        /// In contrast to constructing a single span of items, no data is copied. 
        /// 
        /// Only meant to be used as direct argument for methods having corresponding overloads.
        /// 
        /// The memory is guaranteed 
        /// to be valid until the current evaluation is finished. 
        /// 
        /// The resulting Span has to be passed to an argument spanning 
        /// the full lifetime of this memory. Passing a reference only 
        /// might lead to invalid memory references for any call to 
        /// succeed this call. The valid lifetime ends with the 
        /// current executing evaluation. 
        /// </remarks>
        public static Span<T> Get(T p0, T p1, T p2, T p3, T p4, T p5)
        {
            // The length of 6 matches slots 0 to 5.
            T* cp = Buffer; cp[0] = p0; cp[1] = p1; cp[2] = p2; cp[3] = p3; cp[4] = p4; cp[5] = p5; return new Span<T>(cp, 6);
        }

        /// <summary>
        /// Seven values fill slots 0 to 6 of the shared buffer.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        /// <summary>
        /// Gets a span for the given scalars. 
        /// </summary>
        /// <param name="p0">The first item.</param>
        /// <param name="p1">The second item.</param>
        /// <param name="p2">The third item.</param>
        /// <param name="p3">The fourth item.</param>
        /// <param name="p4">The fifth item.</param>
        /// <param name="p5">The sixth item.</param>
        /// <param name="p6">The seventh item.</param>
        /// <remarks>
        /// Using these methods to pass in scalar values directly passes range checks etc. 
        /// In contrast to constructing a single span of items, no data is copied. 
        /// 
        /// Only meant to be used as direct argument for methods having corresponding overloads.
        /// 
        /// The memory is guaranteed 
        /// to be valid until the current evaluation is finished. 
        /// 
        /// The resulting Span has to be passed to an argument spanning 
        /// the full lifetime of this memory. Passing a reference only 
        /// might lead to invalid memory references for any call to 
        /// succeed this call. The valid lifetime ends with the 
        /// current executing evaluation. 
        /// </remarks>
        public static Span<T> Get(T p0, T p1, T p2, T p3, T p4, T p5, T p6)
        {
            // The length of 7 matches the seven writes before it.
            T* cp = Buffer; cp[0] = p0; cp[1] = p1; cp[2] = p2; cp[3] = p3; cp[4] = p4; cp[5] = p5; cp[6] = p6; return new Span<T>(cp, 7);
        }

        /// <summary>
        /// Eight values fill slots 0 to 7, a quarter of the 32 allocated elements.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        /// <summary>
        /// Gets a span for the given scalars. 
        /// </summary>
        /// <param name="p0">The first item.</param>
        /// <param name="p1">The second item.</param>
        /// <param name="p2">The third item.</param>
        /// <param name="p3">The fourth item.</param>
        /// <param name="p4">The fifth item.</param>
        /// <param name="p5">The sixth item.</param>
        /// <param name="p6">The seventh item.</param>
        /// <param name="p7">The eigth item.</param>
        /// <remarks>
        /// Using these methods to pass in scalar values directly passes range checks etc. 
        /// In contrast to constructing a single span of items, no data is copied. 
        /// 
        /// Only meant to be used as direct argument for methods having corresponding overloads.
        /// 
        /// The memory is guaranteed 
        /// to be valid until the current evaluation is finished. 
        /// 
        /// The resulting Span has to be passed to an argument spanning 
        /// the full lifetime of this memory. Passing a reference only 
        /// might lead to invalid memory references for any call to 
        /// succeed this call. The valid lifetime ends with the 
        /// current executing evaluation. 
        /// </remarks>
        public static Span<T> Get(T p0, T p1, T p2, T p3, T p4, T p5, T p6, T p7)
        {
            // The length of 8 matches slots 0 to 7.
            T* cp = Buffer; cp[0] = p0; cp[1] = p1; cp[2] = p2; cp[3] = p3; cp[4] = p4; cp[5] = p5; cp[6] = p6; cp[7] = p7; return new Span<T>(cp, 8);
        }

        /// <summary>
        /// Nine values fill slots 0 to 8 of the shared buffer.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        /// <summary>
        /// Gets a span for the given scalars. 
        /// </summary>
        /// <param name="p0">The first item.</param>
        /// <param name="p1">The second item.</param>
        /// <param name="p2">The third item.</param>
        /// <param name="p3">The fourth item.</param>
        /// <param name="p4">The fifth item.</param>
        /// <param name="p5">The sixth item.</param>
        /// <param name="p6">The seventh item.</param>
        /// <param name="p7">The eigth item.</param>
        /// <param name="p8">The ninth item.</param>
        /// <remarks>
        /// Using these methods to pass in scalar values directly passes range checks etc. 
        /// In contrast to constructing a single span of items, no data is copied. 
        /// 
        /// Only meant to be used as direct argument for methods having corresponding overloads.
        /// 
        /// The memory is guaranteed 
        /// to be valid until the current evaluation is finished. 
        /// 
        /// The resulting Span has to be passed to an argument spanning 
        /// the full lifetime of this memory. Passing a reference only 
        /// might lead to invalid memory references for any call to 
        /// succeed this call. The valid lifetime ends with the 
        /// current executing evaluation. 
        /// </remarks>
        public static Span<T> Get(T p0, T p1, T p2, T p3, T p4, T p5, T p6, T p7, T p8)
        {
            // The length of 9 matches the nine writes before it.
            T* cp = Buffer; cp[0] = p0; cp[1] = p1; cp[2] = p2; cp[3] = p3; cp[4] = p4; cp[5] = p5; cp[6] = p6; cp[7] = p7; cp[8] = p8; return new Span<T>(cp, 9);
        }

        /// <summary>
        /// Ten values fill slots 0 to 9 of the shared buffer.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        /// <summary>
        /// Gets a span for the given scalars. 
        /// </summary>
        /// <param name="p0">The first item.</param>
        /// <param name="p1">The second item.</param>
        /// <param name="p2">The third item.</param>
        /// <param name="p3">The fourth item.</param>
        /// <param name="p4">The fifth item.</param>
        /// <param name="p5">The sixth item.</param>
        /// <param name="p6">The seventh item.</param>
        /// <param name="p7">The eigth item.</param>
        /// <param name="p8">The ninth item.</param>
        /// <param name="p9">The tenth item.</param>
        /// <remarks>
        /// Using these methods to pass in scalar values directly passes range checks etc. 
        /// In contrast to constructing a single span of items, no data is copied. 
        /// 
        /// Only meant to be used as direct argument for methods having corresponding overloads.
        /// 
        /// The memory is guaranteed 
        /// to be valid until the current evaluation is finished. 
        /// 
        /// The resulting Span has to be passed to an argument spanning 
        /// the full lifetime of this memory. Passing a reference only 
        /// might lead to invalid memory references for any call to 
        /// succeed this call. The valid lifetime ends with the 
        /// current executing evaluation. 
        /// </remarks>
        public static Span<T> Get(T p0, T p1, T p2, T p3, T p4, T p5, T p6, T p7, T p8, T p9)
        {
            // The length of 10 matches slots 0 to 9.
            T* cp = Buffer; cp[0] = p0; cp[1] = p1; cp[2] = p2; cp[3] = p3; cp[4] = p4; cp[5] = p5; cp[6] = p6; cp[7] = p7; cp[8] = p8; cp[9] = p9; return new Span<T>(cp, 10);
        }

        /// <summary>
        /// Eleven values fill slots 0 to 10 of the shared buffer.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        /// <summary>
        /// Gets a span for the given scalars. 
        /// </summary>
        /// <param name="p0">The first item.</param>
        /// <param name="p1">The second item.</param>
        /// <param name="p2">The third item.</param>
        /// <param name="p3">The fourth item.</param>
        /// <param name="p4">The fifth item.</param>
        /// <param name="p5">The sixth item.</param>
        /// <param name="p6">The seventh item.</param>
        /// <param name="p7">The eigth item.</param>
        /// <param name="p8">The ninth item.</param>
        /// <param name="p9">The tenth item.</param>
        /// <param name="p10">The 11th item.</param>
        /// <remarks>
        /// Using these methods to pass in scalar values directly passes range checks etc. 
        /// In contrast to constructing a single span of items, no data is copied. 
        /// 
        /// Only meant to be used as direct argument for methods having corresponding overloads.
        /// 
        /// The memory is guaranteed 
        /// to be valid until the current evaluation is finished. 
        /// 
        /// The resulting Span has to be passed to an argument spanning 
        /// the full lifetime of this memory. Passing a reference only 
        /// might lead to invalid memory references for any call to 
        /// succeed this call. The valid lifetime ends with the 
        /// current executing evaluation. 
        /// </remarks>
        public static Span<T> Get(T p0, T p1, T p2, T p3, T p4, T p5, T p6, T p7, T p8, T p9, T p10)
        {
            // The length of 11 matches the eleven writes before it.
            T* cp = Buffer; cp[0] = p0; cp[1] = p1; cp[2] = p2; cp[3] = p3; cp[4] = p4; cp[5] = p5; cp[6] = p6; cp[7] = p7; cp[8] = p8; cp[9] = p9; cp[10] = p10; return new Span<T>(cp, 11);
        }

        /// <summary>
        /// Twelve values fill slots 0 to 11 of the shared buffer.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        /// <summary>
        /// Gets a span for the given scalars. 
        /// </summary>
        /// <param name="p0">The first item.</param>
        /// <param name="p1">The second item.</param>
        /// <param name="p2">The third item.</param>
        /// <param name="p3">The fourth item.</param>
        /// <param name="p4">The fifth item.</param>
        /// <param name="p5">The sixth item.</param>
        /// <param name="p6">The seventh item.</param>
        /// <param name="p7">The eigth item.</param>
        /// <param name="p8">The ninth item.</param>
        /// <param name="p9">The tenth item.</param>
        /// <param name="p10">The 11th item.</param>
        /// <param name="p11">The 12th item.</param>
        /// <remarks>
        /// Using these methods to pass in scalar values directly passes range checks etc. 
        /// In contrast to constructing a single span of items, no data is copied. 
        /// 
        /// Only meant to be used as direct argument for methods having corresponding overloads.
        /// 
        /// The memory is guaranteed 
        /// to be valid until the current evaluation is finished. 
        /// 
        /// The resulting Span has to be passed to an argument spanning 
        /// the full lifetime of this memory. Passing a reference only 
        /// might lead to invalid memory references for any call to 
        /// succeed this call. The valid lifetime ends with the 
        /// current executing evaluation. 
        /// </remarks>
        public static Span<T> Get(T p0, T p1, T p2, T p3, T p4, T p5, T p6, T p7, T p8, T p9, T p10, T p11)
        {
            // The length of 12 matches slots 0 to 11.
            T* cp = Buffer; cp[0] = p0; cp[1] = p1; cp[2] = p2; cp[3] = p3; cp[4] = p4; cp[5] = p5; cp[6] = p6; cp[7] = p7; cp[8] = p8; cp[9] = p9; cp[10] = p10; cp[11] = p11; return new Span<T>(cp, 12);
        }

        /// <summary>
        /// Thirteen values fill slots 0 to 12 of the shared buffer.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        /// <summary>
        /// Gets a span for the given scalars. 
        /// </summary>
        /// <param name="p0">The first item.</param>
        /// <param name="p1">The second item.</param>
        /// <param name="p2">The third item.</param>
        /// <param name="p3">The fourth item.</param>
        /// <param name="p4">The fifth item.</param>
        /// <param name="p5">The sixth item.</param>
        /// <param name="p6">The seventh item.</param>
        /// <param name="p7">The eigth item.</param>
        /// <param name="p8">The ninth item.</param>
        /// <param name="p9">The tenth item.</param>
        /// <param name="p10">The 11th item.</param>
        /// <param name="p11">The 12th item.</param>
        /// <param name="p12">The 13th item.</param>
        /// <remarks>
        /// Using these methods to pass in scalar values directly passes range checks etc. 
        /// In contrast to constructing a single span of items, no data is copied. 
        /// 
        /// Only meant to be used as direct argument for methods having corresponding overloads.
        /// 
        /// The memory is guaranteed 
        /// to be valid until the current evaluation is finished. 
        /// 
        /// The resulting Span has to be passed to an argument spanning 
        /// the full lifetime of this memory. Passing a reference only 
        /// might lead to invalid memory references for any call to 
        /// succeed this call. The valid lifetime ends with the 
        /// current executing evaluation. 
        /// </remarks>
        public static Span<T> Get(T p0, T p1, T p2, T p3, T p4, T p5, T p6, T p7, T p8, T p9, T p10, T p11, T p12)
        {
            // The length of 13 matches the thirteen writes before it.
            T* cp = Buffer; cp[0] = p0; cp[1] = p1; cp[2] = p2; cp[3] = p3; cp[4] = p4; cp[5] = p5; cp[6] = p6; cp[7] = p7; cp[8] = p8; cp[9] = p9; cp[10] = p10; cp[11] = p11; cp[12] = p12; return new Span<T>(cp, 13);
        }

        /// <summary>
        /// Fourteen values fill slots 0 to 13 of the shared buffer.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        /// <summary>
        /// Gets a span for the given scalars. 
        /// </summary>
        /// <param name="p0">The first item.</param>
        /// <param name="p1">The second item.</param>
        /// <param name="p2">The third item.</param>
        /// <param name="p3">The fourth item.</param>
        /// <param name="p4">The fifth item.</param>
        /// <param name="p5">The sixth item.</param>
        /// <param name="p6">The seventh item.</param>
        /// <param name="p7">The eigth item.</param>
        /// <param name="p8">The ninth item.</param>
        /// <param name="p9">The tenth item.</param>
        /// <param name="p10">The 11th item.</param>
        /// <param name="p11">The 12th item.</param>
        /// <param name="p12">The 13th item.</param>
        /// <param name="p13">The 14th item.</param>
        /// <remarks>
        /// Using these methods to pass in scalar values directly passes range checks etc. 
        /// In contrast to constructing a single span of items, no data is copied. 
        /// 
        /// Only meant to be used as direct argument for methods having corresponding overloads.
        /// 
        /// The memory is guaranteed 
        /// to be valid until the current evaluation is finished. 
        /// 
        /// The resulting Span has to be passed to an argument spanning 
        /// the full lifetime of this memory. Passing a reference only 
        /// might lead to invalid memory references for any call to 
        /// succeed this call. The valid lifetime ends with the 
        /// current executing evaluation. 
        /// </remarks>
        public static Span<T> Get(T p0, T p1, T p2, T p3, T p4, T p5, T p6, T p7, T p8, T p9, T p10, T p11, T p12, T p13)
        {
            // The length of 14 matches slots 0 to 13.
            T* cp = Buffer; cp[0] = p0; cp[1] = p1; cp[2] = p2; cp[3] = p3; cp[4] = p4; cp[5] = p5; cp[6] = p6; cp[7] = p7; cp[8] = p8; cp[9] = p9; cp[10] = p10; cp[11] = p11; cp[12] = p12; cp[13] = p13; return new Span<T>(cp, 14);
        }

        /// <summary>
        /// Fifteen values fill slots 0 to 14 of the shared buffer.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        /// <summary>
        /// Gets a span for the given scalars. 
        /// </summary>
        /// <param name="p0">The first item.</param>
        /// <param name="p1">The second item.</param>
        /// <param name="p2">The third item.</param>
        /// <param name="p3">The fourth item.</param>
        /// <param name="p4">The fifth item.</param>
        /// <param name="p5">The sixth item.</param>
        /// <param name="p6">The seventh item.</param>
        /// <param name="p7">The eigth item.</param>
        /// <param name="p8">The ninth item.</param>
        /// <param name="p9">The tenth item.</param>
        /// <param name="p10">The 11th item.</param>
        /// <param name="p11">The 12th item.</param>
        /// <param name="p12">The 13th item.</param>
        /// <param name="p13">The 14th item.</param>
        /// <param name="p14">The 15th item.</param>
        /// <remarks>
        /// Using these methods to pass in scalar values directly passes range checks etc. 
        /// In contrast to constructing a single span of items, no data is copied. 
        /// 
        /// Only meant to be used as direct argument for methods having corresponding overloads.
        /// 
        /// The memory is guaranteed 
        /// to be valid until the current evaluation is finished. 
        /// 
        /// The resulting Span has to be passed to an argument spanning 
        /// the full lifetime of this memory. Passing a reference only 
        /// might lead to invalid memory references for any call to 
        /// succeed this call. The valid lifetime ends with the 
        /// current executing evaluation. 
        /// </remarks>
        public static Span<T> Get(T p0, T p1, T p2, T p3, T p4, T p5, T p6, T p7, T p8, T p9, T p10, T p11, T p12, T p13, T p14)
        {
            // The length of 15 matches the fifteen writes before it.
            T* cp = Buffer; cp[0] = p0; cp[1] = p1; cp[2] = p2; cp[3] = p3; cp[4] = p4; cp[5] = p5; cp[6] = p6; cp[7] = p7; cp[8] = p8; cp[9] = p9; cp[10] = p10; cp[11] = p11; cp[12] = p12; cp[13] = p13; cp[14] = p14; return new Span<T>(cp, 15);
        }

        /// <summary>
        /// Sixteen values fill slots 0 to 15, half of the 32 allocated elements.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        /// <summary>
        /// Gets a span for the given scalars. 
        /// </summary>
        /// <param name="p0">The first item.</param>
        /// <param name="p1">The second item.</param>
        /// <param name="p2">The third item.</param>
        /// <param name="p3">The fourth item.</param>
        /// <param name="p4">The fifth item.</param>
        /// <param name="p5">The sixth item.</param>
        /// <param name="p6">The seventh item.</param>
        /// <param name="p7">The eigth item.</param>
        /// <param name="p8">The ninth item.</param>
        /// <param name="p9">The tenth item.</param>
        /// <param name="p10">The 11th item.</param>
        /// <param name="p11">The 12th item.</param>
        /// <param name="p12">The 13th item.</param>
        /// <param name="p13">The 14th item.</param>
        /// <param name="p14">The 15th item.</param>
        /// <param name="p15">The 16th item.</param>
        /// <remarks>
        /// Using these methods to pass in scalar values directly passes range checks etc. 
        /// In contrast to constructing a single span of items, no data is copied. 
        /// 
        /// Only meant to be used as direct argument for methods having corresponding overloads.
        /// 
        /// The memory is guaranteed 
        /// to be valid until the current evaluation is finished. 
        /// 
        /// The resulting Span has to be passed to an argument spanning 
        /// the full lifetime of this memory. Passing a reference only 
        /// might lead to invalid memory references for any call to 
        /// succeed this call. The valid lifetime ends with the 
        /// current executing evaluation. 
        /// </remarks>
        public static Span<T> Get(T p0, T p1, T p2, T p3, T p4, T p5, T p6, T p7, T p8, T p9, T p10, T p11, T p12, T p13, T p14, T p15)
        {
            // The length of 16 matches slots 0 to 15.
            T* cp = Buffer; cp[0] = p0; cp[1] = p1; cp[2] = p2; cp[3] = p3; cp[4] = p4; cp[5] = p5; cp[6] = p6; cp[7] = p7; cp[8] = p8; cp[9] = p9; cp[10] = p10; cp[11] = p11; cp[12] = p12; cp[13] = p13; cp[14] = p14; cp[15] = p15; return new Span<T>(cp, 16);
        }

        /// <summary>
        /// Seventeen values fill slots 0 to 16 of the shared buffer.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        /// <summary>
        /// Gets a span for the given scalars. 
        /// </summary>
        /// <param name="p0">The first item.</param>
        /// <param name="p1">The second item.</param>
        /// <param name="p2">The third item.</param>
        /// <param name="p3">The fourth item.</param>
        /// <param name="p4">The fifth item.</param>
        /// <param name="p5">The sixth item.</param>
        /// <param name="p6">The seventh item.</param>
        /// <param name="p7">The eigth item.</param>
        /// <param name="p8">The ninth item.</param>
        /// <param name="p9">The tenth item.</param>
        /// <param name="p10">The 11th item.</param>
        /// <param name="p11">The 12th item.</param>
        /// <param name="p12">The 13th item.</param>
        /// <param name="p13">The 14th item.</param>
        /// <param name="p14">The 15th item.</param>
        /// <param name="p15">The 16th item.</param>
        /// <param name="p16">The 17th item.</param>
        /// <remarks>
        /// Using these methods to pass in scalar values directly passes range checks etc. 
        /// In contrast to constructing a single span of items, no data is copied. 
        /// 
        /// Only meant to be used as direct argument for methods having corresponding overloads.
        /// 
        /// The memory is guaranteed 
        /// to be valid until the current evaluation is finished. 
        /// 
        /// The resulting Span has to be passed to an argument spanning 
        /// the full lifetime of this memory. Passing a reference only 
        /// might lead to invalid memory references for any call to 
        /// succeed this call. The valid lifetime ends with the 
        /// current executing evaluation. 
        /// </remarks>
        public static Span<T> Get(T p0, T p1, T p2, T p3, T p4, T p5, T p6, T p7, T p8, T p9, T p10, T p11, T p12, T p13, T p14, T p15, T p16)
        {
            // The length of 17 matches the seventeen writes before it.
            T* cp = Buffer; cp[0] = p0; cp[1] = p1; cp[2] = p2; cp[3] = p3; cp[4] = p4; cp[5] = p5; cp[6] = p6; cp[7] = p7; cp[8] = p8; cp[9] = p9; cp[10] = p10; cp[11] = p11; cp[12] = p12; cp[13] = p13; cp[14] = p14; cp[15] = p15; cp[16] = p16; return new Span<T>(cp, 17);
        }

        /// <summary>
        /// Eighteen values fill slots 0 to 17 of the shared buffer.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        /// <summary>
        /// Gets a span for the given scalars. 
        /// </summary>
        /// <param name="p0">The first item.</param>
        /// <param name="p1">The second item.</param>
        /// <param name="p2">The third item.</param>
        /// <param name="p3">The fourth item.</param>
        /// <param name="p4">The fifth item.</param>
        /// <param name="p5">The sixth item.</param>
        /// <param name="p6">The seventh item.</param>
        /// <param name="p7">The eigth item.</param>
        /// <param name="p8">The ninth item.</param>
        /// <param name="p9">The tenth item.</param>
        /// <param name="p10">The 11th item.</param>
        /// <param name="p11">The 12th item.</param>
        /// <param name="p12">The 13th item.</param>
        /// <param name="p13">The 14th item.</param>
        /// <param name="p14">The 15th item.</param>
        /// <param name="p15">The 16th item.</param>
        /// <param name="p16">The 17th item.</param>
        /// <param name="p17">The 18th item.</param>
        /// <remarks>
        /// Using these methods to pass in scalar values directly passes range checks etc. 
        /// In contrast to constructing a single span of items, no data is copied. 
        /// 
        /// Only meant to be used as direct argument for methods having corresponding overloads.
        /// 
        /// The memory is guaranteed 
        /// to be valid until the current evaluation is finished. 
        /// 
        /// The resulting Span has to be passed to an argument spanning 
        /// the full lifetime of this memory. Passing a reference only 
        /// might lead to invalid memory references for any call to 
        /// succeed this call. The valid lifetime ends with the 
        /// current executing evaluation. 
        /// </remarks>
        public static Span<T> Get(T p0, T p1, T p2, T p3, T p4, T p5, T p6, T p7, T p8, T p9, T p10, T p11, T p12, T p13, T p14, T p15, T p16, T p17)
        {
            // The length of 18 matches slots 0 to 17.
            T* cp = Buffer; cp[0] = p0; cp[1] = p1; cp[2] = p2; cp[3] = p3; cp[4] = p4; cp[5] = p5; cp[6] = p6; cp[7] = p7; cp[8] = p8; cp[9] = p9; cp[10] = p10; cp[11] = p11; cp[12] = p12; cp[13] = p13; cp[14] = p14; cp[15] = p15; cp[16] = p16; cp[17] = p17; return new Span<T>(cp, 18);
        }

        /// <summary>
        /// Nineteen values fill slots 0 to 18 of the shared buffer.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        /// <summary>
        /// Gets a span for the given scalars. 
        /// </summary>
        /// <param name="p0">The first item.</param>
        /// <param name="p1">The second item.</param>
        /// <param name="p2">The third item.</param>
        /// <param name="p3">The fourth item.</param>
        /// <param name="p4">The fifth item.</param>
        /// <param name="p5">The sixth item.</param>
        /// <param name="p6">The seventh item.</param>
        /// <param name="p7">The eigth item.</param>
        /// <param name="p8">The ninth item.</param>
        /// <param name="p9">The tenth item.</param>
        /// <param name="p10">The 11th item.</param>
        /// <param name="p11">The 12th item.</param>
        /// <param name="p12">The 13th item.</param>
        /// <param name="p13">The 14th item.</param>
        /// <param name="p14">The 15th item.</param>
        /// <param name="p15">The 16th item.</param>
        /// <param name="p16">The 17th item.</param>
        /// <param name="p17">The 18th item.</param>
        /// <param name="p18">The 19th item.</param>
        /// <remarks>
        /// Using these methods to pass in scalar values directly passes range checks etc. 
        /// In contrast to constructing a single span of items, no data is copied. 
        /// 
        /// Only meant to be used as direct argument for methods having corresponding overloads.
        /// 
        /// The memory is guaranteed 
        /// to be valid until the current evaluation is finished. 
        /// 
        /// The resulting Span has to be passed to an argument spanning 
        /// the full lifetime of this memory. Passing a reference only 
        /// might lead to invalid memory references for any call to 
        /// succeed this call. The valid lifetime ends with the 
        /// current executing evaluation. 
        /// </remarks>
        public static Span<T> Get(T p0, T p1, T p2, T p3, T p4, T p5, T p6, T p7, T p8, T p9, T p10, T p11, T p12, T p13, T p14, T p15, T p16, T p17, T p18)
        {
            // The length of 19 matches the nineteen writes before it.
            T* cp = Buffer; cp[0] = p0; cp[1] = p1; cp[2] = p2; cp[3] = p3; cp[4] = p4; cp[5] = p5; cp[6] = p6; cp[7] = p7; cp[8] = p8; cp[9] = p9; cp[10] = p10; cp[11] = p11; cp[12] = p12; cp[13] = p13; cp[14] = p14; cp[15] = p15; cp[16] = p16; cp[17] = p17; cp[18] = p18; return new Span<T>(cp, 19);
        }

        /// <summary>
        /// Twenty values fill slots 0 to 19 of the shared buffer.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        /// <summary>
        /// Gets a span for the given scalars. 
        /// </summary>
        /// <param name="p0">The first item.</param>
        /// <param name="p1">The second item.</param>
        /// <param name="p2">The third item.</param>
        /// <param name="p3">The fourth item.</param>
        /// <param name="p4">The fifth item.</param>
        /// <param name="p5">The sixth item.</param>
        /// <param name="p6">The seventh item.</param>
        /// <param name="p7">The eigth item.</param>
        /// <param name="p8">The ninth item.</param>
        /// <param name="p9">The tenth item.</param>
        /// <param name="p10">The 11th item.</param>
        /// <param name="p11">The 12th item.</param>
        /// <param name="p12">The 13th item.</param>
        /// <param name="p13">The 14th item.</param>
        /// <param name="p14">The 15th item.</param>
        /// <param name="p15">The 16th item.</param>
        /// <param name="p16">The 17th item.</param>
        /// <param name="p17">The 18th item.</param>
        /// <param name="p18">The 19th item.</param>
        /// <param name="p19">The 20th item.</param>
        /// <remarks>
        /// Using these methods to pass in scalar values directly passes range checks etc. 
        /// In contrast to constructing a single span of items, no data is copied. 
        /// 
        /// Only meant to be used as direct argument for methods having corresponding overloads.
        /// 
        /// The memory is guaranteed 
        /// to be valid until the current evaluation is finished. 
        /// 
        /// The resulting Span has to be passed to an argument spanning 
        /// the full lifetime of this memory. Passing a reference only 
        /// might lead to invalid memory references for any call to 
        /// succeed this call. The valid lifetime ends with the 
        /// current executing evaluation. 
        /// </remarks>
        public static Span<T> Get(T p0, T p1, T p2, T p3, T p4, T p5, T p6, T p7, T p8, T p9, T p10, T p11, T p12, T p13, T p14, T p15, T p16, T p17, T p18, T p19)
        {
            // The length of 20 matches slots 0 to 19.
            T* cp = Buffer; cp[0] = p0; cp[1] = p1; cp[2] = p2; cp[3] = p3; cp[4] = p4; cp[5] = p5; cp[6] = p6; cp[7] = p7; cp[8] = p8; cp[9] = p9; cp[10] = p10; cp[11] = p11; cp[12] = p12; cp[13] = p13; cp[14] = p14; cp[15] = p15; cp[16] = p16; cp[17] = p17; cp[18] = p18; cp[19] = p19; return new Span<T>(cp, 20);
        }

        /// <summary>
        /// Twenty-one values fill slots 0 to 20 of the shared buffer.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        /// <summary>
        /// Gets a span for the given scalars. 
        /// </summary>
        /// <param name="p0">The first item.</param>
        /// <param name="p1">The second item.</param>
        /// <param name="p2">The third item.</param>
        /// <param name="p3">The fourth item.</param>
        /// <param name="p4">The fifth item.</param>
        /// <param name="p5">The sixth item.</param>
        /// <param name="p6">The seventh item.</param>
        /// <param name="p7">The eigth item.</param>
        /// <param name="p8">The ninth item.</param>
        /// <param name="p9">The tenth item.</param>
        /// <param name="p10">The 11th item.</param>
        /// <param name="p11">The 12th item.</param>
        /// <param name="p12">The 13th item.</param>
        /// <param name="p13">The 14th item.</param>
        /// <param name="p14">The 15th item.</param>
        /// <param name="p15">The 16th item.</param>
        /// <param name="p16">The 17th item.</param>
        /// <param name="p17">The 18th item.</param>
        /// <param name="p18">The 19th item.</param>
        /// <param name="p19">The 20th item.</param>
        /// <param name="p20">The 21st item.</param>
        /// <remarks>
        /// Using these methods to pass in scalar values directly passes range checks etc. 
        /// In contrast to constructing a single span of items, no data is copied. 
        /// 
        /// Only meant to be used as direct argument for methods having corresponding overloads.
        /// 
        /// The memory is guaranteed 
        /// to be valid until the current evaluation is finished. 
        /// 
        /// The resulting Span has to be passed to an argument spanning 
        /// the full lifetime of this memory. Passing a reference only 
        /// might lead to invalid memory references for any call to 
        /// succeed this call. The valid lifetime ends with the 
        /// current executing evaluation. 
        /// </remarks>
        public static Span<T> Get(T p0, T p1, T p2, T p3, T p4, T p5, T p6, T p7, T p8, T p9, T p10, T p11, T p12, T p13, T p14, T p15, T p16, T p17, T p18, T p19, T p20)
        {
            // The length of 21 matches the twenty-one writes before it.
            T* cp = Buffer; cp[0] = p0; cp[1] = p1; cp[2] = p2; cp[3] = p3; cp[4] = p4; cp[5] = p5; cp[6] = p6; cp[7] = p7; cp[8] = p8; cp[9] = p9; cp[10] = p10; cp[11] = p11; cp[12] = p12; cp[13] = p13; cp[14] = p14; cp[15] = p15; cp[16] = p16; cp[17] = p17; cp[18] = p18; cp[19] = p19; cp[20] = p20; return new Span<T>(cp, 21);
        }

        /// <summary>
        /// Twenty-two values fill slots 0 to 21 of the shared buffer.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        /// <summary>
        /// Gets a span for the given scalars. 
        /// </summary>
        /// <param name="p0">The first item.</param>
        /// <param name="p1">The second item.</param>
        /// <param name="p2">The third item.</param>
        /// <param name="p3">The fourth item.</param>
        /// <param name="p4">The fifth item.</param>
        /// <param name="p5">The sixth item.</param>
        /// <param name="p6">The seventh item.</param>
        /// <param name="p7">The eigth item.</param>
        /// <param name="p8">The ninth item.</param>
        /// <param name="p9">The tenth item.</param>
        /// <param name="p10">The 11th item.</param>
        /// <param name="p11">The 12th item.</param>
        /// <param name="p12">The 13th item.</param>
        /// <param name="p13">The 14th item.</param>
        /// <param name="p14">The 15th item.</param>
        /// <param name="p15">The 16th item.</param>
        /// <param name="p16">The 17th item.</param>
        /// <param name="p17">The 18th item.</param>
        /// <param name="p18">The 19th item.</param>
        /// <param name="p19">The 20th item.</param>
        /// <param name="p20">The 21st item.</param>
        /// <param name="p21">The 22nd item.</param>
        /// <remarks>
        /// Using these methods to pass in scalar values directly passes range checks etc. 
        /// In contrast to constructing a single span of items, no data is copied. 
        /// 
        /// Only meant to be used as direct argument for methods having corresponding overloads.
        /// 
        /// The memory is guaranteed 
        /// to be valid until the current evaluation is finished. 
        /// 
        /// The resulting Span has to be passed to an argument spanning 
        /// the full lifetime of this memory. Passing a reference only 
        /// might lead to invalid memory references for any call to 
        /// succeed this call. The valid lifetime ends with the 
        /// current executing evaluation. 
        /// </remarks>
        public static Span<T> Get(T p0, T p1, T p2, T p3, T p4, T p5, T p6, T p7, T p8, T p9, T p10, T p11, T p12, T p13, T p14, T p15, T p16, T p17, T p18, T p19, T p20, T p21)
        {
            // The length of 22 matches slots 0 to 21.
            T* cp = Buffer; cp[0] = p0; cp[1] = p1; cp[2] = p2; cp[3] = p3; cp[4] = p4; cp[5] = p5; cp[6] = p6; cp[7] = p7; cp[8] = p8; cp[9] = p9; cp[10] = p10; cp[11] = p11; cp[12] = p12; cp[13] = p13; cp[14] = p14; cp[15] = p15; cp[16] = p16; cp[17] = p17; cp[18] = p18; cp[19] = p19; cp[20] = p20; cp[21] = p21; return new Span<T>(cp, 22);
        }

        /// <summary>
        /// Twenty-three values fill slots 0 to 22 of the shared buffer.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        /// <summary>
        /// Gets a span for the given scalars. 
        /// </summary>
        /// <param name="p0">The first item.</param>
        /// <param name="p1">The second item.</param>
        /// <param name="p2">The third item.</param>
        /// <param name="p3">The fourth item.</param>
        /// <param name="p4">The fifth item.</param>
        /// <param name="p5">The sixth item.</param>
        /// <param name="p6">The seventh item.</param>
        /// <param name="p7">The eigth item.</param>
        /// <param name="p8">The ninth item.</param>
        /// <param name="p9">The tenth item.</param>
        /// <param name="p10">The 11th item.</param>
        /// <param name="p11">The 12th item.</param>
        /// <param name="p12">The 13th item.</param>
        /// <param name="p13">The 14th item.</param>
        /// <param name="p14">The 15th item.</param>
        /// <param name="p15">The 16th item.</param>
        /// <param name="p16">The 17th item.</param>
        /// <param name="p17">The 18th item.</param>
        /// <param name="p18">The 19th item.</param>
        /// <param name="p19">The 20th item.</param>
        /// <param name="p20">The 21st item.</param>
        /// <param name="p21">The 22nd item.</param>
        /// <param name="p22">The 23rd item.</param>
        /// <remarks>
        /// Using these methods to pass in scalar values directly passes range checks etc. 
        /// In contrast to constructing a single span of items, no data is copied. 
        /// 
        /// Only meant to be used as direct argument for methods having corresponding overloads.
        /// 
        /// The memory is guaranteed 
        /// to be valid until the current evaluation is finished. 
        /// 
        /// The resulting Span has to be passed to an argument spanning 
        /// the full lifetime of this memory. Passing a reference only 
        /// might lead to invalid memory references for any call to 
        /// succeed this call. The valid lifetime ends with the 
        /// current executing evaluation. 
        /// </remarks>
        public static Span<T> Get(T p0, T p1, T p2, T p3, T p4, T p5, T p6, T p7, T p8, T p9, T p10, T p11, T p12, T p13, T p14, T p15, T p16, T p17, T p18, T p19, T p20, T p21, T p22)
        {
            // The length of 23 matches the twenty-three writes before it.
            T* cp = Buffer; cp[0] = p0; cp[1] = p1; cp[2] = p2; cp[3] = p3; cp[4] = p4; cp[5] = p5; cp[6] = p6; cp[7] = p7; cp[8] = p8; cp[9] = p9; cp[10] = p10; cp[11] = p11; cp[12] = p12; cp[13] = p13; cp[14] = p14; cp[15] = p15; cp[16] = p16; cp[17] = p17; cp[18] = p18; cp[19] = p19; cp[20] = p20; cp[21] = p21; cp[22] = p22; return new Span<T>(cp, 23);
        }

        /// <summary>
        /// Twenty-four values fill slots 0 to 23 of the shared buffer.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        /// <summary>
        /// Gets a span for the given scalars. 
        /// </summary>
        /// <param name="p0">The first item.</param>
        /// <param name="p1">The second item.</param>
        /// <param name="p2">The third item.</param>
        /// <param name="p3">The fourth item.</param>
        /// <param name="p4">The fifth item.</param>
        /// <param name="p5">The sixth item.</param>
        /// <param name="p6">The seventh item.</param>
        /// <param name="p7">The eigth item.</param>
        /// <param name="p8">The ninth item.</param>
        /// <param name="p9">The tenth item.</param>
        /// <param name="p10">The 11th item.</param>
        /// <param name="p11">The 12th item.</param>
        /// <param name="p12">The 13th item.</param>
        /// <param name="p13">The 14th item.</param>
        /// <param name="p14">The 15th item.</param>
        /// <param name="p15">The 16th item.</param>
        /// <param name="p16">The 17th item.</param>
        /// <param name="p17">The 18th item.</param>
        /// <param name="p18">The 19th item.</param>
        /// <param name="p19">The 20th item.</param>
        /// <param name="p20">The 21st item.</param>
        /// <param name="p21">The 22nd item.</param>
        /// <param name="p22">The 23rd item.</param>
        /// <param name="p23">The 24th item.</param>
        /// <remarks>
        /// Using these methods to pass in scalar values directly passes range checks etc. 
        /// In contrast to constructing a single span of items, no data is copied. 
        /// 
        /// Only meant to be used as direct argument for methods having corresponding overloads.
        /// 
        /// The memory is guaranteed 
        /// to be valid until the current evaluation is finished. 
        /// 
        /// The resulting Span has to be passed to an argument spanning 
        /// the full lifetime of this memory. Passing a reference only 
        /// might lead to invalid memory references for any call to 
        /// succeed this call. The valid lifetime ends with the 
        /// current executing evaluation. 
        /// </remarks>
        public static Span<T> Get(T p0, T p1, T p2, T p3, T p4, T p5, T p6, T p7, T p8, T p9, T p10, T p11, T p12, T p13, T p14, T p15, T p16, T p17, T p18, T p19, T p20, T p21, T p22, T p23)
        {
            // The length of 24 matches slots 0 to 23.
            T* cp = Buffer; cp[0] = p0; cp[1] = p1; cp[2] = p2; cp[3] = p3; cp[4] = p4; cp[5] = p5; cp[6] = p6; cp[7] = p7; cp[8] = p8; cp[9] = p9; cp[10] = p10; cp[11] = p11; cp[12] = p12; cp[13] = p13; cp[14] = p14; cp[15] = p15; cp[16] = p16; cp[17] = p17; cp[18] = p18; cp[19] = p19; cp[20] = p20; cp[21] = p21; cp[22] = p22; cp[23] = p23; return new Span<T>(cp, 24);
        }

        /// <summary>
        /// Twenty-five values fill slots 0 to 24 of the shared buffer.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        /// <summary>
        /// Gets a span for the given scalars. 
        /// </summary>
        /// <param name="p0">The first item.</param>
        /// <param name="p1">The second item.</param>
        /// <param name="p2">The third item.</param>
        /// <param name="p3">The fourth item.</param>
        /// <param name="p4">The fifth item.</param>
        /// <param name="p5">The sixth item.</param>
        /// <param name="p6">The seventh item.</param>
        /// <param name="p7">The eigth item.</param>
        /// <param name="p8">The ninth item.</param>
        /// <param name="p9">The tenth item.</param>
        /// <param name="p10">The 11th item.</param>
        /// <param name="p11">The 12th item.</param>
        /// <param name="p12">The 13th item.</param>
        /// <param name="p13">The 14th item.</param>
        /// <param name="p14">The 15th item.</param>
        /// <param name="p15">The 16th item.</param>
        /// <param name="p16">The 17th item.</param>
        /// <param name="p17">The 18th item.</param>
        /// <param name="p18">The 19th item.</param>
        /// <param name="p19">The 20th item.</param>
        /// <param name="p20">The 21st item.</param>
        /// <param name="p21">The 22nd item.</param>
        /// <param name="p22">The 23rd item.</param>
        /// <param name="p23">The 24th item.</param>
        /// <param name="p24">The 25th item.</param>
        /// <remarks>
        /// Using these methods to pass in scalar values directly passes range checks etc. 
        /// In contrast to constructing a single span of items, no data is copied. 
        /// 
        /// Only meant to be used as direct argument for methods having corresponding overloads.
        /// 
        /// The memory is guaranteed 
        /// to be valid until the current evaluation is finished. 
        /// 
        /// The resulting Span has to be passed to an argument spanning 
        /// the full lifetime of this memory. Passing a reference only 
        /// might lead to invalid memory references for any call to 
        /// succeed this call. The valid lifetime ends with the 
        /// current executing evaluation. 
        /// </remarks>
        public static Span<T> Get(T p0, T p1, T p2, T p3, T p4, T p5, T p6, T p7, T p8, T p9, T p10, T p11, T p12, T p13, T p14, T p15, T p16, T p17, T p18, T p19, T p20, T p21, T p22, T p23, T p24)
        {
            // The length of 25 matches the twenty-five writes before it.
            T* cp = Buffer; cp[0] = p0; cp[1] = p1; cp[2] = p2; cp[3] = p3; cp[4] = p4; cp[5] = p5; cp[6] = p6; cp[7] = p7; cp[8] = p8; cp[9] = p9; cp[10] = p10; cp[11] = p11; cp[12] = p12; cp[13] = p13; cp[14] = p14; cp[15] = p15; cp[16] = p16; cp[17] = p17; cp[18] = p18; cp[19] = p19; cp[20] = p20; cp[21] = p21; cp[22] = p22; cp[23] = p23; cp[24] = p24; return new Span<T>(cp, 25);
        }

        /// <summary>
        /// Twenty-six values fill slots 0 to 25 of the shared buffer.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        /// <summary>
        /// Gets a span for the given scalars. 
        /// </summary>
        /// <param name="p0">The first item.</param>
        /// <param name="p1">The second item.</param>
        /// <param name="p2">The third item.</param>
        /// <param name="p3">The fourth item.</param>
        /// <param name="p4">The fifth item.</param>
        /// <param name="p5">The sixth item.</param>
        /// <param name="p6">The seventh item.</param>
        /// <param name="p7">The eigth item.</param>
        /// <param name="p8">The ninth item.</param>
        /// <param name="p9">The tenth item.</param>
        /// <param name="p10">The 11th item.</param>
        /// <param name="p11">The 12th item.</param>
        /// <param name="p12">The 13th item.</param>
        /// <param name="p13">The 14th item.</param>
        /// <param name="p14">The 15th item.</param>
        /// <param name="p15">The 16th item.</param>
        /// <param name="p16">The 17th item.</param>
        /// <param name="p17">The 18th item.</param>
        /// <param name="p18">The 19th item.</param>
        /// <param name="p19">The 20th item.</param>
        /// <param name="p20">The 21st item.</param>
        /// <param name="p21">The 22nd item.</param>
        /// <param name="p22">The 23rd item.</param>
        /// <param name="p23">The 24th item.</param>
        /// <param name="p24">The 25th item.</param>
        /// <param name="p25">The 26th item.</param>
        /// <remarks>
        /// Using these methods to pass in scalar values directly passes range checks etc. 
        /// In contrast to constructing a single span of items, no data is copied. 
        /// 
        /// Only meant to be used as direct argument for methods having corresponding overloads.
        /// 
        /// The memory is guaranteed 
        /// to be valid until the current evaluation is finished. 
        /// 
        /// The resulting Span has to be passed to an argument spanning 
        /// the full lifetime of this memory. Passing a reference only 
        /// might lead to invalid memory references for any call to 
        /// succeed this call. The valid lifetime ends with the 
        /// current executing evaluation. 
        /// </remarks>
        public static Span<T> Get(T p0, T p1, T p2, T p3, T p4, T p5, T p6, T p7, T p8, T p9, T p10, T p11, T p12, T p13, T p14, T p15, T p16, T p17, T p18, T p19, T p20, T p21, T p22, T p23, T p24, T p25)
        {
            // The length of 26 matches slots 0 to 25.
            T* cp = Buffer; cp[0] = p0; cp[1] = p1; cp[2] = p2; cp[3] = p3; cp[4] = p4; cp[5] = p5; cp[6] = p6; cp[7] = p7; cp[8] = p8; cp[9] = p9; cp[10] = p10; cp[11] = p11; cp[12] = p12; cp[13] = p13; cp[14] = p14; cp[15] = p15; cp[16] = p16; cp[17] = p17; cp[18] = p18; cp[19] = p19; cp[20] = p20; cp[21] = p21; cp[22] = p22; cp[23] = p23; cp[24] = p24; cp[25] = p25; return new Span<T>(cp, 26);
        }

        /// <summary>
        /// Twenty-seven values fill slots 0 to 26 of the shared buffer.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        /// <summary>
        /// Gets a span for the given scalars. 
        /// </summary>
        /// <param name="p0">The first item.</param>
        /// <param name="p1">The second item.</param>
        /// <param name="p2">The third item.</param>
        /// <param name="p3">The fourth item.</param>
        /// <param name="p4">The fifth item.</param>
        /// <param name="p5">The sixth item.</param>
        /// <param name="p6">The seventh item.</param>
        /// <param name="p7">The eigth item.</param>
        /// <param name="p8">The ninth item.</param>
        /// <param name="p9">The tenth item.</param>
        /// <param name="p10">The 11th item.</param>
        /// <param name="p11">The 12th item.</param>
        /// <param name="p12">The 13th item.</param>
        /// <param name="p13">The 14th item.</param>
        /// <param name="p14">The 15th item.</param>
        /// <param name="p15">The 16th item.</param>
        /// <param name="p16">The 17th item.</param>
        /// <param name="p17">The 18th item.</param>
        /// <param name="p18">The 19th item.</param>
        /// <param name="p19">The 20th item.</param>
        /// <param name="p20">The 21st item.</param>
        /// <param name="p21">The 22nd item.</param>
        /// <param name="p22">The 23rd item.</param>
        /// <param name="p23">The 24th item.</param>
        /// <param name="p24">The 25th item.</param>
        /// <param name="p25">The 26th item.</param>
        /// <param name="p26">The 27th item.</param>
        /// <remarks>
        /// Using these methods to pass in scalar values directly passes range checks etc. 
        /// In contrast to constructing a single span of items, no data is copied. 
        /// 
        /// Only meant to be used as direct argument for methods having corresponding overloads.
        /// 
        /// The memory is guaranteed 
        /// to be valid until the current evaluation is finished. 
        /// 
        /// The resulting Span has to be passed to an argument spanning 
        /// the full lifetime of this memory. Passing a reference only 
        /// might lead to invalid memory references for any call to 
        /// succeed this call. The valid lifetime ends with the 
        /// current executing evaluation. 
        /// </remarks>
        public static Span<T> Get(T p0, T p1, T p2, T p3, T p4, T p5, T p6, T p7, T p8, T p9, T p10, T p11, T p12, T p13, T p14, T p15, T p16, T p17, T p18, T p19, T p20, T p21, T p22, T p23, T p24, T p25, T p26)
        {
            // The length of 27 matches the twenty-seven writes before it.
            T* cp = Buffer; cp[0] = p0; cp[1] = p1; cp[2] = p2; cp[3] = p3; cp[4] = p4; cp[5] = p5; cp[6] = p6; cp[7] = p7; cp[8] = p8; cp[9] = p9; cp[10] = p10; cp[11] = p11; cp[12] = p12; cp[13] = p13; cp[14] = p14; cp[15] = p15; cp[16] = p16; cp[17] = p17; cp[18] = p18; cp[19] = p19; cp[20] = p20; cp[21] = p21; cp[22] = p22; cp[23] = p23; cp[24] = p24; cp[25] = p25; cp[26] = p26; return new Span<T>(cp, 27);
        }

        /// <summary>
        /// Twenty-eight values fill slots 0 to 27 of the shared buffer.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        /// <summary>
        /// Gets a span for the given scalars. 
        /// </summary>
        /// <param name="p0">The first item.</param>
        /// <param name="p1">The second item.</param>
        /// <param name="p2">The third item.</param>
        /// <param name="p3">The fourth item.</param>
        /// <param name="p4">The fifth item.</param>
        /// <param name="p5">The sixth item.</param>
        /// <param name="p6">The seventh item.</param>
        /// <param name="p7">The eigth item.</param>
        /// <param name="p8">The ninth item.</param>
        /// <param name="p9">The tenth item.</param>
        /// <param name="p10">The 11th item.</param>
        /// <param name="p11">The 12th item.</param>
        /// <param name="p12">The 13th item.</param>
        /// <param name="p13">The 14th item.</param>
        /// <param name="p14">The 15th item.</param>
        /// <param name="p15">The 16th item.</param>
        /// <param name="p16">The 17th item.</param>
        /// <param name="p17">The 18th item.</param>
        /// <param name="p18">The 19th item.</param>
        /// <param name="p19">The 20th item.</param>
        /// <param name="p20">The 21st item.</param>
        /// <param name="p21">The 22nd item.</param>
        /// <param name="p22">The 23rd item.</param>
        /// <param name="p23">The 24th item.</param>
        /// <param name="p24">The 25th item.</param>
        /// <param name="p25">The 26th item.</param>
        /// <param name="p26">The 27th item.</param>
        /// <param name="p27">The 28th item.</param>
        /// <remarks>
        /// Using these methods to pass in scalar values directly passes range checks etc. 
        /// In contrast to constructing a single span of items, no data is copied. 
        /// 
        /// Only meant to be used as direct argument for methods having corresponding overloads.
        /// 
        /// The memory is guaranteed 
        /// to be valid until the current evaluation is finished. 
        /// 
        /// The resulting Span has to be passed to an argument spanning 
        /// the full lifetime of this memory. Passing a reference only 
        /// might lead to invalid memory references for any call to 
        /// succeed this call. The valid lifetime ends with the 
        /// current executing evaluation. 
        /// </remarks>
        public static Span<T> Get(T p0, T p1, T p2, T p3, T p4, T p5, T p6, T p7, T p8, T p9, T p10, T p11, T p12, T p13, T p14, T p15, T p16, T p17, T p18, T p19, T p20, T p21, T p22, T p23, T p24, T p25, T p26, T p27)
        {
            // The length of 28 matches slots 0 to 27.
            T* cp = Buffer; cp[0] = p0; cp[1] = p1; cp[2] = p2; cp[3] = p3; cp[4] = p4; cp[5] = p5; cp[6] = p6; cp[7] = p7; cp[8] = p8; cp[9] = p9; cp[10] = p10; cp[11] = p11; cp[12] = p12; cp[13] = p13; cp[14] = p14; cp[15] = p15; cp[16] = p16; cp[17] = p17; cp[18] = p18; cp[19] = p19; cp[20] = p20; cp[21] = p21; cp[22] = p22; cp[23] = p23; cp[24] = p24; cp[25] = p25; cp[26] = p26; cp[27] = p27; return new Span<T>(cp, 28);
        }

        /// <summary>
        /// Twenty-nine values fill slots 0 to 28 of the shared buffer.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        /// <summary>
        /// Gets a span for the given scalars. 
        /// </summary>
        /// <param name="p0">The first item.</param>
        /// <param name="p1">The second item.</param>
        /// <param name="p2">The third item.</param>
        /// <param name="p3">The fourth item.</param>
        /// <param name="p4">The fifth item.</param>
        /// <param name="p5">The sixth item.</param>
        /// <param name="p6">The seventh item.</param>
        /// <param name="p7">The eigth item.</param>
        /// <param name="p8">The ninth item.</param>
        /// <param name="p9">The tenth item.</param>
        /// <param name="p10">The 11th item.</param>
        /// <param name="p11">The 12th item.</param>
        /// <param name="p12">The 13th item.</param>
        /// <param name="p13">The 14th item.</param>
        /// <param name="p14">The 15th item.</param>
        /// <param name="p15">The 16th item.</param>
        /// <param name="p16">The 17th item.</param>
        /// <param name="p17">The 18th item.</param>
        /// <param name="p18">The 19th item.</param>
        /// <param name="p19">The 20th item.</param>
        /// <param name="p20">The 21st item.</param>
        /// <param name="p21">The 22nd item.</param>
        /// <param name="p22">The 23rd item.</param>
        /// <param name="p23">The 24th item.</param>
        /// <param name="p24">The 25th item.</param>
        /// <param name="p25">The 26th item.</param>
        /// <param name="p26">The 27th item.</param>
        /// <param name="p27">The 28th item.</param>
        /// <param name="p28">The 29th item.</param>
        /// <remarks>
        /// Using these methods to pass in scalar values directly passes range checks etc. 
        /// In contrast to constructing a single span of items, no data is copied. 
        /// 
        /// Only meant to be used as direct argument for methods having corresponding overloads.
        /// 
        /// The memory is guaranteed 
        /// to be valid until the current evaluation is finished. 
        /// 
        /// The resulting Span has to be passed to an argument spanning 
        /// the full lifetime of this memory. Passing a reference only 
        /// might lead to invalid memory references for any call to 
        /// succeed this call. The valid lifetime ends with the 
        /// current executing evaluation. 
        /// </remarks>
        public static Span<T> Get(T p0, T p1, T p2, T p3, T p4, T p5, T p6, T p7, T p8, T p9, T p10, T p11, T p12, T p13, T p14, T p15, T p16, T p17, T p18, T p19, T p20, T p21, T p22, T p23, T p24, T p25, T p26, T p27, T p28)
        {
            // The length of 29 matches the twenty-nine writes before it.
            T* cp = Buffer; cp[0] = p0; cp[1] = p1; cp[2] = p2; cp[3] = p3; cp[4] = p4; cp[5] = p5; cp[6] = p6; cp[7] = p7; cp[8] = p8; cp[9] = p9; cp[10] = p10; cp[11] = p11; cp[12] = p12; cp[13] = p13; cp[14] = p14; cp[15] = p15; cp[16] = p16; cp[17] = p17; cp[18] = p18; cp[19] = p19; cp[20] = p20; cp[21] = p21; cp[22] = p22; cp[23] = p23; cp[24] = p24; cp[25] = p25; cp[26] = p26; cp[27] = p27; cp[28] = p28; return new Span<T>(cp, 29);
        }

        /// <summary>
        /// Thirty values fill slots 0 to 29 of the shared buffer.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        /// <summary>
        /// Gets a span for the given scalars. 
        /// </summary>
        /// <param name="p0">The first item.</param>
        /// <param name="p1">The second item.</param>
        /// <param name="p2">The third item.</param>
        /// <param name="p3">The fourth item.</param>
        /// <param name="p4">The fifth item.</param>
        /// <param name="p5">The sixth item.</param>
        /// <param name="p6">The seventh item.</param>
        /// <param name="p7">The eigth item.</param>
        /// <param name="p8">The ninth item.</param>
        /// <param name="p9">The tenth item.</param>
        /// <param name="p10">The 11th item.</param>
        /// <param name="p11">The 12th item.</param>
        /// <param name="p12">The 13th item.</param>
        /// <param name="p13">The 14th item.</param>
        /// <param name="p14">The 15th item.</param>
        /// <param name="p15">The 16th item.</param>
        /// <param name="p16">The 17th item.</param>
        /// <param name="p17">The 18th item.</param>
        /// <param name="p18">The 19th item.</param>
        /// <param name="p19">The 20th item.</param>
        /// <param name="p20">The 21st item.</param>
        /// <param name="p21">The 22nd item.</param>
        /// <param name="p22">The 23rd item.</param>
        /// <param name="p23">The 24th item.</param>
        /// <param name="p24">The 25th item.</param>
        /// <param name="p25">The 26th item.</param>
        /// <param name="p26">The 27th item.</param>
        /// <param name="p27">The 28th item.</param>
        /// <param name="p28">The 29th item.</param>
        /// <param name="p29">The 30th item.</param>
        /// <remarks>
        /// Using these methods to pass in scalar values directly passes range checks etc. 
        /// In contrast to constructing a single span of items, no data is copied. 
        /// 
        /// Only meant to be used as direct argument for methods having corresponding overloads.
        /// 
        /// The memory is guaranteed 
        /// to be valid until the current evaluation is finished. 
        /// 
        /// The resulting Span has to be passed to an argument spanning 
        /// the full lifetime of this memory. Passing a reference only 
        /// might lead to invalid memory references for any call to 
        /// succeed this call. The valid lifetime ends with the 
        /// current executing evaluation. 
        /// </remarks>
        public static Span<T> Get(T p0, T p1, T p2, T p3, T p4, T p5, T p6, T p7, T p8, T p9, T p10, T p11, T p12, T p13, T p14, T p15, T p16, T p17, T p18, T p19, T p20, T p21, T p22, T p23, T p24, T p25, T p26, T p27, T p28, T p29)
        {
            // The length of 30 matches slots 0 to 29.
            T* cp = Buffer; cp[0] = p0; cp[1] = p1; cp[2] = p2; cp[3] = p3; cp[4] = p4; cp[5] = p5; cp[6] = p6; cp[7] = p7; cp[8] = p8; cp[9] = p9; cp[10] = p10; cp[11] = p11; cp[12] = p12; cp[13] = p13; cp[14] = p14; cp[15] = p15; cp[16] = p16; cp[17] = p17; cp[18] = p18; cp[19] = p19; cp[20] = p20; cp[21] = p21; cp[22] = p22; cp[23] = p23; cp[24] = p24; cp[25] = p25; cp[26] = p26; cp[27] = p27; cp[28] = p28; cp[29] = p29; return new Span<T>(cp, 30);
        }

        /// <summary>
        /// Thirty-one values fill slots 0 to 30 of the shared buffer.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        /// <summary>
        /// Gets a span for the given scalars. 
        /// </summary>
        /// <param name="p0">The first item.</param>
        /// <param name="p1">The second item.</param>
        /// <param name="p2">The third item.</param>
        /// <param name="p3">The fourth item.</param>
        /// <param name="p4">The fifth item.</param>
        /// <param name="p5">The sixth item.</param>
        /// <param name="p6">The seventh item.</param>
        /// <param name="p7">The eigth item.</param>
        /// <param name="p8">The ninth item.</param>
        /// <param name="p9">The tenth item.</param>
        /// <param name="p10">The 11th item.</param>
        /// <param name="p11">The 12th item.</param>
        /// <param name="p12">The 13th item.</param>
        /// <param name="p13">The 14th item.</param>
        /// <param name="p14">The 15th item.</param>
        /// <param name="p15">The 16th item.</param>
        /// <param name="p16">The 17th item.</param>
        /// <param name="p17">The 18th item.</param>
        /// <param name="p18">The 19th item.</param>
        /// <param name="p19">The 20th item.</param>
        /// <param name="p20">The 21st item.</param>
        /// <param name="p21">The 22nd item.</param>
        /// <param name="p22">The 23rd item.</param>
        /// <param name="p23">The 24th item.</param>
        /// <param name="p24">The 25th item.</param>
        /// <param name="p25">The 26th item.</param>
        /// <param name="p26">The 27th item.</param>
        /// <param name="p27">The 28th item.</param>
        /// <param name="p28">The 29th item.</param>
        /// <param name="p29">The 30th item.</param>
        /// <param name="p30">The 31th item.</param>
        /// <remarks>
        /// Using these methods to pass in scalar values directly passes range checks etc. 
        /// In contrast to constructing a single span of items, no data is copied. 
        /// 
        /// Only meant to be used as direct argument for methods having corresponding overloads.
        /// 
        /// The memory is guaranteed 
        /// to be valid until the current evaluation is finished. 
        /// 
        /// The resulting Span has to be passed to an argument spanning 
        /// the full lifetime of this memory. Passing a reference only 
        /// might lead to invalid memory references for any call to 
        /// succeed this call. The valid lifetime ends with the 
        /// current executing evaluation. 
        /// </remarks>
        public static Span<T> Get(T p0, T p1, T p2, T p3, T p4, T p5, T p6, T p7, T p8, T p9, T p10, T p11, T p12, T p13, T p14, T p15, T p16, T p17, T p18, T p19, T p20, T p21, T p22, T p23, T p24, T p25, T p26, T p27, T p28, T p29, T p30)
        {
            // The length of 31 matches the thirty-one writes before it.
            T* cp = Buffer; cp[0] = p0; cp[1] = p1; cp[2] = p2; cp[3] = p3; cp[4] = p4; cp[5] = p5; cp[6] = p6; cp[7] = p7; cp[8] = p8; cp[9] = p9; cp[10] = p10; cp[11] = p11; cp[12] = p12; cp[13] = p13; cp[14] = p14; cp[15] = p15; cp[16] = p16; cp[17] = p17; cp[18] = p18; cp[19] = p19; cp[20] = p20; cp[21] = p21; cp[22] = p22; cp[23] = p23; cp[24] = p24; cp[25] = p25; cp[26] = p26; cp[27] = p27; cp[28] = p28; cp[29] = p29; cp[30] = p30; return new Span<T>(cp, 31);
        }

        /// <summary>
        /// This is the largest overload. Its 32 values fill the whole buffer allocated in Buffer,
        /// so adding a 33rd parameter would need a larger allocation there.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        /// <summary>
        /// Gets a span for the given scalars. 
        /// </summary>
        /// <param name="p0">The first item.</param>
        /// <param name="p1">The second item.</param>
        /// <param name="p2">The third item.</param>
        /// <param name="p3">The fourth item.</param>
        /// <param name="p4">The fifth item.</param>
        /// <param name="p5">The sixth item.</param>
        /// <param name="p6">The seventh item.</param>
        /// <param name="p7">The eigth item.</param>
        /// <param name="p8">The ninth item.</param>
        /// <param name="p9">The tenth item.</param>
        /// <param name="p10">The 11th item.</param>
        /// <param name="p11">The 12th item.</param>
        /// <param name="p12">The 13th item.</param>
        /// <param name="p13">The 14th item.</param>
        /// <param name="p14">The 15th item.</param>
        /// <param name="p15">The 16th item.</param>
        /// <param name="p16">The 17th item.</param>
        /// <param name="p17">The 18th item.</param>
        /// <param name="p18">The 19th item.</param>
        /// <param name="p19">The 20th item.</param>
        /// <param name="p20">The 21st item.</param>
        /// <param name="p21">The 22nd item.</param>
        /// <param name="p22">The 23rd item.</param>
        /// <param name="p23">The 24th item.</param>
        /// <param name="p24">The 25th item.</param>
        /// <param name="p25">The 26th item.</param>
        /// <param name="p26">The 27th item.</param>
        /// <param name="p27">The 28th item.</param>
        /// <param name="p28">The 29th item.</param>
        /// <param name="p29">The 30th item.</param>
        /// <param name="p30">The 31th item.</param>
        /// <param name="p31">The 32th item.</param>
        /// <remarks>
        /// Using these methods to pass in scalar values directly passes range checks etc. 
        /// In contrast to constructing a single span of items, no data is copied. 
        /// 
        /// Only meant to be used as direct argument for methods having corresponding overloads.
        /// 
        /// The memory is guaranteed 
        /// to be valid until the current evaluation is finished. 
        /// 
        /// The resulting Span has to be passed to an argument spanning 
        /// the full lifetime of this memory. Passing a reference only 
        /// might lead to invalid memory references for any call to 
        /// succeed this call. The valid lifetime ends with the 
        /// current executing evaluation. 
        /// </remarks>
        public static Span<T> Get(T p0, T p1, T p2, T p3, T p4, T p5, T p6, T p7, T p8, T p9, T p10, T p11, T p12, T p13, T p14, T p15, T p16, T p17, T p18, T p19, T p20, T p21, T p22, T p23, T p24, T p25, T p26, T p27, T p28, T p29, T p30, T p31)
        {
            // Index 31 is the last slot of the 32-element allocation, and the span of 32 covers
            // the entire buffer.
            T* cp = Buffer; cp[0] = p0; cp[1] = p1; cp[2] = p2; cp[3] = p3; cp[4] = p4; cp[5] = p5; cp[6] = p6; cp[7] = p7; cp[8] = p8; cp[9] = p9; cp[10] = p10; cp[11] = p11; cp[12] = p12; cp[13] = p13; cp[14] = p14; cp[15] = p15; cp[16] = p16; cp[17] = p17; cp[18] = p18; cp[19] = p19; cp[20] = p20; cp[21] = p21; cp[22] = p22; cp[23] = p23; cp[24] = p24; cp[25] = p25; cp[26] = p26; cp[27] = p27; cp[28] = p28; cp[29] = p29; cp[30] = p30; cp[31] = p31; return new Span<T>(cp, 32);
        }
    }
}
