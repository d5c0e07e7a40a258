/*
 * Lifespan entry identified by an int, reported with the Buffer item kind.
 */
using ILNumerics.Core.Logging.Events;
using System;

namespace ILNumerics.Core.Logging.Reporting
{
    public class Buffer : Lifespan<int>
    {
        public Buffer(int id) : base(id)
        {
        }

        public override ItemKinds Kind
        {
            get
            {
                return ItemKinds.Buffer;
            }
        }
    }
}
