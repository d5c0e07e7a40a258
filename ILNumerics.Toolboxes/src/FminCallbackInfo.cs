namespace ILNumerics.Toolboxes {
    using System;
    using ILNumerics;
    using System.Diagnostics;
    using static ILNumerics.ILMath;

    /// <summary>
    /// Represents the result of one iteration step during the minimization process. Provides 
    /// additional info for controlling the iteration.
    /// </summary>
    /// <typeparam name="T">The value type of all ILNumerics arrays.</typeparam>
    public class FminCallbackInfo<T> : IDisposable {

        /// <summary>
        /// Dispose all intermediate computation results.
        /// </summary>
        public void Dispose() {
            // Each array is disposed and then set to null, so a second Dispose call finds nothing
            // left to release.
            if (!isnull(m_xSub)) {
                m_xSub.Dispose();
                m_xSub = null;
            }
            if (!isnull(m_gradL)) {
                m_gradL.Dispose();
                m_gradL = null;
            }
            if (!isnull(m_distX)) {
                m_distX.Dispose();
                m_distX = null;
            }
            if (!isnull(m_eqConst)) {
                m_eqConst.Dispose();
                m_eqConst = null;
            }
            if (!isnull(m_IneqConst)) {
                m_IneqConst.Dispose();
                m_IneqConst = null;
            }
            if (!isnull(m_FCost)) {
                m_FCost.Dispose();
                m_FCost = null;
            }
        }
        /// <summary>
        /// Hidden from the debugger; the public properties below expose the same data.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        Array<T> m_xSub = localMember<T>();
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        Array<T> m_gradL = localMember<T>();
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        Array<T> m_distX = localMember<T>();
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        Array<T> m_eqConst = localMember<T>();
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        Array<T> m_IneqConst = localMember<T>();
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        Array<T> m_FCost = localMember<T>();

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        int m_iterNumber;

        /// <summary>
        /// The minimizer reads this value after it passes the info to the callback. Setting it to
        /// true ends the iteration with the current results.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        bool m_cancel;
        /// <summary>
        /// Gets or sets the value, indicating that the intermediate results 
        /// should be dumped immediately, which will be returned to the caller 
        /// without further iteration or convergence test.
        /// </summary>
        /// <value>
        /// <c>true</c> to cancel otherwise, <c>false</c>.
        /// </value>
        public bool Cancel {
            get { return m_cancel; }
            set { m_cancel = value; }
        }
        /// <summary>
        /// Gets the current solution approximation of the problem after the iteration step.
        /// </summary>
        /// <value>
        /// The a vector of dimension size n.
        /// </value>
        public RetArray<T> XSub { 
            get { return m_xSub; }
            // The setter is internal: only the minimizer fills these fields. .a assigns into the
            // existing member array rather than replacing the field.
            internal set { m_xSub.a = value; }
        }
        /// <summary>
        /// Gets the gradient of the objective function.
        /// </summary>
        /// <value>
        /// Calculated from the current point x.
        /// </value>
        /// <remarks>
        /// There will not be a gradient calculated if the caller does not specify it. 
        /// Then this property will return an empty array. In that case, the minimization
        /// only rely on the objective function evaluation results.
        /// </remarks>
        public RetArray<T> GradL {
            get { return m_gradL; }
            // The gradient stays empty when the caller supplies no gradient function.
            internal set { m_gradL.a = value; }
        }
        /// <summary>
        /// Gets the distance between the current solution estimate and the 
        /// active constraints.
        /// </summary>
        /// <value>
        /// The distance between the current solution estimate and the 
        /// active constraints.
        /// </value>
        public RetArray<T> DistX {
            get { return m_distX; }
            internal set { m_distX.a = value; }
        }
        /// <summary>
        /// Gets the residuals of the equality constraints.
        /// </summary>
        /// <value>
        /// The residuals of the equality constraints.
        /// </value>
        public RetArray<T> EqConst { 
            get { return m_eqConst; }
            internal set { m_eqConst.a = value; }
        }
        /// <summary>
        /// Gets the residuals of the inequality constrained problem.
        /// </summary>
        /// <value>
        /// The residuals of the inequality constraints
        /// </value>
        public RetArray<T> IneqConst {
            get { return m_IneqConst; }
            internal set { m_IneqConst.a = value; }
        }

        /// <summary>
        /// Gets the cost function values.
        /// </summary>
        /// <value>
        /// The residual result fields of the function given in the caller. 
        /// </value>
        public RetArray<T> FCost { 
            get { return m_FCost; }
            internal set { m_FCost.a = value; }
        }

        /// <summary>
        /// Gets the count of iterations done so far.
        /// </summary>
        /// <value>
        /// The iteration number.
        /// </value>
        public int IterCount {  
            get { return m_iterNumber; }
            // Set by the minimizer before each callback. Callers can only read it.
            internal set { m_iterNumber = value; }
        }

    }

}
