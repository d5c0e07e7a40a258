namespace SegmenterExample
{
    /// <summary>No array expression here: the segmenter leaves this file as it is.</summary>
    public static class Counting
    {
        public static int Triangle(int n)
        {
            return n * (n + 1) / 2;
        }
    }
}
