/*
 * Holds OpenCL C source for three broadcasting kernels as plain strings, to be compiled at run
 * time. Each kernel launches one work item per output element and turns that item's linear index
 * into per-dimension indices of C. It clamps each index to the matching input's length, so a
 * dimension of length 1 repeats its single element, and then turns the indices back into storage
 * positions using each input's offsets and strides. A dimension descriptor holds n, then n
 * lengths, n offsets and n strides.
 */
using System; using System.Collections.Generic; using System.Linq; using System.Text; using System.Threading.Tasks; 
using ILNumerics; 
using ILNumerics.Core; 
using ILNumerics.Core.Engine; 
using ILNumerics.Core.Exceptions; 
using ILNumerics.Core.Memory; 
using ILNumerics.Accelerator.VirtualCL; 

namespace ILNumerics.Accelerator.VirtualProcessor {
    /// <summary>
    /// Represent an ILNumerics computation kernel by named expressions in online compile - code
    /// </summary>
    public static class Kernels {
         
       /// <summary>
       /// Computes the element-wise |A-B| using int descriptors. Example: for C lengths 3 and 4 and
       /// work item 7, the first step gives index 7 % 3 = 1 and leaves 2, and the second gives 2 %
       /// 4 = 2, so the C position is (1,2). If A's second length is 1, min(2, 0) selects A's index
       /// 0 there. Each input position adds its offset to the clamped index times its stride.
       /// </summary>
       public static string BinaryBroadcasting = 
@"__kernel void abs_minus_broadcasting_binary(
__global float* A, 
__global int* ADim,
__global float* B, 
__global int* BDim, 
__global float* C,  
__global int* CDim) {

    // Binary Broadcasting Kernel Template
    // The number of work groups correspond to the number of _output_ elements! 

    int CID = get_global_id(0);   // <-- sequential (linear) position into C array
    int AID = 0, BID = 0;  // will hold the linear positions into both input arrays
    
    // broadcasting makes things a little more interesting: we have to convert into multi dimensional 
    // indices 'ind', perform broadcasting here and go back to linear indices for accessing the storage
    
    // array dimension specifiers (as 'ADim') are of lengths: n * 3 + 1: 
    // n | Dim0,Dim1,...Dimn | Off0, Off1, ... Offn | Str0, Str1, ... Strn
    int ADims = ADim[0], BDims = BDim[0]; 
    //__global int* AOff = ADim + ADims + 1, BOff = BDim + BDims + 1; 
    //__global int* AStr = ADim + ADim[0] * 2 + 1, BStr = BDim + BDim[0] * 2 + 1; 

    for (int f = CID, di = 0; di < CDim[0]; di++) {
        int s = CDim[di+1];
        int ind = f % s;
        f /= s;
        // turning multi-dim. indices into sequential indices ('linear indices')
        AID += (ADim[ADims + di + 1] + min(ind, ADim[di + 1] - 1) * ADim[ADims + ADims + di + 1]);
        BID += (BDim[BDims + di + 1] + min(ind, BDim[di + 1] - 1) * BDim[BDims + BDims + di + 1]);
    }
    // this is the only 'operation':
    C[CID] = fabs(A[AID] - B[BID]);
}";


     /// <summary>
     /// Sums |A-B| along the first dimension using long descriptors. Each position is computed as
     /// the offset plus the clamped index, times the stride. The sum then walks the larger of the
     /// two first lengths. An input whose first length is 1 gets an increment of 0, so its single
     /// value is reused on every step.
     /// </summary>
     public static string BinaryBroadcasting2 =
@"__kernel void sum_abs_minus_broadcasting_binary(
__global float* A, 
__global long* ADim,
__global float* B, 
__global long* BDim, 
__global float* C, 
__global long* CDim) {

    // Binary Broadcasting Kernel Template
    // The number of work groups correspond to the number of _output_ elements! 

    long CID = get_global_id(0);   // <-- sequential (linear) position into C array
    long AID = 0, BID = 0;  // will hold the linear positions into both input arrays
    
    // broadcasting makes things a little more interesting: we have to convert into multi dimensional 
    // indices 'ind', perform broadcasting here and go back to linear indices for accessing the storage
    
    // array dimension specifiers (as 'ADim') are of lengths: n * 3 + 1: 
    // n | Dim0,Dim1,...Dimn | Off0, Off1, ... Offn | Str0, Str1, ... Strn
    long ADims = ADim[0], BDims = BDim[0]; 
    //__global int* AOff = ADim + ADims + 1, BOff = BDim + BDims + 1; 
    //__global int* AStr = ADim + ADim[0] * 2 + 1, BStr = BDim + BDim[0] * 2 + 1; 

    // figure out broadcasting indices 
    for (long f = CID, di = 0; di < CDim[0]; ) {
        di++; 
        long s = CDim[di];
        long ind = f % s;
        f /= s;
        // turning multi-dim. indices into sequential indices ('linear indices')
        AID += ((ADim[ADims + di] + min(ind, ADim[di] - 1)) * ADim[ADims + ADims + di]);
        BID += ((BDim[BDims + di] + min(ind, BDim[di] - 1)) * BDim[BDims + BDims + di]);
    }
    
    // summing along the aggregation dimension of length...
    int dim = 1; // index of dimension + 1(!!)
    long dimLength = max(ADim[dim], BDim[dim]);
    long incA = ADim[dim] == 1 ? 0 : ADim[dim + ADims * 2];  
    long incB = BDim[dim] == 1 ? 0 : BDim[dim + BDims * 2]; 
    float sum = 0; 
    for (long i = 0; i < dimLength; i++) {
        sum += fabs(A[AID + i * incA] - B[BID + i * incB]); 
    } 
    C[CID] = sum;
}";
    
    
     /// <summary>
     /// Computes the same sum under the same kernel name as BinaryBroadcasting2, with the sum loop
     /// unrolled by four over pointers that advance by each increment. The unrolled loop runs while
     /// i &lt; dimLength - 4, so for a length of 10 it covers 0..7 and the indexed tail loop adds 8
     /// and 9. For a length of 8 it covers 0..3 and the tail adds 4..7. Both loops address the same
     /// elements.
     /// </summary>
     public static string BinaryBroadcastingVec = 
@"__kernel void sum_abs_minus_broadcasting_binary(
__global float* A, 
__global long* ADim,
__global float* B, 
__global long* BDim, 
__global float* C, 
__global long* CDim) {

    // Binary Broadcasting Kernel Template
    // The number of work groups correspond to the number of _output_ elements! 

    long CID = get_global_id(0);   // <-- sequential (linear) position into C array
    long AID = 0, BID = 0;  // will hold the linear positions into both input arrays
    
    // broadcasting makes things a little more interesting: we have to convert into multi dimensional 
    // indices 'ind', perform broadcasting here and go back to linear indices for accessing the storage
    
    // array dimension specifiers (as 'ADim') are of lengths: n * 3 + 1: 
    // n | Dim0,Dim1,...Dimn | Off0, Off1, ... Offn | Str0, Str1, ... Strn
    long ADims = ADim[0], BDims = BDim[0]; 
    //__global int* AOff = ADim + ADims + 1, BOff = BDim + BDims + 1; 
    //__global int* AStr = ADim + ADim[0] * 2 + 1, BStr = BDim + BDim[0] * 2 + 1; 

    // figure out broadcasting indices 
    for (long f = CID, di = 0; di < CDim[0]; ) {
        di++; 
        long s = CDim[di];
        long ind = f % s;
        f /= s;
        // turning multi-dim. indices into sequential indices ('linear indices')
        AID += ((ADim[ADims + di] + min(ind, ADim[di] - 1)) * ADim[ADims + ADims + di]);
        BID += ((BDim[BDims + di] + min(ind, BDim[di] - 1)) * BDim[BDims + BDims + di]);
    }
    
    // summing along the aggregation dimension of length...
    int dim = 1; // index of dimension + 1(!!)
    long dimLength = max(ADim[dim], BDim[dim]);
    long incA = ADim[dim] == 1 ? 0 : ADim[dim + ADims * 2];  
    long incB = BDim[dim] == 1 ? 0 : BDim[dim + BDims * 2]; 
    float sum = 0; 
    long i = 0;
    __global float * AP = A + AID;
    __global float * BP = B + BID; 
    for (; i < dimLength - 4; i+=4) {
        sum += fabs(*AP - *BP); 
        AP += incA; BP += incB;
        sum += fabs(*AP - *BP); 
        AP += incA; BP += incB;
        sum += fabs(*AP - *BP); 
        AP += incA; BP += incB;
        sum += fabs(*AP - *BP); 
        AP += incA; BP += incB;
    } 
    for (; i < dimLength; i++) {
        sum += fabs(A[AID + i * incA] - B[BID + i * incB]); 
    } 
    C[CID] = sum;
}";    

     
    }
}
