namespace ILNumerics.Core.Segments.Awaiter {

    public partial class CompletedAwaiter {

        private sealed partial class gv<In0T, Out0T, Sc0T, Sc1T, Sc2T, Sc3T, Sc4T> {
            /// <summary>
            /// Takes one input array and five scalars and returns one result array.
            /// </summary>
            public System.Func<ILNumerics.InArray<In0T>, Sc0T, Sc1T, Sc2T, Sc3T, Sc4T, ILNumerics.RetArray<Out0T>> work;
            public int paramsCount;
        }
    }
}
