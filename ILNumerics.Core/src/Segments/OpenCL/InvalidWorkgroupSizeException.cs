/*
 * ArgumentException subtype whose one constructor only forwards the message to its base.
 */
using System;

namespace ILNumerics.Core.Segments.OpenCL {
  public class InvalidWorkgroupSizeException : System.ArgumentException {
    public InvalidWorkgroupSizeException (string msg) : base (msg){}
  }
}
