using System;

namespace ILNumerics.IO.HDF5.Exceptions
{
    /// <summary>
    /// Plain Exception, not ApplicationException, so a catch block written for HDFException will
    /// not catch this type.
    /// </summary>
    public class H5Exception : Exception
    {
        private Int32 m_errID; 

        public H5Exception(String msg)
            : base(msg)
        {
            // -1 means no native error id was supplied; ToString still prints it.
            m_errID = -1;
        }

        public H5Exception(String msg, Int32 error_id):base(msg)
        {
            m_errID = error_id;
        }


        /// <summary>
        /// Creates and returns a string representation of the current exception.
        /// </summary>
        /// <returns>
        /// A string representation of the current exception.
        /// </returns>
        public override string ToString()
        {
            // The error code is appended after the base text and stack trace, so it always appears
            // as the last line.
            return base.ToString()+ Environment.NewLine +
            "Error Code: " + m_errID.ToString();
        }
    } //class H5Exception
}
