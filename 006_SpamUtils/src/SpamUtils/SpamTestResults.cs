using System;
using System.Runtime.Serialization;
using Jam.Net;
using Jam.SpamUtils;

namespace SpamUtils
{
  ///This class holds the results for the check proc.
  [DataContract]
  public class SpamTestResults
  {
    /// <summary>
    /// Sentinel score for a message that was not scanned; -24000 is far below any ordinary score.
    /// </summary>
    private const double m_ScanErrorScore = -24000;

    private string m_scannedHeader = string.Empty;
    private string m_scannedMail = string.Empty;
    /// <summary>
    /// Starts at the error score so an unfilled result reads as a scan failure.
    /// </summary>
    private double m_score = m_ScanErrorScore;
    private string m_testHits = string.Empty;

    ///<summary>
    /// Sets itself to default values
    ///</summary>
    public SpamTestResults()
    {
      Reset();
    }

    /// <remarks>Documented by Dev03, 2008-04-20</remarks>
    [DataMember]
    public static double ScanErrorScore
    {
      get { return m_ScanErrorScore; }
    }

    ///<summary>
    /// The decoded header of the scanned message
    ///</summary>
    /// <remarks>Documented by Dev03, 2008-04-20</remarks>
    [DataMember]
    public string ScannedHeader
    {
      get { return m_scannedHeader; }
      // The stored value is the decoded form, so the getter never returns the raw encoded header.
      set { m_scannedHeader = MailHelpers.DecodeHeaderValue( value, false ); }
    }

    ///<summary>
    /// The original message with added headers and some changes to the headers
    /// that were complying the RFC standards (e.g. be removed, be added one more tabulation)
    ///</summary>
    /// <remarks>Documented by Dev03, 2008-04-20</remarks>
    [DataMember]
    public string ScannedMail
    {
      get { return m_scannedMail; }
      set { m_scannedMail = value; }
    }

    /// <remarks>Documented by Dev03, 2008-04-20</remarks>
    [DataMember]
    public double Score
    {
      get { return m_score; }
      set { m_score = value; }
    }

    /// <summary>
    /// Result from the tests done in the message
    /// </summary>
    /// <remarks>Documented by Dev03, 2008-04-20</remarks>
    [DataMember]
    public string TestHits
    {
      get { return m_testHits; }
      set
      {
        // Decodes first, then starts a new line at each "* " item marker; the leading line break
        // left by the first marker is trimmed.
        string test2 = MailHelpers.DecodeHeaderValue( value );
        test2 = test2.Replace( "* ", Environment.NewLine ).TrimStart();
        m_testHits = test2;
      }
    }

    /// <summary>
    /// This clears the object properties
    /// </summary>
    /// <remarks>Documented by Dev03, 2008-04-20</remarks>
    public void Reset()
    {
      // Restores the same defaults as the field initialisers, including the error score.
      m_score = m_ScanErrorScore;
      m_testHits = string.Empty;
      m_scannedHeader = string.Empty;
      m_scannedMail = string.Empty;
    }
  }
}
