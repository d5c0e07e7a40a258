using System;

namespace ILNumerics.IO.HDF5.Exceptions
{
    /// <summary>
    /// This exceptions are occuring in cacse of HDF library internal errors.
    /// </summary>
    public class HDFException : ApplicationException
    {
        /// <summary>
        /// Gets the detailed error code of the current exception.
        /// </summary>
        /// <value>The error code.</value>
        public int ErrorCode
        {
            get
            {
                return errorCode_;
            }
        }

        #region private variables
        /// <summary>
        /// Holds the native HDF5 error code; the parameterless constructor leaves it at zero, so
        /// zero does not prove that a native call succeeded.
        /// </summary>
        private int errorCode_;
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="HDFException"/> class.
        /// </summary>
        /// <param name="message"> A message describing the cause of the exception.</param>
        /// <param name="errorCode">The internal HDF5 library error code.</param>
        /// <param name="previouslyThrownException">An System.Exception instance describing an error that occured within the managed part of the HDF5.NET package.</param>
        internal HDFException(string message, int errorCode, Exception previouslyThrownException)
            : base(message, previouslyThrownException)
        {
            // The managed exception becomes InnerException, so the original stack trace survives
            // when the native failure is reported.
            errorCode_ = errorCode;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="HDFException"/> class.
        /// </summary>
        /// <param name="message"> A message describing the cause of the exception.</param>
        /// <param name="errorCode">The internal HDF5 library error code.</param>
        internal HDFException(string message, int errorCode)
            : base(message)
        {
            // No inner exception here; use this overload when the failure was found only in the
            // native library.
            errorCode_ = errorCode;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="HDFException"/> class.
        /// </summary>
        internal HDFException()
            : base()
        { }

    }
}
