using System;

namespace Jam
{
    /// <summary>
    /// An exception raised on purpose, to try the error handling.
    /// </summary>
    [Serializable]
    public class TestException : Exception
    {
        #region Constructors

        public TestException()
            : base("This is a test exception.")
        {
        }

        public TestException(string pMessage)
            : base(pMessage)
        {
        }

        protected TestException(System.Runtime.Serialization.SerializationInfo pInfo, System.Runtime.Serialization.StreamingContext pContext)
            : base(pInfo, pContext)
        {
        }

        #endregion
    }
}
