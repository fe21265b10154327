/*
 * Drives the static Antivirus class end to end: infected and clean in-memory buffers go through
 * HasVirus with the scanner on or off, and TestVirusScanner runs its built-in check. The second
 * test changes the shared static AdaptiveTimeOut and MaxTimeout, and sets them back to true and
 * 30000 in a finally block so that a failed assertion does not leave the other tests with a 500 ms
 * fixed wait.
 */
using System.Diagnostics;
using System.IO;
using System.Text;
using Jam.ClamAV;
using Xunit;

namespace Jam.Tests
{
    /// <summary>
    /// Antivirus with the real clamd; this machine has no on-access scanner, so a clean file
    /// waits out the deletion timeout.
    /// </summary>
    public class AntivirusTests
    {
        /// <summary>
        /// Builds a new stream for each call, so every HasVirus call reads its own buffer from
        /// position 0.
        /// </summary>
        private static MemoryStream Bytes(string pText)
        {
            return new MemoryStream(Encoding.ASCII.GetBytes(pText));
        }

        [Fact]
        public void HasVirus_WithClamAV_NamesTheVirusAndThenWaitsOnlyTheAdaptiveTimeout()
        {
            for (var i = 0; i < 3; i++)
            {
                // Each of the three calls must both flag the buffer and name the signature, not
                // only the first.
                var lResult = Antivirus.HasVirus(Bytes(Antivirus.cEicarString), true);
                Assert.True(lResult.Infected);
                Assert.Equal("Eicar-Test-Signature.UNOFFICIAL", lResult.VirusDefinition);
            }
            // Detections here take milliseconds, so the adaptive wait is far below MaxTimeout.
            Assert.InRange(Antivirus.CalculateAdaptiveTimeOut(), 0, 5000);
            var lWatch = Stopwatch.StartNew();
            // A clean buffer gets no detection, so HasVirus returns only after the wait; the 10 s
            // bound shows the short adaptive wait was used and not the 30 s MaxTimeout.
            Assert.False(Antivirus.HasVirus(Bytes("a clean text"), true).Infected);
            Assert.True(lWatch.ElapsedMilliseconds < 10000);
        }

        [Fact]
        public void HasVirus_WithoutClamAV_IsCleanAfterTheWait()
        {
            // With adaptive timing off, the wait is the fixed MaxTimeout of 500 ms, which the
            // elapsed-time check below relies on.
            Antivirus.AdaptiveTimeOut = false;
            Antivirus.MaxTimeout = 500;
            try
            {
                var lWatch = Stopwatch.StartNew();
                // With false as the second argument, even the EICAR buffer comes back clean and
                // without an error, but only after the full wait.
                var lResult = Antivirus.HasVirus(Bytes(Antivirus.cEicarString), false);
                Assert.False(lResult.Infected);
                Assert.False(lResult.HasError);
                Assert.True(lWatch.ElapsedMilliseconds >= 500);
            }
            finally
            {
                Antivirus.AdaptiveTimeOut = true;
                Antivirus.MaxTimeout = 30000;
            }
        }

        [Fact]
        public void TestVirusScanner_FindsTheEicarTestMail()
        {
            // Must report no error, and ErrorMsg is shown if it does; the test mail is found under
            // the same signature name as a direct scan.
            var lResult = Antivirus.TestVirusScanner(true);
            Assert.False(lResult.HasError, lResult.ErrorMsg);
            Assert.True(lResult.Infected);
            Assert.Equal("Eicar-Test-Signature.UNOFFICIAL", lResult.VirusDefinition);
        }
    }
}
