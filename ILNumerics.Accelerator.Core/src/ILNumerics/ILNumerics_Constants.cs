using System;
using System.Linq;

namespace ILNumerics {
    /// <summary>
    /// Abstract eneumeration of in general "priced" items in synthesized kernels, which share
    /// a common costs model. 
    /// </summary>
    /// <remarks>Currently used: loads and stores to recursive memory layout
    /// (Haswell instruction set and later). </remarks>
    public enum PricedItems {
        /// <summary>
        /// Costs for loading from memory into registers
        /// </summary>
        Load,
        /// <summary>
        /// Costs for  loading from accumulators 
        /// </summary>
        LoadAcc,
        /// <summary>
        /// Costs for storing from registers into memory
        /// </summary>
        Store,
        /// <summary>
        /// Costs for storing into accumulators
        /// </summary>
        StoreAcc,
        /// <summary>
        ///  Costs for SIMD ADD operations
        /// </summary>
        Add,
        /// <summary>
        ///  Costs for SIMD MULTIPLY plus ADD operations
        /// </summary>
        MultiplyAdd,
        /// <summary>
        ///  Costs for SIMD Subtract operations
        /// </summary>
        Subtract,
        /// <summary>
        ///  Costs for SIMD sine operations
        /// </summary>
        Sin,
        /// <summary>
        /// Costs for computing absoute value (abs()) from a SIMD register
        /// </summary>
        Abs,
    }

    /// <summary>
    /// Defines, if an AST node / subsegment (maybe) be able to deliver different kinds of kernels.
    /// Each kernel kind encodes both the target language and the contract for the origin arrays and their 
    /// data. Effectively, different kernel kinds are used to create different scopes.
    /// </summary>
    [Flags]
    public enum SegmentKernelKind : uint{
        /// <summary>Kernel for accumulating scalar values. Scalars can be either virtual or real.</summary>
        Scalar    = 0u,
        /// <summary>Kernel works on CLR (C# target) arrays. This contract is implemented for specific ASTs.</summary>
        CLR       = 1u,
        /// <summary>Kernel works independently of CLR arrays. GPU arrays are expected as pure memory objects.</summary>
        GPU       = 2u,
        /// <summary>Kernel works independently of CLR arrays. CPU arrays are expected as pure memory objects.</summary>
        CPU       = 3u,
        /// <summary>Kernel is used to define the output size of the current segment.</summary>
        SetSize   = 4u,
        /// <summary>Kernel represents a complete segment but does not specify it's target language.</summary>
        Segment   = 5u,
        /// <summary>Kernel is used to compute the cost for the current segment.</summary>
        Costs     = 6u,
        /// <summary>Code is produced in legacy format. Equals old Accelerator code synthesizing
        /// before the introduction of SEGMENT kernels.</summary>
        Legacy    = 7u,
    }
}
