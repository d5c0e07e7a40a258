using System.Threading;

namespace ILNumerics.Core.Segments.Scheduling {
  /// <summary>
  /// Tracks only the summed cost of the chunks that have been enqueued. The chunks themselves are
  /// not stored.
  /// </summary>
  public class SeqmentQueue {

    private long m_cost;
    /// <summary>
    /// Gets the cost of the scalar element operations contained in the queue.
    /// </summary>
    public long Cost {
      get { return m_cost; }
    }
    public void Enqueue(IChunk chunk) {
      // Interlocked.Add lets several threads enqueue concurrently without losing cost updates.
      Interlocked.Add(ref m_cost, chunk.Cost);
    }

    public IChunk Dequeue () {
      throw new System.NotImplementedException() ;
    }
  }
}
