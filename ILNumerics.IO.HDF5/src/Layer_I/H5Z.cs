/*
 * Declares the managed side of the native HDF5 filter interface in "hdf5dll": filter identifiers,
 * flag masks and per-filter parameter counts as static fields, P/Invoke bindings that register,
 * unregister and query filters, and the delegate and struct types for user-defined filters. A
 * custom filter is built by filling an H5Z_class2_t with delegates and passing its address to
 * H5Zregister. Flag values from this class are combined and tested with bitwise operations.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace ILNumerics.IO.HDF5.Layer_I
{
    /// <summary>
    /// Contains contstants and functions for HDF5 filters and compression.
    /// For more information visit
    /// <a href="http://www.hdfgroup.org/HDF5/doc/RM/RM_H5Z.html">HDF5 Reference Manual</a>
    /// </summary>
	public sealed unsafe class H5Z
	{

		    public static ulong H5Z_CLASS_T_VERS = 1;


        // Filter identifiers

    public static int H5Z_FILTER_ERROR = -1;

    public static int H5Z_FILTER_NONE = 0;

    public static int H5Z_FILTER_DEFLATE = 1;

    public static int H5Z_FILTER_SHUFFLE = 2;

    public static int H5Z_FILTER_FLETCHER32 = 3;

    public static int H5Z_FILTER_SZIP = 4;

    public static int H5Z_FILTER_NBIT = 5;

    public static int H5Z_FILTER_SCALEOFFSET = 6;
    /// <summary>
    /// Predefined filters use identifiers below this value, and H5Z_FILTER_MAX caps the range at
    /// 65535.
    /// </summary>
    public static int H5Z_FILTER_RESERVED = 256;

    public static int H5Z_FILTER_MAX = 65535;
    /// <summary>
    /// Upper bound on how many filters one pipeline may hold.
    /// </summary>
    public static ulong H5Z_MAX_NFILTERS = 32;

    /// <summary>
    /// Shares the value 0 with H5Z_FILTER_NONE, so its meaning depends on the call that receives
    /// it.
    /// </summary>
    public static ulong H5Z_FILTER_ALL = 0;





    /// <summary>
    /// Every import here skips the per-call security stack walk and uses Cdecl to match the native
    /// exports.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [SecuritySafeCritical]
    [DllImport("hdf5dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern int H5Zregister(void* cls);

    [SuppressUnmanagedCodeSecurity]
    [SecuritySafeCritical]
    [DllImport("hdf5dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern int H5Zunregister(int id);

    [SuppressUnmanagedCodeSecurity]
    [SecuritySafeCritical]
    [DllImport("hdf5dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern int H5Zfilter_avail(int id);

    /// <summary>
    /// Writes a flag word through the pointer, to be tested against the H5Z_FILTER_CONFIG_ masks.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [SecuritySafeCritical]
    [DllImport("hdf5dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern int H5Zget_filter_info(int filter, ulong* filter_config_flags);

	#region misc

    /// <summary>
    /// The low byte holds flags stored with the filter and the high byte holds per-call flags; for
    /// example, 0x0101 &amp; DEFMASK gives 0x0001 (optional) and &amp; INVMASK gives 0x0100
    /// (reverse).
    /// </summary>
    public static ulong H5Z_FLAG_DEFMASK        = 0x00ff;    
    public static ulong H5Z_FLAG_MANDATORY      = 0x0000;
    public static ulong H5Z_FLAG_OPTIONAL       = 0x0001;
    public static ulong H5Z_FLAG_INVMASK        = 0xff00;
    public static ulong H5Z_FLAG_REVERSE        = 0x0100;
    public static ulong H5Z_FLAG_SKIP_EDC       = 0x0200;



	public enum H5Z_EDC_t
	{
			 H5Z_ERROR_EDC        = -1, 
			 H5Z_DISABLE_EDC      = 0,
			 H5Z_ENABLE_EDC       = 1,
			 H5Z_NO_EDC           = 2
	}

#endregion

    #region filter configuration constants

    // Return flags for filter configuration status

        public static ulong H5Z_FILTER_CONFIG_ENCODE_ENABLED = 0x0001;	

        public static ulong H5Z_FILTER_CONFIG_DECODE_ENABLED = 0x0002;	

    #endregion
	#region SZIP filter constants

        /// <summary>
        /// The caller supplies two SZIP values and the library fills in two more; the PARM
        /// constants below are indexes into that cd_values array.
        /// </summary>
        public static ulong H5Z_SZIP_USER_NPARMS = 2;  

        public static ulong H5Z_SZIP_TOTAL_NPARMS = 4;  

        public static ulong H5Z_SZIP_PARM_MASK   = 0;       

        public static ulong H5Z_SZIP_PARM_PPB    = 1;	

        public static ulong H5Z_SZIP_PARM_BPP    = 2;	

        public static ulong H5Z_SZIP_PARM_PPS    = 3;	

        /// <summary>
        /// Option masks are distinct bits, so they can be combined with bitwise OR.
        /// </summary>
        public static uint H5_SZIP_ALLOW_K13_OPTION_MASK = 1;  

        public static uint H5_SZIP_CHIP_OPTION_MASK      = 2;  

        public static uint H5_SZIP_EC_OPTION_MASK        = 4;  

        public static uint H5_SZIP_NN_OPTION_MASK        = 32; 

        public static uint H5_SZIP_MAX_PIXELS_PER_BLOCK = 32;


	#endregion
	#region shuffle filter constants

        /// <summary>
        /// Shuffle takes no user values, while one value is stored in total.
        /// </summary>
        public static ulong H5Z_SHUFFLE_USER_NPARMS            = 0;   

        public static ulong H5Z_SHUFFLE_TOTAL_NPARMS           = 1;   

	#endregion
	#region NBIT filter constants

// H5Z_NBIT_USER_NPARMS is the number of parameters the user has to 
// provide. It may vary greatly for different filters. But we still define
// this constant to make code more readable. 
        public static ulong H5Z_NBIT_USER_NPARMS = 0;
	#endregion
	#region scale offset 

    public static ulong H5Z_SCALEOFFSET_USER_NPARMS	= 2;

	
// Type of scaleoffset filter
	public enum H5Z_SO_scale_type_t 
	{ 
    /// <summary>
    /// Members take the implicit values 0, 1 and 2.
    /// </summary>
    H5Z_SO_FLOAT_DSCALE, 
    H5Z_SO_FLOAT_ESCALE, 
    H5Z_SO_INT
	}

// This is used by the library to fill in default value
   public static ulong H5Z_SO_INT_MINBITS_DEFAULT = 0;
	#endregion
	
	#region Filter typedefs
	
    /// <summary>
    /// Returns positive when the filter applies to this type and space, zero when not, negative on
    /// error.
    /// </summary>
    public unsafe delegate Int32 H5Z_can_apply_func_t(Int32 dcpl_id, Int32 type_id, Int32 space_id);
	
    public unsafe delegate int H5Z_set_local_func_t(int dcpl_id, int type_id, int space_id);
	
    /// <summary>
    /// The delegate may swap the buffer, updating buf and buf_size through the pointers. It returns
    /// the number of valid bytes, or 0 on failure. SizeParamIndex 1 takes the cd_values length from
    /// cd_nelmts.
    /// </summary>
    public unsafe delegate ulong H5Z_func_t(
                                            //* <-
                                            ulong flags,
                                            //* <->
                                            ulong cd_nelmts,
                                            //* <->
                                            [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.U4, SizeParamIndex = 1)]uint[] cd_values,
                                            //* value
                                            ulong nbytes,
                                            //* <->
                                            ulong* buf_size,
                                            //* <->
                                            void** buf); 
	
    public unsafe delegate H5Z_cb_return_t H5Z_filter_func_t(int filter, void *buf, ulong buf_size, void* op_data);

		  public enum H5Z_cb_return_t
		{
		    H5Z_CB_ERROR = -1,
			  H5Z_CB_FAIL = 0,
			  H5Z_CB_CONT = 1,
			  H5Z_CB_NO = 2 
		  };
	
	
			 /// <summary>
			 /// Sequential layout keeps field order and size in line with the native callback
			 /// struct.
			 /// </summary>
			 [StructLayout(LayoutKind.Sequential)]
			 public struct H5Z_cb_t
			{
					private  H5Z_filter_func_t func;
					private  void *op_data;
			} 
		
		 /// <summary>
		 /// Read by native code through the pointer given to H5Zregister, so field order must not
		 /// change; the delegates are marshalled as function pointers and name as an ANSI string.
		 /// </summary>
		 [StructLayout(LayoutKind.Sequential)]
		 public struct H5Z_class2_t
		{
				private  int                  version;
				private  int                  id;
				private  uint                 encoder_present;
				private  uint                 decoder_present;
                [MarshalAs(UnmanagedType.LPStr)]
				private  string               name;
				private  H5Z_can_apply_func_t can_apply;
				private  H5Z_set_local_func_t set_local;
				private  H5Z_func_t           filter;
        } 
	#endregion
	

	}
}
