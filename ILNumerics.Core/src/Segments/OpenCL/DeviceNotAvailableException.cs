/*
 * InvalidOperationException subtype whose one constructor only forwards the message.
 */
using System;

namespace ILNumerics.Core.Segments.OpenCL {
  public class DeviceNotAvailableException : System.InvalidOperationException {
    public DeviceNotAvailableException(string message)
      : base(message) { }
  }
}
