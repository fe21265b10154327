using System;

namespace Jam
{
    /// <summary>
    /// Event data that carries one object.
    /// </summary>
    public class EventArgs<T> : EventArgs
    {
        public EventArgs(T pReferencedObject)
        {
            ReferencedObject = pReferencedObject;
        }

        public T ReferencedObject { get; private set; }
    }
}
