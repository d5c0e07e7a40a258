namespace ILNumerics.Core.Functions.Builtin.InnerLoops.ToInt64 {
  using System;
  using System.Runtime.CompilerServices;
  using System.Security;

  using static ILNumerics.ExtensionMethods;
  using static ILNumerics.Core.ILNumerics_ConsistencyCheck;
  using ILNumerics.Storage;
  using ILNumerics.Core.StorageLayer;

  /// <summary>
  /// Inner loop class for data type "complex"
  /// </summary>
  /// <remarks>Conversion of class 'complex' array to class 'long' array</remarks>
  [SecuritySafeCritical]
  sealed class Complex : UnaryBaseOutOfPlace<complex, Array<complex>, InArray<complex>, OutArray<complex>, RetArray<complex>, Storage<complex>,
    long, Array<long>, InArray<long>, OutArray<long>, RetArray<long>, Storage<long>
  >
  {

    [SecuritySafeCritical]
    public unsafe override void Strided64 (Storage<complex> A, Storage<long> Out)
    {
      // Running count of written elements. Its type is int, so it must not exceed int.MaxValue
      // elements.
      int i = 0;
      // The output pointer is moved to the element at Out's base offset, scaled by 8 bytes per
      // long; for BaseOffset 3 writing starts 24 bytes past the handle's pointer.
      long* _pOut = (long*)(Out.Handles[0].Pointer + Out.S.BaseOffset * 8);
      // The input pointer stays at the start of A's memory because the iterator yields positions
      // that already include A's base offset and strides.
      complex* _pIn = (complex*)A.Handles[0].Pointer;
      

      // The iterator visits A's elements in Out's storage order, so the i-th position read lands
      // at the i-th slot of Out's contiguous memory. This requires Out to hold exactly as many
      // elements as A and to be laid out without gaps.
      foreach (long pos in A.S.Iterator(Out.S.StorageOrder))
      {
        // The explicit conversion from complex to long decides how the complex value is reduced to
        // an integer, following the conversion operator defined on complex.
        _pOut[i++] = (long)(_pIn[pos]);
      }
    }

    public Complex() { }

    /// <summary>
    /// Shared instance; the class keeps no state between calls, so one instance can be reused.
    /// </summary>
    internal static Complex Instance = new Complex ();
  }


  /// <summary>
  /// Inner loop class for data type "byte"
  /// </summary>
  /// <remarks>Conversion of class 'byte' array to class 'long' array</remarks>
  [SecuritySafeCritical]
  sealed class Byte : UnaryBaseOutOfPlace<byte, Array<byte>, InArray<byte>, OutArray<byte>, RetArray<byte>, Storage<byte>,
    long, Array<long>, InArray<long>, OutArray<long>, RetArray<long>, Storage<long>
  >
  {

    [SecuritySafeCritical]
    public unsafe override void Strided64 (Storage<byte> A, Storage<long> Out)
    {
      int i = 0;
      long* _pOut = (long*)(Out.Handles[0].Pointer + Out.S.BaseOffset * 8);
      byte* _pIn = (byte*)A.Handles[0].Pointer;
      

      foreach (long pos in A.S.Iterator(Out.S.StorageOrder))
      {
        // Widening from byte to long is exact for every value from 0 to 255.
        _pOut[i++] = (long)(_pIn[pos]);
      }
    }

    public Byte() { }

    internal static Byte Instance = new Byte ();
  }


  /// <summary>
  /// Inner loop class for data type "signed byte"
  /// </summary>
  /// <remarks>Conversion of class 'sbyte' array to class 'long' array</remarks>
  [SecuritySafeCritical]
  sealed class SByte : UnaryBaseOutOfPlace<sbyte, Array<sbyte>, InArray<sbyte>, OutArray<sbyte>, RetArray<sbyte>, Storage<sbyte>,
    long, Array<long>, InArray<long>, OutArray<long>, RetArray<long>, Storage<long>
  >
  {

    [SecuritySafeCritical]
    public unsafe override void Strided64 (Storage<sbyte> A, Storage<long> Out)
    {
      int i = 0;
      long* _pOut = (long*)(Out.Handles[0].Pointer + Out.S.BaseOffset * 8);
      sbyte* _pIn = (sbyte*)A.Handles[0].Pointer;
      

      foreach (long pos in A.S.Iterator(Out.S.StorageOrder))
      {
        // Widening from sbyte keeps the sign, so -128 becomes -128 and not 128.
        _pOut[i++] = (long)(_pIn[pos]);
      }
    }

    public SByte() { }

    internal static SByte Instance = new SByte ();
  }


  /// <summary>
  /// Inner loop class for data type "unsigned word"
  /// </summary>
  /// <remarks>Conversion of class 'ushort' array to class 'long' array</remarks>
  [SecuritySafeCritical]
  sealed class UInt16 : UnaryBaseOutOfPlace<ushort, Array<ushort>, InArray<ushort>, OutArray<ushort>, RetArray<ushort>, Storage<ushort>,
    long, Array<long>, InArray<long>, OutArray<long>, RetArray<long>, Storage<long>
  >
  {

    [SecuritySafeCritical]
    public unsafe override void Strided64 (Storage<ushort> A, Storage<long> Out)
    {
      int i = 0;
      long* _pOut = (long*)(Out.Handles[0].Pointer + Out.S.BaseOffset * 8);
      ushort* _pIn = (ushort*)A.Handles[0].Pointer;
      

      foreach (long pos in A.S.Iterator(Out.S.StorageOrder))
      {
        // Every ushort value from 0 to 65535 fits into long exactly.
        _pOut[i++] = (long)(_pIn[pos]);
      }
    }

    public UInt16() { }

    internal static UInt16 Instance = new UInt16 ();
  }


  /// <summary>
  /// Inner loop class for data type "signed word"
  /// </summary>
  /// <remarks>Conversion of class 'short' array to class 'long' array</remarks>
  [SecuritySafeCritical]
  sealed class Int16 : UnaryBaseOutOfPlace<short, Array<short>, InArray<short>, OutArray<short>, RetArray<short>, Storage<short>,
    long, Array<long>, InArray<long>, OutArray<long>, RetArray<long>, Storage<long>
  >
  {

    [SecuritySafeCritical]
    public unsafe override void Strided64 (Storage<short> A, Storage<long> Out)
    {
      int i = 0;
      long* _pOut = (long*)(Out.Handles[0].Pointer + Out.S.BaseOffset * 8);
      short* _pIn = (short*)A.Handles[0].Pointer;
      

      foreach (long pos in A.S.Iterator(Out.S.StorageOrder))
      {
        _pOut[i++] = (long)(_pIn[pos]);
      }
    }

    public Int16() { }

    internal static Int16 Instance = new Int16 ();
  }


  /// <summary>
  /// Inner loop class for data type "unsigned int32"
  /// </summary>
  /// <remarks>Conversion of class 'uint' array to class 'long' array</remarks>
  [SecuritySafeCritical]
  sealed class UInt32 : UnaryBaseOutOfPlace<uint, Array<uint>, InArray<uint>, OutArray<uint>, RetArray<uint>, Storage<uint>,
    long, Array<long>, InArray<long>, OutArray<long>, RetArray<long>, Storage<long>
  >
  {

    [SecuritySafeCritical]
    public unsafe override void Strided64 (Storage<uint> A, Storage<long> Out)
    {
      int i = 0;
      long* _pOut = (long*)(Out.Handles[0].Pointer + Out.S.BaseOffset * 8);
      uint* _pIn = (uint*)A.Handles[0].Pointer;
      

      foreach (long pos in A.S.Iterator(Out.S.StorageOrder))
      {
        // Every uint value, up to 4294967295, fits into long exactly, so no sign flip happens
        // here.
        _pOut[i++] = (long)(_pIn[pos]);
      }
    }

    public UInt32() { }

    internal static UInt32 Instance = new UInt32 ();
  }


  /// <summary>
  /// Inner loop class for data type "int32"
  /// </summary>
  /// <remarks>Conversion of class 'int' array to class 'long' array</remarks>
  [SecuritySafeCritical]
  sealed class Int32 : UnaryBaseOutOfPlace<int, Array<int>, InArray<int>, OutArray<int>, RetArray<int>, Storage<int>,
    long, Array<long>, InArray<long>, OutArray<long>, RetArray<long>, Storage<long>
  >
  {

    [SecuritySafeCritical]
    public unsafe override void Strided64 (Storage<int> A, Storage<long> Out)
    {
      int i = 0;
      long* _pOut = (long*)(Out.Handles[0].Pointer + Out.S.BaseOffset * 8);
      int* _pIn = (int*)A.Handles[0].Pointer;
      

      foreach (long pos in A.S.Iterator(Out.S.StorageOrder))
      {
        // Widening from int keeps the sign and the value exactly.
        _pOut[i++] = (long)(_pIn[pos]);
      }
    }

    public Int32() { }

    internal static Int32 Instance = new Int32 ();
  }


  /// <summary>
  /// Inner loop class for data type "single"
  /// </summary>
  /// <remarks>Conversion of class 'float' array to class 'long' array</remarks>
  [SecuritySafeCritical]
  sealed class Single : UnaryBaseOutOfPlace<float, Array<float>, InArray<float>, OutArray<float>, RetArray<float>, Storage<float>,
    long, Array<long>, InArray<long>, OutArray<long>, RetArray<long>, Storage<long>
  >
  {

    [SecuritySafeCritical]
    public unsafe override void Strided64 (Storage<float> A, Storage<long> Out)
    {
      int i = 0;
      long* _pOut = (long*)(Out.Handles[0].Pointer + Out.S.BaseOffset * 8);
      float* _pIn = (float*)A.Handles[0].Pointer;
      

      foreach (long pos in A.S.Iterator(Out.S.StorageOrder))
      {
        // The cast truncates toward zero, so 2.7f gives 2 and -2.7f gives -2. Values that are NaN
        // or outside the long range give a result that depends on the platform, because the code
        // runs in an unchecked context.
        _pOut[i++] = (long)(_pIn[pos]);
      }
    }

    public Single() { }

    internal static Single Instance = new Single ();
  }


  /// <summary>
  /// Inner loop class for data type "double"
  /// </summary>
  /// <remarks>Conversion of class 'double' array to class 'long' array</remarks>
  [SecuritySafeCritical]
  sealed class Double : UnaryBaseOutOfPlace<double, Array<double>, InArray<double>, OutArray<double>, RetArray<double>, Storage<double>,
    long, Array<long>, InArray<long>, OutArray<long>, RetArray<long>, Storage<long>
  >
  {

    [SecuritySafeCritical]
    public unsafe override void Strided64 (Storage<double> A, Storage<long> Out)
    {
      int i = 0;
      long* _pOut = (long*)(Out.Handles[0].Pointer + Out.S.BaseOffset * 8);
      double* _pIn = (double*)A.Handles[0].Pointer;
      

      foreach (long pos in A.S.Iterator(Out.S.StorageOrder))
      {
        // The cast truncates toward zero, so 2.9 gives 2 and -2.9 gives -2. NaN and values outside
        // the long range give a result that depends on the platform.
        _pOut[i++] = (long)(_pIn[pos]);
      }
    }

    public Double() { }

    internal static Double Instance = new Double ();
  }


}
