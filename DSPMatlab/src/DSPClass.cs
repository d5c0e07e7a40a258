using System;
using System.IO;
using System.Reflection;
using MathWorks.MATLAB.NET.Arrays;
using MathWorks.MATLAB.NET.Utility;

namespace DSPMatlab
{

  /// <summary>
  /// The DSPClass class provides a CLS compliant, MWArray interface to the M-functions
  /// contained in the files:
  /// <newpara>
  /// Butter.m
  /// </newpara>
  /// <newpara>
  /// Cheb2.m
  /// </newpara>
  /// <newpara>
  /// Ellip.m
  /// </newpara>
  /// <newpara>
  /// Kaiser.m
  /// </newpara>
  /// <newpara>
  /// Spectrum.m
  /// </newpara>
  /// </summary>
  public class DSPClass : IDisposable
  {
    #region Constructors

    /// <summary>
    /// Runs once per AppDomain, before the first DSPClass is built, so the runtime instance is
    /// created at most once however many objects exist. A failure here is stored, not retried: a
    /// failed start stays failed for the life of the AppDomain.
    /// </summary>
    static DSPClass()
    {
      // When the runtime was not initialized for the application, nothing is loaded and mcr stays
      // null. The stored exception makes every later constructor call fail instead.
      if (MWMCR.MCRAppInitialized) 
      {
	// Exceptions are caught here because one escaping a static constructor surfaces as a
	// TypeInitializationException on every use of the type; storing it lets the instance
	// constructor throw the actual cause instead.
	try 
        {
          // This is the assembly that holds the embedded CTF and whose folder is used below, not
          // the calling application's executable.
          Assembly assembly= Assembly.GetExecutingAssembly();

	  string ctfFilePath= assembly.Location;

	  // Keeps everything before the last directory separator of this platform, so a location such
	  // as C:\app\bin\DSPMatlab.dll or /app/bin/DSPMatlab.dll becomes C:\app\bin or /app/bin.
	  int lastDelimiter= ctfFilePath.LastIndexOf(Path.DirectorySeparatorChar);
	  
	  ctfFilePath= ctfFilePath.Remove(lastDelimiter, (ctfFilePath.Length - lastDelimiter));

          // This fixed name ties the code to the packaged CTF. If the package is renamed, this
          // string must change too, or no resource will match.
          string ctfFileName = "DSPMatlab.ctf";

          // Embedded resource names normally carry a namespace prefix, so the loop matches by
          // Contains rather than by equality.
          string[] resourceNames = assembly.GetManifestResourceNames();
          Stream embeddedCTF = null;
          // The first resource name containing the CTF file name wins, and later matches are
          // ignored. When no name matches, embeddedCTF stays null and is passed on as null.
          foreach(string name in resourceNames)
            {
              // String.Contains is an ordinal, case-sensitive match, so a resource name that
              // differs only in letter case is not found.
              if (name.Contains(ctfFileName))
              {
                // The stream opened over the embedded data is handed to the runtime below and is
                // not closed here.
                embeddedCTF = assembly.GetManifestResourceStream(name);
                break;
              }
            }
          // mcr is assigned only if this constructor call returns. If it throws, mcr stays null
          // and ex_ records the reason, which every later instance constructor then rethrows.
          mcr = new MWMCR("",//specifies CTF embedded within our assembly
                          ctfFilePath, embeddedCTF, true);
	} 
        catch(Exception ex) 
        {
	  // The original exception is kept as the inner exception so its details survive the wrap.
	  ex_ = new Exception("MWArray assembly failed to be initialized", ex);
	}
      } 
      else 
      {
	// No call has failed at this point; the runtime only reports that it is not initialized, so
	// there is no inner exception to keep.
	ex_ = new ApplicationException("MWArray assembly could not be initialized");
      }
    }

    /// <summary>
    /// Constructs a new instance of the DSPClass class.    
    /// </summary>    
    public DSPClass()
    {
      // An instance can only exist when the static start succeeded, so every method below uses mcr
      // without a null check.
      if(ex_ != null)
      {
        // The same stored exception object is thrown on every attempt, so each throw resets its
        // stack trace; when there is an inner exception, it still holds the details of the first
        // failure.
        throw ex_;
      }
    }

    
    /// <summary>
    /// Finalizes an instance of the DSPClass class.
    /// </summary>
    ~DSPClass()
    {
      // Passes false because, during finalization, other managed objects may already have been
      // finalized and must not be touched.
      Dispose(false);
    }

    #endregion Constructors

    #region Methods

    /// <summary>
    /// Provides a single output, 0-input interface to the Butter M-function.
    /// </summary>
    /// <returns>Array of length 1 containing the first output argument.</returns>
    ///
    public MWArray Butter()
    {
      // The function name is a plain string with no compile-time link to Butter.m, so it must
      // match the packaged function name exactly.
      return mcr.EvaluateFunction("Butter");
    }


    /// <summary>
    /// Provides a single output, 1-input interface to the Butter M-function.
    /// </summary>
    /// <param name="X">Input argument #1</param>
    /// <returns>Array of length 1 containing the first output argument.</returns>
    /// 
    public MWArray Butter(MWArray X)
    {
      // Arguments are forwarded by position only; the C# parameter names never reach Butter.m. The
      // order X, Wp, Ws, Rp, Rs, Type is exactly inputs 1 to 6 as Butter.m sees them.
      return mcr.EvaluateFunction("Butter", X);
    }


    /// <summary>
    /// Provides a single output, 2-input interface to the Butter M-function.
    /// </summary>
    /// <param name="X">Input argument #1</param>
    /// <param name="Wp">Input argument #2</param>
    /// <returns>Array of length 1 containing the first output argument.</returns>
    /// 
    public MWArray Butter(MWArray X, MWArray Wp)
    {
      return mcr.EvaluateFunction("Butter", X, Wp);
    }


    /// <summary>
    /// Provides a single output, 3-input interface to the Butter M-function.
    /// </summary>
    /// <param name="X">Input argument #1</param>
    /// <param name="Wp">Input argument #2</param>
    /// <param name="Ws">Input argument #3</param>
    /// <returns>Array of length 1 containing the first output argument.</returns>
    /// 
    public MWArray Butter(MWArray X, MWArray Wp, MWArray Ws)
    {
      return mcr.EvaluateFunction("Butter", X, Wp, Ws);
    }


    /// <summary>
    /// Provides a single output, 4-input interface to the Butter M-function.
    /// </summary>
    /// <param name="X">Input argument #1</param>
    /// <param name="Wp">Input argument #2</param>
    /// <param name="Ws">Input argument #3</param>
    /// <param name="Rp">Input argument #4</param>
    /// <returns>Array of length 1 containing the first output argument.</returns>
    /// 
    public MWArray Butter(MWArray X, MWArray Wp, MWArray Ws, MWArray Rp)
    {
      return mcr.EvaluateFunction("Butter", X, Wp, Ws, Rp);
    }


    /// <summary>
    /// Provides a single output, 5-input interface to the Butter M-function.
    /// </summary>
    /// <param name="X">Input argument #1</param>
    /// <param name="Wp">Input argument #2</param>
    /// <param name="Ws">Input argument #3</param>
    /// <param name="Rp">Input argument #4</param>
    /// <param name="Rs">Input argument #5</param>
    /// <returns>Array of length 1 containing the first output argument.</returns>
    /// 
    public MWArray Butter(MWArray X, MWArray Wp, MWArray Ws, MWArray Rp, MWArray Rs)
    {
      return mcr.EvaluateFunction("Butter", X, Wp, Ws, Rp, Rs);
    }


    /// <summary>
    /// Provides a single output, 6-input interface to the Butter M-function.
    /// </summary>
    /// <param name="X">Input argument #1</param>
    /// <param name="Wp">Input argument #2</param>
    /// <param name="Ws">Input argument #3</param>
    /// <param name="Rp">Input argument #4</param>
    /// <param name="Rs">Input argument #5</param>
    /// <param name="Type">Input argument #6</param>
    /// <returns>Array of length 1 containing the first output argument.</returns>
    /// 
    public MWArray Butter(MWArray X, MWArray Wp, MWArray Ws, MWArray Rp, MWArray Rs, 
                          MWArray Type)
    {
      return mcr.EvaluateFunction("Butter", X, Wp, Ws, Rp, Rs, Type);
    }


    /// <summary>
    /// Provides the standard 0-input interface to the Butter M-function.
    /// </summary>
    /// <remarks>
    /// Provides an interface to the Butter M-function for cases where the nargout parameter has 
    /// a value other than zero (a function call with assigned output).
    /// </remarks>
    /// <param name="numArgsOut">Number of out arguments</param> 
    /// <returns>Array of length varargout.Length containing the output arguments.</returns>
    /// 
    public MWArray[] Butter(int numArgsOut)
    {
      // The explicit empty array sends zero inputs while still asking for numArgsOut outputs.
      return mcr.EvaluateFunction(numArgsOut, "Butter", new MWArray[]{});
    }


    /// <summary>
    /// Provides the standard 1-input interface to the Butter M-function.
    /// </summary>
    /// <remarks>
    /// Provides an interface to the Butter M-function for cases where the nargout parameter has 
    /// a value other than zero (a function call with assigned output).
    /// </remarks>
    /// <param name="numArgsOut">Number of out arguments</param> 
    /// <param name="X">Input argument #1</param>
    /// <returns>Array of length varargout.Length containing the output arguments.</returns>
    /// 
    public MWArray[] Butter(int numArgsOut, MWArray X)
    {
      // A plain int first argument binds to these numArgsOut overloads, because int matches
      // exactly. To pass a number as X instead, wrap it in an MWArray first.
      return mcr.EvaluateFunction(numArgsOut, "Butter", X);
    }


    /// <summary>
    /// Provides the standard 2-input interface to the Butter M-function.
    /// </summary>
    /// <remarks>
    /// Provides an interface to the Butter M-function for cases where the nargout parameter has 
    /// a value other than zero (a function call with assigned output).
    /// </remarks>
    /// <param name="numArgsOut">Number of out arguments</param> 
    /// <param name="X">Input argument #1</param>
    /// <param name="Wp">Input argument #2</param>
    /// <returns>Array of length varargout.Length containing the output arguments.</returns>
    /// 
    public MWArray[] Butter(int numArgsOut, MWArray X, MWArray Wp)
    {
      return mcr.EvaluateFunction(numArgsOut, "Butter", X, Wp);
    }


    /// <summary>
    /// Provides the standard 3-input interface to the Butter M-function.
    /// </summary>
    /// <remarks>
    /// Provides an interface to the Butter M-function for cases where the nargout parameter has 
    /// a value other than zero (a function call with assigned output).
    /// </remarks>
    /// <param name="numArgsOut">Number of out arguments</param> 
    /// <param name="X">Input argument #1</param>
    /// <param name="Wp">Input argument #2</param>
    /// <param name="Ws">Input argument #3</param>
    /// <returns>Array of length varargout.Length containing the output arguments.</returns>
    /// 
    public MWArray[] Butter(int numArgsOut, MWArray X, MWArray Wp, MWArray Ws)
    {
      return mcr.EvaluateFunction(numArgsOut, "Butter", X, Wp, Ws);
    }


    /// <summary>
    /// Provides the standard 4-input interface to the Butter M-function.
    /// </summary>
    /// <remarks>
    /// Provides an interface to the Butter M-function for cases where the nargout parameter has 
    /// a value other than zero (a function call with assigned output).
    /// </remarks>
    /// <param name="numArgsOut">Number of out arguments</param> 
    /// <param name="X">Input argument #1</param>
    /// <param name="Wp">Input argument #2</param>
    /// <param name="Ws">Input argument #3</param>
    /// <param name="Rp">Input argument #4</param>
    /// <returns>Array of length varargout.Length containing the output arguments.</returns>
    /// 
    public MWArray[] Butter(int numArgsOut, MWArray X, MWArray Wp, MWArray Ws, MWArray Rp)
    {
      return mcr.EvaluateFunction(numArgsOut, "Butter", X, Wp, Ws, Rp);
    }


    /// <summary>
    /// Provides the standard 5-input interface to the Butter M-function.
    /// </summary>
    /// <remarks>
    /// Provides an interface to the Butter M-function for cases where the nargout parameter has 
    /// a value other than zero (a function call with assigned output).
    /// </remarks>
    /// <param name="numArgsOut">Number of out arguments</param> 
    /// <param name="X">Input argument #1</param>
    /// <param name="Wp">Input argument #2</param>
    /// <param name="Ws">Input argument #3</param>
    /// <param name="Rp">Input argument #4</param>
    /// <param name="Rs">Input argument #5</param>
    /// <returns>Array of length varargout.Length containing the output arguments.</returns>
    /// 
    public MWArray[] Butter(int numArgsOut, MWArray X, MWArray Wp, MWArray Ws, MWArray Rp, 
                            MWArray Rs)
    {
      return mcr.EvaluateFunction(numArgsOut, "Butter", X, Wp, Ws, Rp, Rs);
    }


    /// <summary>
    /// Provides the standard 6-input interface to the Butter M-function.
    /// </summary>
    /// <remarks>
    /// Provides an interface to the Butter M-function for cases where the nargout parameter has 
    /// a value other than zero (a function call with assigned output).
    /// </remarks>
    /// <param name="numArgsOut">Number of out arguments</param> 
    /// <param name="X">Input argument #1</param>
    /// <param name="Wp">Input argument #2</param>
    /// <param name="Ws">Input argument #3</param>
    /// <param name="Rp">Input argument #4</param>
    /// <param name="Rs">Input argument #5</param>
    /// <param name="Type">Input argument #6</param>
    /// <returns>Array of length varargout.Length containing the output arguments.</returns>
    /// 
    public MWArray[] Butter(int numArgsOut, MWArray X, MWArray Wp, MWArray Ws, MWArray Rp, 
                            MWArray Rs, MWArray Type)
    {
      return mcr.EvaluateFunction(numArgsOut, "Butter", X, Wp, Ws, Rp, Rs, Type);
    }


    /// <summary>
    /// Provides an interface for the Butter M-function in which the input and output
    /// arguments are specified as arrays of MWArrays.
    /// </summary>
    /// <remarks>
    /// This interface is designed for calling the Butter M-function
    /// when the input and/or output arguments are cell arrays.
    /// </remarks>
    /// <param name="numArgsOut">Number of output arguments</param> 
    /// <param name="argsOut">Array of MWArray output arguments</param>
    /// <param name="argsIn">Array of MWArray input arguments</param>
    /// 
    public void Butter(int numArgsOut, ref MWArray[] argsOut, MWArray[] argsIn)
    {
      // argsOut is passed by ref so that the call can set its contents or replace the array
      // itself. numArgsOut tells the M-function how many outputs to produce.
      mcr.EvaluateFunction("Butter", numArgsOut, ref argsOut, argsIn);
    }


    /// <summary>
    /// Provides a single output, 0-input interface to the Cheb2 M-function.
    /// </summary>
    /// <returns>Array of length 1 containing the first output argument.</returns>
    ///
    public MWArray Cheb2()
    {
      return mcr.EvaluateFunction("Cheb2");
    }


    /// <summary>
    /// Provides a single output, 1-input interface to the Cheb2 M-function.
    /// </summary>
    /// <param name="X">Input argument #1</param>
    /// <returns>Array of length 1 containing the first output argument.</returns>
    /// 
    public MWArray Cheb2(MWArray X)
    {
      return mcr.EvaluateFunction("Cheb2", X);
    }


    /// <summary>
    /// Provides a single output, 2-input interface to the Cheb2 M-function.
    /// </summary>
    /// <param name="X">Input argument #1</param>
    /// <param name="Wp">Input argument #2</param>
    /// <returns>Array of length 1 containing the first output argument.</returns>
    /// 
    public MWArray Cheb2(MWArray X, MWArray Wp)
    {
      return mcr.EvaluateFunction("Cheb2", X, Wp);
    }


    /// <summary>
    /// Provides a single output, 3-input interface to the Cheb2 M-function.
    /// </summary>
    /// <param name="X">Input argument #1</param>
    /// <param name="Wp">Input argument #2</param>
    /// <param name="Ws">Input argument #3</param>
    /// <returns>Array of length 1 containing the first output argument.</returns>
    /// 
    public MWArray Cheb2(MWArray X, MWArray Wp, MWArray Ws)
    {
      return mcr.EvaluateFunction("Cheb2", X, Wp, Ws);
    }


    /// <summary>
    /// Provides a single output, 4-input interface to the Cheb2 M-function.
    /// </summary>
    /// <param name="X">Input argument #1</param>
    /// <param name="Wp">Input argument #2</param>
    /// <param name="Ws">Input argument #3</param>
    /// <param name="Wn">Input argument #4</param>
    /// <returns>Array of length 1 containing the first output argument.</returns>
    /// 
    public MWArray Cheb2(MWArray X, MWArray Wp, MWArray Ws, MWArray Wn)
    {
      // Cheb2's fourth input is Wn, whereas Butter's fourth is Rp. The two families share a shape
      // but not the meaning of each position, so argument lists built for Butter do not fit Cheb2
      // past the third input.
      return mcr.EvaluateFunction("Cheb2", X, Wp, Ws, Wn);
    }


    /// <summary>
    /// Provides a single output, 5-input interface to the Cheb2 M-function.
    /// </summary>
    /// <param name="X">Input argument #1</param>
    /// <param name="Wp">Input argument #2</param>
    /// <param name="Ws">Input argument #3</param>
    /// <param name="Wn">Input argument #4</param>
    /// <param name="Rp">Input argument #5</param>
    /// <returns>Array of length 1 containing the first output argument.</returns>
    /// 
    public MWArray Cheb2(MWArray X, MWArray Wp, MWArray Ws, MWArray Wn, MWArray Rp)
    {
      return mcr.EvaluateFunction("Cheb2", X, Wp, Ws, Wn, Rp);
    }


    /// <summary>
    /// Provides a single output, 6-input interface to the Cheb2 M-function.
    /// </summary>
    /// <param name="X">Input argument #1</param>
    /// <param name="Wp">Input argument #2</param>
    /// <param name="Ws">Input argument #3</param>
    /// <param name="Wn">Input argument #4</param>
    /// <param name="Rp">Input argument #5</param>
    /// <param name="Rs">Input argument #6</param>
    /// <returns>Array of length 1 containing the first output argument.</returns>
    /// 
    public MWArray Cheb2(MWArray X, MWArray Wp, MWArray Ws, MWArray Wn, MWArray Rp, MWArray Rs)
    {
      return mcr.EvaluateFunction("Cheb2", X, Wp, Ws, Wn, Rp, Rs);
    }


    /// <summary>
    /// Provides a single output, 7-input interface to the Cheb2 M-function.
    /// </summary>
    /// <param name="X">Input argument #1</param>
    /// <param name="Wp">Input argument #2</param>
    /// <param name="Ws">Input argument #3</param>
    /// <param name="Wn">Input argument #4</param>
    /// <param name="Rp">Input argument #5</param>
    /// <param name="Rs">Input argument #6</param>
    /// <param name="Type">Input argument #7</param>
    /// <returns>Array of length 1 containing the first output argument.</returns>
    /// 
    public MWArray Cheb2(MWArray X, MWArray Wp, MWArray Ws, MWArray Wn, MWArray Rp, MWArray Rs, 
                         MWArray Type)
    {
      return mcr.EvaluateFunction("Cheb2", X, Wp, Ws, Wn, Rp, Rs, Type);
    }


    /// <summary>
    /// Provides the standard 0-input interface to the Cheb2 M-function.
    /// </summary>
    /// <remarks>
    /// Provides an interface to the Cheb2 M-function for cases where the nargout parameter has 
    /// a value other than zero (a function call with assigned output).
    /// </remarks>
    /// <param name="numArgsOut">Number of out arguments</param> 
    /// <returns>Array of length varargout.Length containing the output arguments.</returns>
    /// 
    public MWArray[] Cheb2(int numArgsOut)
    {
      return mcr.EvaluateFunction(numArgsOut, "Cheb2", new MWArray[]{});
    }


    /// <summary>
    /// Provides the standard 1-input interface to the Cheb2 M-function.
    /// </summary>
    /// <remarks>
    /// Provides an interface to the Cheb2 M-function for cases where the nargout parameter has 
    /// a value other than zero (a function call with assigned output).
    /// </remarks>
    /// <param name="numArgsOut">Number of out arguments</param> 
    /// <param name="X">Input argument #1</param>
    /// <returns>Array of length varargout.Length containing the output arguments.</returns>
    /// 
    public MWArray[] Cheb2(int numArgsOut, MWArray X)
    {
      return mcr.EvaluateFunction(numArgsOut, "Cheb2", X);
    }


    /// <summary>
    /// Provides the standard 2-input interface to the Cheb2 M-function.
    /// </summary>
    /// <remarks>
    /// Provides an interface to the Cheb2 M-function for cases where the nargout parameter has 
    /// a value other than zero (a function call with assigned output).
    /// </remarks>
    /// <param name="numArgsOut">Number of out arguments</param> 
    /// <param name="X">Input argument #1</param>
    /// <param name="Wp">Input argument #2</param>
    /// <returns>Array of length varargout.Length containing the output arguments.</returns>
    /// 
    public MWArray[] Cheb2(int numArgsOut, MWArray X, MWArray Wp)
    {
      return mcr.EvaluateFunction(numArgsOut, "Cheb2", X, Wp);
    }


    /// <summary>
    /// Provides the standard 3-input interface to the Cheb2 M-function.
    /// </summary>
    /// <remarks>
    /// Provides an interface to the Cheb2 M-function for cases where the nargout parameter has 
    /// a value other than zero (a function call with assigned output).
    /// </remarks>
    /// <param name="numArgsOut">Number of out arguments</param> 
    /// <param name="X">Input argument #1</param>
    /// <param name="Wp">Input argument #2</param>
    /// <param name="Ws">Input argument #3</param>
    /// <returns>Array of length varargout.Length containing the output arguments.</returns>
    /// 
    public MWArray[] Cheb2(int numArgsOut, MWArray X, MWArray Wp, MWArray Ws)
    {
      return mcr.EvaluateFunction(numArgsOut, "Cheb2", X, Wp, Ws);
    }


    /// <summary>
    /// Provides the standard 4-input interface to the Cheb2 M-function.
    /// </summary>
    /// <remarks>
    /// Provides an interface to the Cheb2 M-function for cases where the nargout parameter has 
    /// a value other than zero (a function call with assigned output).
    /// </remarks>
    /// <param name="numArgsOut">Number of out arguments</param> 
    /// <param name="X">Input argument #1</param>
    /// <param name="Wp">Input argument #2</param>
    /// <param name="Ws">Input argument #3</param>
    /// <param name="Wn">Input argument #4</param>
    /// <returns>Array of length varargout.Length containing the output arguments.</returns>
    /// 
    public MWArray[] Cheb2(int numArgsOut, MWArray X, MWArray Wp, MWArray Ws, MWArray Wn)
    {
      return mcr.EvaluateFunction(numArgsOut, "Cheb2", X, Wp, Ws, Wn);
    }


    /// <summary>
    /// Provides the standard 5-input interface to the Cheb2 M-function.
    /// </summary>
    /// <remarks>
    /// Provides an interface to the Cheb2 M-function for cases where the nargout parameter has 
    /// a value other than zero (a function call with assigned output).
    /// </remarks>
    /// <param name="numArgsOut">Number of out arguments</param> 
    /// <param name="X">Input argument #1</param>
    /// <param name="Wp">Input argument #2</param>
    /// <param name="Ws">Input argument #3</param>
    /// <param name="Wn">Input argument #4</param>
    /// <param name="Rp">Input argument #5</param>
    /// <returns>Array of length varargout.Length containing the output arguments.</returns>
    /// 
    public MWArray[] Cheb2(int numArgsOut, MWArray X, MWArray Wp, MWArray Ws, MWArray Wn, MWArray Rp)
    {
      return mcr.EvaluateFunction(numArgsOut, "Cheb2", X, Wp, Ws, Wn, Rp);
    }


    /// <summary>
    /// Provides the standard 6-input interface to the Cheb2 M-function.
    /// </summary>
    /// <remarks>
    /// Provides an interface to the Cheb2 M-function for cases where the nargout parameter has 
    /// a value other than zero (a function call with assigned output).
    /// </remarks>
    /// <param name="numArgsOut">Number of out arguments</param> 
    /// <param name="X">Input argument #1</param>
    /// <param name="Wp">Input argument #2</param>
    /// <param name="Ws">Input argument #3</param>
    /// <param name="Wn">Input argument #4</param>
    /// <param name="Rp">Input argument #5</param>
    /// <param name="Rs">Input argument #6</param>
    /// <returns>Array of length varargout.Length containing the output arguments.</returns>
    /// 
    public MWArray[] Cheb2(int numArgsOut, MWArray X, MWArray Wp, MWArray Ws, MWArray Wn, MWArray Rp, 
                           MWArray Rs)
    {
      return mcr.EvaluateFunction(numArgsOut, "Cheb2", X, Wp, Ws, Wn, Rp, Rs);
    }


    /// <summary>
    /// Provides the standard 7-input interface to the Cheb2 M-function.
    /// </summary>
    /// <remarks>
    /// Provides an interface to the Cheb2 M-function for cases where the nargout parameter has 
    /// a value other than zero (a function call with assigned output).
    /// </remarks>
    /// <param name="numArgsOut">Number of out arguments</param> 
    /// <param name="X">Input argument #1</param>
    /// <param name="Wp">Input argument #2</param>
    /// <param name="Ws">Input argument #3</param>
    /// <param name="Wn">Input argument #4</param>
    /// <param name="Rp">Input argument #5</param>
    /// <param name="Rs">Input argument #6</param>
    /// <param name="Type">Input argument #7</param>
    /// <returns>Array of length varargout.Length containing the output arguments.</returns>
    /// 
    public MWArray[] Cheb2(int numArgsOut, MWArray X, MWArray Wp, MWArray Ws, MWArray Wn, MWArray Rp, 
                           MWArray Rs, MWArray Type)
    {
      return mcr.EvaluateFunction(numArgsOut, "Cheb2", X, Wp, Ws, Wn, Rp, Rs, Type);
    }


    /// <summary>
    /// Provides an interface for the Cheb2 M-function in which the input and output
    /// arguments are specified as arrays of MWArrays.
    /// </summary>
    /// <remarks>
    /// This interface is designed for calling the Cheb2 M-function
    /// when the input and/or output arguments are cell arrays.
    /// </remarks>
    /// <param name="numArgsOut">Number of output arguments</param> 
    /// <param name="argsOut">Array of MWArray output arguments</param>
    /// <param name="argsIn">Array of MWArray input arguments</param>
    /// 
    public void Cheb2(int numArgsOut, ref MWArray[] argsOut, MWArray[] argsIn)
    {
      // Unlike the fixed overloads above, the input count here is argsIn.Length and is not capped
      // by a signature; the M-function decides which counts it accepts.
      mcr.EvaluateFunction("Cheb2", numArgsOut, ref argsOut, argsIn);
    }


    /// <summary>
    /// Provides a single output, 0-input interface to the Ellip M-function.
    /// </summary>
    /// <returns>Array of length 1 containing the first output argument.</returns>
    ///
    public MWArray Ellip()
    {
      return mcr.EvaluateFunction("Ellip");
    }


    /// <summary>
    /// Provides a single output, 1-input interface to the Ellip M-function.
    /// </summary>
    /// <param name="X">Input argument #1</param>
    /// <returns>Array of length 1 containing the first output argument.</returns>
    /// 
    public MWArray Ellip(MWArray X)
    {
      return mcr.EvaluateFunction("Ellip", X);
    }


    /// <summary>
    /// Provides a single output, 2-input interface to the Ellip M-function.
    /// </summary>
    /// <param name="X">Input argument #1</param>
    /// <param name="Wp">Input argument #2</param>
    /// <returns>Array of length 1 containing the first output argument.</returns>
    /// 
    public MWArray Ellip(MWArray X, MWArray Wp)
    {
      return mcr.EvaluateFunction("Ellip", X, Wp);
    }


    /// <summary>
    /// Provides a single output, 3-input interface to the Ellip M-function.
    /// </summary>
    /// <param name="X">Input argument #1</param>
    /// <param name="Wp">Input argument #2</param>
    /// <param name="Ws">Input argument #3</param>
    /// <returns>Array of length 1 containing the first output argument.</returns>
    /// 
    public MWArray Ellip(MWArray X, MWArray Wp, MWArray Ws)
    {
      return mcr.EvaluateFunction("Ellip", X, Wp, Ws);
    }


    /// <summary>
    /// Provides a single output, 4-input interface to the Ellip M-function.
    /// </summary>
    /// <param name="X">Input argument #1</param>
    /// <param name="Wp">Input argument #2</param>
    /// <param name="Ws">Input argument #3</param>
    /// <param name="Wn">Input argument #4</param>
    /// <returns>Array of length 1 containing the first output argument.</returns>
    /// 
    public MWArray Ellip(MWArray X, MWArray Wp, MWArray Ws, MWArray Wn)
    {
      // Ellip uses the same positions as Cheb2, with Wn fourth and Type seventh, so an argument
      // list built for one lines up with the other.
      return mcr.EvaluateFunction("Ellip", X, Wp, Ws, Wn);
    }


    /// <summary>
    /// Provides a single output, 5-input interface to the Ellip M-function.
    /// </summary>
    /// <param name="X">Input argument #1</param>
    /// <param name="Wp">Input argument #2</param>
    /// <param name="Ws">Input argument #3</param>
    /// <param name="Wn">Input argument #4</param>
    /// <param name="Rp">Input argument #5</param>
    /// <returns>Array of length 1 containing the first output argument.</returns>
    /// 
    public MWArray Ellip(MWArray X, MWArray Wp, MWArray Ws, MWArray Wn, MWArray Rp)
    {
      return mcr.EvaluateFunction("Ellip", X, Wp, Ws, Wn, Rp);
    }


    /// <summary>
    /// Provides a single output, 6-input interface to the Ellip M-function.
    /// </summary>
    /// <param name="X">Input argument #1</param>
    /// <param name="Wp">Input argument #2</param>
    /// <param name="Ws">Input argument #3</param>
    /// <param name="Wn">Input argument #4</param>
    /// <param name="Rp">Input argument #5</param>
    /// <param name="Rs">Input argument #6</param>
    /// <returns>Array of length 1 containing the first output argument.</returns>
    /// 
    public MWArray Ellip(MWArray X, MWArray Wp, MWArray Ws, MWArray Wn, MWArray Rp, MWArray Rs)
    {
      return mcr.EvaluateFunction("Ellip", X, Wp, Ws, Wn, Rp, Rs);
    }


    /// <summary>
    /// Provides a single output, 7-input interface to the Ellip M-function.
    /// </summary>
    /// <param name="X">Input argument #1</param>
    /// <param name="Wp">Input argument #2</param>
    /// <param name="Ws">Input argument #3</param>
    /// <param name="Wn">Input argument #4</param>
    /// <param name="Rp">Input argument #5</param>
    /// <param name="Rs">Input argument #6</param>
    /// <param name="Type">Input argument #7</param>
    /// <returns>Array of length 1 containing the first output argument.</returns>
    /// 
    public MWArray Ellip(MWArray X, MWArray Wp, MWArray Ws, MWArray Wn, MWArray Rp, MWArray Rs, 
                         MWArray Type)
    {
      return mcr.EvaluateFunction("Ellip", X, Wp, Ws, Wn, Rp, Rs, Type);
    }


    /// <summary>
    /// Provides the standard 0-input interface to the Ellip M-function.
    /// </summary>
    /// <remarks>
    /// Provides an interface to the Ellip M-function for cases where the nargout parameter has 
    /// a value other than zero (a function call with assigned output).
    /// </remarks>
    /// <param name="numArgsOut">Number of out arguments</param> 
    /// <returns>Array of length varargout.Length containing the output arguments.</returns>
    /// 
    public MWArray[] Ellip(int numArgsOut)
    {
      return mcr.EvaluateFunction(numArgsOut, "Ellip", new MWArray[]{});
    }


    /// <summary>
    /// Provides the standard 1-input interface to the Ellip M-function.
    /// </summary>
    /// <remarks>
    /// Provides an interface to the Ellip M-function for cases where the nargout parameter has 
    /// a value other than zero (a function call with assigned output).
    /// </remarks>
    /// <param name="numArgsOut">Number of out arguments</param> 
    /// <param name="X">Input argument #1</param>
    /// <returns>Array of length varargout.Length containing the output arguments.</returns>
    /// 
    public MWArray[] Ellip(int numArgsOut, MWArray X)
    {
      return mcr.EvaluateFunction(numArgsOut, "Ellip", X);
    }


    /// <summary>
    /// Provides the standard 2-input interface to the Ellip M-function.
    /// </summary>
    /// <remarks>
    /// Provides an interface to the Ellip M-function for cases where the nargout parameter has 
    /// a value other than zero (a function call with assigned output).
    /// </remarks>
    /// <param name="numArgsOut">Number of out arguments</param> 
    /// <param name="X">Input argument #1</param>
    /// <param name="Wp">Input argument #2</param>
    /// <returns>Array of length varargout.Length containing the output arguments.</returns>
    /// 
    public MWArray[] Ellip(int numArgsOut, MWArray X, MWArray Wp)
    {
      return mcr.EvaluateFunction(numArgsOut, "Ellip", X, Wp);
    }


    /// <summary>
    /// Provides the standard 3-input interface to the Ellip M-function.
    /// </summary>
    /// <remarks>
    /// Provides an interface to the Ellip M-function for cases where the nargout parameter has 
    /// a value other than zero (a function call with assigned output).
    /// </remarks>
    /// <param name="numArgsOut">Number of out arguments</param> 
    /// <param name="X">Input argument #1</param>
    /// <param name="Wp">Input argument #2</param>
    /// <param name="Ws">Input argument #3</param>
    /// <returns>Array of length varargout.Length containing the output arguments.</returns>
    /// 
    public MWArray[] Ellip(int numArgsOut, MWArray X, MWArray Wp, MWArray Ws)
    {
      return mcr.EvaluateFunction(numArgsOut, "Ellip", X, Wp, Ws);
    }


    /// <summary>
    /// Provides the standard 4-input interface to the Ellip M-function.
    /// </summary>
    /// <remarks>
    /// Provides an interface to the Ellip M-function for cases where the nargout parameter has 
    /// a value other than zero (a function call with assigned output).
    /// </remarks>
    /// <param name="numArgsOut">Number of out arguments</param> 
    /// <param name="X">Input argument #1</param>
    /// <param name="Wp">Input argument #2</param>
    /// <param name="Ws">Input argument #3</param>
    /// <param name="Wn">Input argument #4</param>
    /// <returns>Array of length varargout.Length containing the output arguments.</returns>
    /// 
    public MWArray[] Ellip(int numArgsOut, MWArray X, MWArray Wp, MWArray Ws, MWArray Wn)
    {
      return mcr.EvaluateFunction(numArgsOut, "Ellip", X, Wp, Ws, Wn);
    }


    /// <summary>
    /// Provides the standard 5-input interface to the Ellip M-function.
    /// </summary>
    /// <remarks>
    /// Provides an interface to the Ellip M-function for cases where the nargout parameter has 
    /// a value other than zero (a function call with assigned output).
    /// </remarks>
    /// <param name="numArgsOut">Number of out arguments</param> 
    /// <param name="X">Input argument #1</param>
    /// <param name="Wp">Input argument #2</param>
    /// <param name="Ws">Input argument #3</param>
    /// <param name="Wn">Input argument #4</param>
    /// <param name="Rp">Input argument #5</param>
    /// <returns>Array of length varargout.Length containing the output arguments.</returns>
    /// 
    public MWArray[] Ellip(int numArgsOut, MWArray X, MWArray Wp, MWArray Ws, MWArray Wn, 
                           MWArray Rp)
    {
      return mcr.EvaluateFunction(numArgsOut, "Ellip", X, Wp, Ws, Wn, Rp);
    }


    /// <summary>
    /// Provides the standard 6-input interface to the Ellip M-function.
    /// </summary>
    /// <remarks>
    /// Provides an interface to the Ellip M-function for cases where the nargout parameter has 
    /// a value other than zero (a function call with assigned output).
    /// </remarks>
    /// <param name="numArgsOut">Number of out arguments</param> 
    /// <param name="X">Input argument #1</param>
    /// <param name="Wp">Input argument #2</param>
    /// <param name="Ws">Input argument #3</param>
    /// <param name="Wn">Input argument #4</param>
    /// <param name="Rp">Input argument #5</param>
    /// <param name="Rs">Input argument #6</param>
    /// <returns>Array of length varargout.Length containing the output arguments.</returns>
    /// 
    public MWArray[] Ellip(int numArgsOut, MWArray X, MWArray Wp, MWArray Ws, MWArray Wn, MWArray Rp, 
                           MWArray Rs)
    {
      return mcr.EvaluateFunction(numArgsOut, "Ellip", X, Wp, Ws, Wn, Rp, Rs);
    }


    /// <summary>
    /// Provides the standard 7-input interface to the Ellip M-function.
    /// </summary>
    /// <remarks>
    /// Provides an interface to the Ellip M-function for cases where the nargout parameter has 
    /// a value other than zero (a function call with assigned output).
    /// </remarks>
    /// <param name="numArgsOut">Number of out arguments</param> 
    /// <param name="X">Input argument #1</param>
    /// <param name="Wp">Input argument #2</param>
    /// <param name="Ws">Input argument #3</param>
    /// <param name="Wn">Input argument #4</param>
    /// <param name="Rp">Input argument #5</param>
    /// <param name="Rs">Input argument #6</param>
    /// <param name="Type">Input argument #7</param>
    /// <returns>Array of length varargout.Length containing the output arguments.</returns>
    /// 
    public MWArray[] Ellip(int numArgsOut, MWArray X, MWArray Wp, MWArray Ws, MWArray Wn, MWArray Rp, 
                           MWArray Rs, MWArray Type)
    {
      return mcr.EvaluateFunction(numArgsOut, "Ellip", X, Wp, Ws, Wn, Rp, Rs, Type);
    }


    /// <summary>
    /// Provides an interface for the Ellip M-function in which the input and output
    /// arguments are specified as arrays of MWArrays.
    /// </summary>
    /// <remarks>
    /// This interface is designed for calling the Ellip M-function
    /// when the input and/or output arguments are cell arrays.
    /// </remarks>
    /// <param name="numArgsOut">Number of output arguments</param> 
    /// <param name="argsOut">Array of MWArray output arguments</param>
    /// <param name="argsIn">Array of MWArray input arguments</param>
    /// 
    public void Ellip(int numArgsOut, ref MWArray[] argsOut, MWArray[] argsIn)
    {
      mcr.EvaluateFunction("Ellip", numArgsOut, ref argsOut, argsIn);
    }


    /// <summary>
    /// Provides a single output, 0-input interface to the Kaiser M-function.
    /// </summary>
    /// <returns>Array of length 1 containing the first output argument.</returns>
    ///
    public MWArray Kaiser()
    {
      return mcr.EvaluateFunction("Kaiser");
    }


    /// <summary>
    /// Provides a single output, 1-input interface to the Kaiser M-function.
    /// </summary>
    /// <param name="X">Input argument #1</param>
    /// <returns>Array of length 1 containing the first output argument.</returns>
    /// 
    public MWArray Kaiser(MWArray X)
    {
      return mcr.EvaluateFunction("Kaiser", X);
    }


    /// <summary>
    /// Provides a single output, 2-input interface to the Kaiser M-function.
    /// </summary>
    /// <param name="X">Input argument #1</param>
    /// <param name="f">Input argument #2</param>
    /// <returns>Array of length 1 containing the first output argument.</returns>
    /// 
    public MWArray Kaiser(MWArray X, MWArray f)
    {
      // Kaiser takes at most five inputs, X, f, a, dev and fs, in that order, and has no Type
      // argument.
      return mcr.EvaluateFunction("Kaiser", X, f);
    }


    /// <summary>
    /// Provides a single output, 3-input interface to the Kaiser M-function.
    /// </summary>
    /// <param name="X">Input argument #1</param>
    /// <param name="f">Input argument #2</param>
    /// <param name="a">Input argument #3</param>
    /// <returns>Array of length 1 containing the first output argument.</returns>
    /// 
    public MWArray Kaiser(MWArray X, MWArray f, MWArray a)
    {
      return mcr.EvaluateFunction("Kaiser", X, f, a);
    }


    /// <summary>
    /// Provides a single output, 4-input interface to the Kaiser M-function.
    /// </summary>
    /// <param name="X">Input argument #1</param>
    /// <param name="f">Input argument #2</param>
    /// <param name="a">Input argument #3</param>
    /// <param name="dev">Input argument #4</param>
    /// <returns>Array of length 1 containing the first output argument.</returns>
    /// 
    public MWArray Kaiser(MWArray X, MWArray f, MWArray a, MWArray dev)
    {
      return mcr.EvaluateFunction("Kaiser", X, f, a, dev);
    }


    /// <summary>
    /// Provides a single output, 5-input interface to the Kaiser M-function.
    /// </summary>
    /// <param name="X">Input argument #1</param>
    /// <param name="f">Input argument #2</param>
    /// <param name="a">Input argument #3</param>
    /// <param name="dev">Input argument #4</param>
    /// <param name="fs">Input argument #5</param>
    /// <returns>Array of length 1 containing the first output argument.</returns>
    /// 
    public MWArray Kaiser(MWArray X, MWArray f, MWArray a, MWArray dev, MWArray fs)
    {
      return mcr.EvaluateFunction("Kaiser", X, f, a, dev, fs);
    }


    /// <summary>
    /// Provides the standard 0-input interface to the Kaiser M-function.
    /// </summary>
    /// <remarks>
    /// Provides an interface to the Kaiser M-function for cases where the nargout parameter has 
    /// a value other than zero (a function call with assigned output).
    /// </remarks>
    /// <param name="numArgsOut">Number of out arguments</param> 
    /// <returns>Array of length varargout.Length containing the output arguments.</returns>
    /// 
    public MWArray[] Kaiser(int numArgsOut)
    {
      return mcr.EvaluateFunction(numArgsOut, "Kaiser", new MWArray[]{});
    }


    /// <summary>
    /// Provides the standard 1-input interface to the Kaiser M-function.
    /// </summary>
    /// <remarks>
    /// Provides an interface to the Kaiser M-function for cases where the nargout parameter has 
    /// a value other than zero (a function call with assigned output).
    /// </remarks>
    /// <param name="numArgsOut">Number of out arguments</param> 
    /// <param name="X">Input argument #1</param>
    /// <returns>Array of length varargout.Length containing the output arguments.</returns>
    /// 
    public MWArray[] Kaiser(int numArgsOut, MWArray X)
    {
      return mcr.EvaluateFunction(numArgsOut, "Kaiser", X);
    }


    /// <summary>
    /// Provides the standard 2-input interface to the Kaiser M-function.
    /// </summary>
    /// <remarks>
    /// Provides an interface to the Kaiser M-function for cases where the nargout parameter has 
    /// a value other than zero (a function call with assigned output).
    /// </remarks>
    /// <param name="numArgsOut">Number of out arguments</param> 
    /// <param name="X">Input argument #1</param>
    /// <param name="f">Input argument #2</param>
    /// <returns>Array of length varargout.Length containing the output arguments.</returns>
    /// 
    public MWArray[] Kaiser(int numArgsOut, MWArray X, MWArray f)
    {
      return mcr.EvaluateFunction(numArgsOut, "Kaiser", X, f);
    }


    /// <summary>
    /// Provides the standard 3-input interface to the Kaiser M-function.
    /// </summary>
    /// <remarks>
    /// Provides an interface to the Kaiser M-function for cases where the nargout parameter has 
    /// a value other than zero (a function call with assigned output).
    /// </remarks>
    /// <param name="numArgsOut">Number of out arguments</param> 
    /// <param name="X">Input argument #1</param>
    /// <param name="f">Input argument #2</param>
    /// <param name="a">Input argument #3</param>
    /// <returns>Array of length varargout.Length containing the output arguments.</returns>
    /// 
    public MWArray[] Kaiser(int numArgsOut, MWArray X, MWArray f, MWArray a)
    {
      return mcr.EvaluateFunction(numArgsOut, "Kaiser", X, f, a);
    }


    /// <summary>
    /// Provides the standard 4-input interface to the Kaiser M-function.
    /// </summary>
    /// <remarks>
    /// Provides an interface to the Kaiser M-function for cases where the nargout parameter has 
    /// a value other than zero (a function call with assigned output).
    /// </remarks>
    /// <param name="numArgsOut">Number of out arguments</param> 
    /// <param name="X">Input argument #1</param>
    /// <param name="f">Input argument #2</param>
    /// <param name="a">Input argument #3</param>
    /// <param name="dev">Input argument #4</param>
    /// <returns>Array of length varargout.Length containing the output arguments.</returns>
    /// 
    public MWArray[] Kaiser(int numArgsOut, MWArray X, MWArray f, MWArray a, MWArray dev)
    {
      return mcr.EvaluateFunction(numArgsOut, "Kaiser", X, f, a, dev);
    }


    /// <summary>
    /// Provides the standard 5-input interface to the Kaiser M-function.
    /// </summary>
    /// <remarks>
    /// Provides an interface to the Kaiser M-function for cases where the nargout parameter has 
    /// a value other than zero (a function call with assigned output).
    /// </remarks>
    /// <param name="numArgsOut">Number of out arguments</param> 
    /// <param name="X">Input argument #1</param>
    /// <param name="f">Input argument #2</param>
    /// <param name="a">Input argument #3</param>
    /// <param name="dev">Input argument #4</param>
    /// <param name="fs">Input argument #5</param>
    /// <returns>Array of length varargout.Length containing the output arguments.</returns>
    /// 
    public MWArray[] Kaiser(int numArgsOut, MWArray X, MWArray f, MWArray a, MWArray dev, 
                            MWArray fs)
    {
      return mcr.EvaluateFunction(numArgsOut, "Kaiser", X, f, a, dev, fs);
    }


    /// <summary>
    /// Provides an interface for the Kaiser M-function in which the input and output
    /// arguments are specified as arrays of MWArrays.
    /// </summary>
    /// <remarks>
    /// This interface is designed for calling the Kaiser M-function
    /// when the input and/or output arguments are cell arrays.
    /// </remarks>
    /// <param name="numArgsOut">Number of output arguments</param> 
    /// <param name="argsOut">Array of MWArray output arguments</param>
    /// <param name="argsIn">Array of MWArray input arguments</param>
    /// 
    public void Kaiser(int numArgsOut, ref MWArray[] argsOut, MWArray[] argsIn)
    {
      mcr.EvaluateFunction("Kaiser", numArgsOut, ref argsOut, argsIn);
    }


    /// <summary>
    /// Provides a single output, 0-input interface to the Spectrum M-function.
    /// </summary>
    /// <returns>Array of length 1 containing the first output argument.</returns>
    ///
    public MWArray Spectrum()
    {
      return mcr.EvaluateFunction("Spectrum");
    }


    /// <summary>
    /// Provides a single output, 1-input interface to the Spectrum M-function.
    /// </summary>
    /// <param name="X">Input argument #1</param>
    /// <returns>Array of length 1 containing the first output argument.</returns>
    /// 
    public MWArray Spectrum(MWArray X)
    {
      return mcr.EvaluateFunction("Spectrum", X);
    }


    /// <summary>
    /// Provides a single output, 2-input interface to the Spectrum M-function.
    /// </summary>
    /// <param name="X">Input argument #1</param>
    /// <param name="N">Input argument #2</param>
    /// <returns>Array of length 1 containing the first output argument.</returns>
    /// 
    public MWArray Spectrum(MWArray X, MWArray N)
    {
      // Spectrum takes at most four inputs, X, N, Fs and Unit, in that order.
      return mcr.EvaluateFunction("Spectrum", X, N);
    }


    /// <summary>
    /// Provides a single output, 3-input interface to the Spectrum M-function.
    /// </summary>
    /// <param name="X">Input argument #1</param>
    /// <param name="N">Input argument #2</param>
    /// <param name="Fs">Input argument #3</param>
    /// <returns>Array of length 1 containing the first output argument.</returns>
    /// 
    public MWArray Spectrum(MWArray X, MWArray N, MWArray Fs)
    {
      return mcr.EvaluateFunction("Spectrum", X, N, Fs);
    }


    /// <summary>
    /// Provides a single output, 4-input interface to the Spectrum M-function.
    /// </summary>
    /// <param name="X">Input argument #1</param>
    /// <param name="N">Input argument #2</param>
    /// <param name="Fs">Input argument #3</param>
    /// <param name="Unit">Input argument #4</param>
    /// <returns>Array of length 1 containing the first output argument.</returns>
    /// 
    public MWArray Spectrum(MWArray X, MWArray N, MWArray Fs, MWArray Unit)
    {
      return mcr.EvaluateFunction("Spectrum", X, N, Fs, Unit);
    }


    /// <summary>
    /// Provides the standard 0-input interface to the Spectrum M-function.
    /// </summary>
    /// <remarks>
    /// Provides an interface to the Spectrum M-function for cases where the nargout parameter has 
    /// a value other than zero (a function call with assigned output).
    /// </remarks>
    /// <param name="numArgsOut">Number of out arguments</param> 
    /// <returns>Array of length varargout.Length containing the output arguments.</returns>
    /// 
    public MWArray[] Spectrum(int numArgsOut)
    {
      return mcr.EvaluateFunction(numArgsOut, "Spectrum", new MWArray[]{});
    }


    /// <summary>
    /// Provides the standard 1-input interface to the Spectrum M-function.
    /// </summary>
    /// <remarks>
    /// Provides an interface to the Spectrum M-function for cases where the nargout parameter has 
    /// a value other than zero (a function call with assigned output).
    /// </remarks>
    /// <param name="numArgsOut">Number of out arguments</param> 
    /// <param name="X">Input argument #1</param>
    /// <returns>Array of length varargout.Length containing the output arguments.</returns>
    /// 
    public MWArray[] Spectrum(int numArgsOut, MWArray X)
    {
      return mcr.EvaluateFunction(numArgsOut, "Spectrum", X);
    }


    /// <summary>
    /// Provides the standard 2-input interface to the Spectrum M-function.
    /// </summary>
    /// <remarks>
    /// Provides an interface to the Spectrum M-function for cases where the nargout parameter has 
    /// a value other than zero (a function call with assigned output).
    /// </remarks>
    /// <param name="numArgsOut">Number of out arguments</param> 
    /// <param name="X">Input argument #1</param>
    /// <param name="N">Input argument #2</param>
    /// <returns>Array of length varargout.Length containing the output arguments.</returns>
    /// 
    public MWArray[] Spectrum(int numArgsOut, MWArray X, MWArray N)
    {
      return mcr.EvaluateFunction(numArgsOut, "Spectrum", X, N);
    }


    /// <summary>
    /// Provides the standard 3-input interface to the Spectrum M-function.
    /// </summary>
    /// <remarks>
    /// Provides an interface to the Spectrum M-function for cases where the nargout parameter has 
    /// a value other than zero (a function call with assigned output).
    /// </remarks>
    /// <param name="numArgsOut">Number of out arguments</param> 
    /// <param name="X">Input argument #1</param>
    /// <param name="N">Input argument #2</param>
    /// <param name="Fs">Input argument #3</param>
    /// <returns>Array of length varargout.Length containing the output arguments.</returns>
    /// 
    public MWArray[] Spectrum(int numArgsOut, MWArray X, MWArray N, MWArray Fs)
    {
      return mcr.EvaluateFunction(numArgsOut, "Spectrum", X, N, Fs);
    }


    /// <summary>
    /// Provides the standard 4-input interface to the Spectrum M-function.
    /// </summary>
    /// <remarks>
    /// Provides an interface to the Spectrum M-function for cases where the nargout parameter has 
    /// a value other than zero (a function call with assigned output).
    /// </remarks>
    /// <param name="numArgsOut">Number of out arguments</param> 
    /// <param name="X">Input argument #1</param>
    /// <param name="N">Input argument #2</param>
    /// <param name="Fs">Input argument #3</param>
    /// <param name="Unit">Input argument #4</param>
    /// <returns>Array of length varargout.Length containing the output arguments.</returns>
    /// 
    public MWArray[] Spectrum(int numArgsOut, MWArray X, MWArray N, MWArray Fs, MWArray Unit)
    {
      return mcr.EvaluateFunction(numArgsOut, "Spectrum", X, N, Fs, Unit);
    }


    /// <summary>
    /// Provides an interface for the Spectrum M-function in which the input and output
    /// arguments are specified as arrays of MWArrays.
    /// </summary>
    /// <remarks>
    /// This interface is designed for calling the Spectrum M-function
    /// when the input and/or output arguments are cell arrays.
    /// </remarks>
    /// <param name="numArgsOut">Number of output arguments</param> 
    /// <param name="argsOut">Array of MWArray output arguments</param>
    /// <param name="argsIn">Array of MWArray input arguments</param>
    /// 
    public void Spectrum(int numArgsOut, ref MWArray[] argsOut, MWArray[] argsIn)
    {
      mcr.EvaluateFunction("Spectrum", numArgsOut, ref argsOut, argsIn);
    }


    /// <summary>
    /// This method will cause a MATLAB figure window to behave as a modal dialog box.
    /// The method will not return until all the figure windows associated with this
    /// component have been closed.
    /// </summary>
    /// <remarks>
    /// An example of when this method is needed is one in which the MATLAB figure window 
    /// where plots are drawn is not visible when using a Windows Forms application. 
    /// In such an application, if we didn't call WaitForFiguresToDie then all figure 
    /// windows will disappear when the application Main routine ends.
    /// </remarks>
    /// 
    public void WaitForFiguresToDie()
    {
      // Blocks the calling thread until the figure windows are closed. Because mcr is shared,
      // figures opened through any DSPClass instance count, not only those from this one.
      mcr.WaitForFiguresToDie();
    }



    #endregion Methods
    #region Class Members

    /// <summary>
    /// Static and shared by all instances, so no single instance owns it; disposing one DSPClass
    /// leaves it in place for the others. It is null when the static constructor failed or the
    /// runtime was not initialized.
    /// </summary>
    private static MWMCR mcr= null;

    /// <summary>
    /// Non-null exactly when the static start failed. It is set at most once, inside the static
    /// constructor, and never cleared.
    /// </summary>
    private static Exception ex_= null;

    /// <summary>
    /// Per instance; it tracks only this object's Dispose state, not that of the shared runtime.
    /// </summary>
    private bool disposed= false;

    #endregion Class Members

    #region IDisposable Members

    /// <summary>
    /// Frees the native resources associated with this object
    /// </summary>
    public void Dispose()
    {
      Dispose(true);
      // Called after Dispose(true), so if Dispose(true) throws, the finalizer is still left to run
      // later.
      GC.SuppressFinalize(this);
    }
    

    /// <summary>
    /// Internal dispose function
    /// </summary>
    /// <param name="disposing">
    /// True when called from Dispose, false when called from the finalizer.
    /// </param>
    protected virtual void Dispose(bool disposing)
    {
      // Makes a repeated Dispose call, or a finalizer run after an explicit Dispose, a no-op.
      if (!disposed)
      {
        disposed= true;
      }
    }

    #endregion IDisposable Members
  }
}
