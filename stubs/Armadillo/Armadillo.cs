// STAND-IN for the licence protection runtime (Armadillo) and its trial, which are not here. The
// licence check stays in force: this stand-in always answers that there is no licence (no user ID,
// no product key, protection not available, no key can be entered) and that there is no trial.
using System;

namespace Jam.Security
{
    /// <summary>The product's licence, as the protection runtime reports it: none here.</summary>
    public sealed class Armadillo
    {
        private static readonly Armadillo cInstance = new Armadillo();

        private Armadillo()
        {
        }

        /// <summary>Raised when a new product key was entered; never, here.</summary>
        public event EventHandler KeyChanged;

        public static Armadillo Instance
        {
            get { return cInstance; }
        }

        /// <summary>The user ID embedded in the licence: none.</summary>
        public string EmbeddedUserIDAsString()
        {
            return string.Empty;
        }

        /// <summary>Whether the protection runtime is present: it is not.</summary>
        public bool IsAvailable()
        {
            return false;
        }

        /// <summary>The product key of the licence: none.</summary>
        public string ProductKey()
        {
            return string.Empty;
        }

        /// <summary>Asks for a product key: without the runtime no key can be entered.</summary>
        public bool QuerySerialDialog()
        {
            return false;
        }
    }

    /// <summary>The trial period of the product: there is none here (Instance is null).</summary>
    public sealed class Trial
    {
        private Trial()
        {
        }

        public static Trial Instance
        {
            get { return null; }
        }

        public int DaysLeft
        {
            get { return 0; }
        }
    }
}
