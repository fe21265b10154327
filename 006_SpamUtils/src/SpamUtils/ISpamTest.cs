using System.IO;

namespace SpamUtils
{
    /// <summary>
    /// Scanning contract implemented by SpamDTest.
    /// </summary>
    public interface ISpamTest
    {
        // this will return a mail with score and features as well as the spam headers
        SpamTestResults Scan(Stream pMail );
    }
}
