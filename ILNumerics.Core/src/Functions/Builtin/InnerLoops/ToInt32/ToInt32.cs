namespace ILNumerics.Core.Functions.Builtin.InnerLoops.ToInt32 {
  using System;
  using System.Runtime.CompilerServices;
  using System.Security;

  using static ILNumerics.ExtensionMethods;
  using static ILNumerics.Core.ILNumerics_ConsistencyCheck;
  using ILNumerics.Storage;
  using ILNumerics.Core.StorageLayer;

  /// <summary>
  /// Inner loop class for data type "fcomplex"
  /// </summary>
  /// <remarks>Conversion of class 'fcomplex' array to class 'int' array</remarks>
  [SecuritySafeCritical]
  sealed class FComplex : UnaryBaseOutOfPlace<fcomplex, Array<fcomplex>, InArray<fcomplex>, OutArray<fcomplex>, RetArray<fcomplex>, Storage<fcomplex>,
    int, Array<int>, InArray<int>, OutArray<int>, RetArray<int>, Storage<int>
  >
  {

    [SecuritySafeCritical]
    public unsafe override void Strided64 (Storage<fcomplex> A, Storage<int> Out)
    {
      int i = 0;
      // The output pointer is moved to Out's base offset, scaled by 4 bytes per int; for
      // BaseOffset 3 writing starts 12 bytes past the handle's pointer.
      int* _pOut = (int*)(Out.Handles[0].Pointer + Out.S.BaseOffset * 4);
      // The input pointer stays at the start of A's memory, since the positions from the iterator
      // already carry A's offset and strides.
      fcomplex* _pIn = (fcomplex*)A.Handles[0].Pointer;
      

      // Walking A in Out's storage order lets each element be written sequentially to Out's
      // memory, which must be contiguous and the same length as A.
      foreach (long pos in A.S.Iterator(Out.S.StorageOrder))
      {
        // The conversion from fcomplex to int is done by the explicit operator defined on
        // fcomplex.
        _pOut[i++] = (int)(_pIn[pos]);
      }
    }

    public FComplex() { }

    internal static FComplex Instance = new FComplex ();
  }


  /// <summary>
  /// Inner loop class for data type "complex"
  /// </summary>
  /// <remarks>Conversion of class 'complex' array to class 'int' array</remarks>
  [SecuritySafeCritical]
  sealed class Complex : UnaryBaseOutOfPlace<complex, Array<complex>, InArray<complex>, OutArray<complex>, RetArray<complex>, Storage<complex>,
    int, Array<int>, InArray<int>, OutArray<int>, RetArray<int>, Storage<int>
  >
  {

    [SecuritySafeCritical]
    public unsafe override void Strided64 (Storage<complex> A, Storage<int> Out)
    {
      int i = 0;
      int* _pOut = (int*)(Out.Handles[0].Pointer + Out.S.BaseOffset * 4);
      complex* _pIn = (complex*)A.Handles[0].Pointer;
      

      foreach (long pos in A.S.Iterator(Out.S.StorageOrder))
      {
        // The conversion from complex to int is done by the explicit operator defined on complex.
        _pOut[i++] = (int)(_pIn[pos]);
      }
    }

    public Complex() { }

    internal static Complex Instance = new Complex ();
  }


  /// <summary>
  /// Inner loop class for data type "byte"
  /// </summary>
  /// <remarks>Conversion of class 'byte' array to class 'int' array</remarks>
  [SecuritySafeCritical]
  sealed class Byte : UnaryBaseOutOfPlace<byte, Array<byte>, InArray<byte>, OutArray<byte>, RetArray<byte>, Storage<byte>,
    int, Array<int>, InArray<int>, OutArray<int>, RetArray<int>, Storage<int>
  >
  {

    [SecuritySafeCritical]
    public unsafe override void Strided64 (Storage<byte> A, Storage<int> Out)
    {
      int i = 0;
      int* _pOut = (int*)(Out.Handles[0].Pointer + Out.S.BaseOffset * 4);
      byte* _pIn = (byte*)A.Handles[0].Pointer;

      foreach (long pos in A.S.Iterator(Out.S.StorageOrder))
      {
        // Widening from byte to int is exact for every value from 0 to 255.
        _pOut[i++] = (int)(_pIn[pos]);
      }
    }

    public Byte() { }

    internal static Byte Instance = new Byte ();
  }


  /// <summary>
  /// Inner loop class for data type "signed byte"
  /// </summary>
  /// <remarks>Conversion of class 'sbyte' array to class 'int' array</remarks>
  [SecuritySafeCritical]
  sealed class SByte : UnaryBaseOutOfPlace<sbyte, Array<sbyte>, InArray<sbyte>, OutArray<sbyte>, RetArray<sbyte>, Storage<sbyte>,
    int, Array<int>, InArray<int>, OutArray<int>, RetArray<int>, Storage<int>
  >
  {

    [SecuritySafeCritical]
    public unsafe override void Strided64 (Storage<sbyte> A, Storage<int> Out)
    {
      int i = 0;
      int* _pOut = (int*)(Out.Handles[0].Pointer + Out.S.BaseOffset * 4);
      sbyte* _pIn = (sbyte*)A.Handles[0].Pointer;
      

      foreach (long pos in A.S.Iterator(Out.S.StorageOrder))
      {
        // Widening from sbyte keeps the sign.
        _pOut[i++] = (int)(_pIn[pos]);
      }
    }

    public SByte() { }

    internal static SByte Instance = new SByte ();
  }


  /// <summary>
  /// Inner loop class for data type "unsigned word"
  /// </summary>
  /// <remarks>Conversion of class 'ushort' array to class 'int' array</remarks>
  [SecuritySafeCritical]
  sealed class UInt16 : UnaryBaseOutOfPlace<ushort, Array<ushort>, InArray<ushort>, OutArray<ushort>, RetArray<ushort>, Storage<ushort>,
    int, Array<int>, InArray<int>, OutArray<int>, RetArray<int>, Storage<int>
  >
  {

    [SecuritySafeCritical]
    public unsafe override void Strided64 (Storage<ushort> A, Storage<int> Out)
    {
      int i = 0;
      int* _pOut = (int*)(Out.Handles[0].Pointer + Out.S.BaseOffset * 4);
      ushort* _pIn = (ushort*)A.Handles[0].Pointer;

      foreach (long pos in A.S.Iterator(Out.S.StorageOrder))
      {
        // Every ushort value fits into int exactly.
        _pOut[i++] = (int)(_pIn[pos]);
      }
    }

    public UInt16() { }

    internal static UInt16 Instance = new UInt16 ();
  }


  /// <summary>
  /// Inner loop class for data type "signed word"
  /// </summary>
  /// <remarks>Conversion of class 'short' array to class 'int' array</remarks>
  [SecuritySafeCritical]
  sealed class Int16 : UnaryBaseOutOfPlace<short, Array<short>, InArray<short>, OutArray<short>, RetArray<short>, Storage<short>,
    int, Array<int>, InArray<int>, OutArray<int>, RetArray<int>, Storage<int>
  >
  {

    [SecuritySafeCritical]
    public unsafe override void Strided64 (Storage<short> A, Storage<int> Out)
    {
      int i = 0;
      int* _pOut = (int*)(Out.Handles[0].Pointer + Out.S.BaseOffset * 4);
      short* _pIn = (short*)A.Handles[0].Pointer;

      foreach (long pos in A.S.Iterator(Out.S.StorageOrder))
      {
        // Widening from short keeps the sign and the value exactly.
        _pOut[i++] = (int)(_pIn[pos]);
      }
    }

    public Int16() { }

    internal static Int16 Instance = new Int16 ();
  }


  /// <summary>
  /// Inner loop class for data type "unsigned int64"
  /// </summary>
  /// <remarks>Conversion of class 'ulong' array to class 'int' array</remarks>
  [SecuritySafeCritical]
  sealed class UInt64 : UnaryBaseOutOfPlace<ulong, Array<ulong>, InArray<ulong>, OutArray<ulong>, RetArray<ulong>, Storage<ulong>,
    int, Array<int>, InArray<int>, OutArray<int>, RetArray<int>, Storage<int>
  >
  {

    [SecuritySafeCritical]
    public unsafe override void Strided64 (Storage<ulong> A, Storage<int> Out)
    {
      int i = 0;
      int* _pOut = (int*)(Out.Handles[0].Pointer + Out.S.BaseOffset * 4);
      ulong* _pIn = (ulong*)A.Handles[0].Pointer;

      foreach (long pos in A.S.Iterator (Out.S.StorageOrder))
      {
        // The unchecked narrowing keeps only the low 32 bits, so 4294967296 becomes 0 and
        // 2147483648 becomes -2147483648.
        _pOut[i++] = (int)(_pIn[pos]);
      }
    }

    public UInt64() { }

    internal static UInt64 Instance = new UInt64 ();
  }


  /// <summary>
  /// Inner loop class for data type "int64"
  /// </summary>
  /// <remarks>Conversion of class 'long' array to class 'int' array</remarks>
  [SecuritySafeCritical]
  sealed class Int64 : UnaryBaseOutOfPlace<long, Array<long>, InArray<long>, OutArray<long>, RetArray<long>, Storage<long>,
    int, Array<int>, InArray<int>, OutArray<int>, RetArray<int>, Storage<int>
  >
  {

    [SecuritySafeCritical]
    public unsafe override void Strided64 (Storage<long> A, Storage<int> Out)
    {
      int i = 0;
      int* _pOut = (int*)(Out.Handles[0].Pointer + Out.S.BaseOffset * 4);
      long* _pIn = (long*)A.Handles[0].Pointer;

      foreach (long pos in A.S.Iterator (Out.S.StorageOrder))
      {
        // The unchecked narrowing keeps only the low 32 bits, so 4294967297 becomes 1 and
        // -4294967296 becomes 0.
        _pOut[i++] = (int)(_pIn[pos]);
      }
    }

    public Int64() { }

    internal static Int64 Instance = new Int64 ();
  }


  /// <summary>
  /// Inner loop class for data type "single"
  /// </summary>
  /// <remarks>Conversion of class 'float' array to class 'int' array</remarks>
  [SecuritySafeCritical]
  sealed class Single : UnaryBaseOutOfPlace<float, Array<float>, InArray<float>, OutArray<float>, RetArray<float>, Storage<float>,
    int, Array<int>, InArray<int>, OutArray<int>, RetArray<int>, Storage<int>
  >
  {

    [SecuritySafeCritical]
    public unsafe override void Strided64 (Storage<float> A, Storage<int> Out)
    {
      int i = 0;
      int* _pOut = (int*)(Out.Handles[0].Pointer + Out.S.BaseOffset * 4);
      float* _pIn = (float*)A.Handles[0].Pointer;

      foreach (long pos in A.S.Iterator (Out.S.StorageOrder))
      {
        // The cast truncates toward zero, so 1.9f gives 1. NaN and values outside the int range
        // give a result that depends on the platform.
        _pOut[i++] = (int)(_pIn[pos]);
      }
    }

    public Single() { }

    internal static Single Instance = new Single ();
  }


}
