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
    private const double cScanErrorScore = -24000;

    private string m_ScannedHeader = string.Empty;
    private string m_ScannedMail = string.Empty;
    /// <summary>
    /// Starts at the error score so an unfilled result reads as a scan failure.
    /// </summary>
    private double m_Score = cScanErrorScore;
    private string m_TestHits = string.Empty;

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
      get { return cScanErrorScore; }
    }

    ///<summary>
    /// The decoded header of the scanned message
    ///</summary>
    /// <remarks>Documented by Dev03, 2008-04-20</remarks>
    [DataMember]
    public string ScannedHeader
    {
      get { return m_ScannedHeader; }
      // The stored value is the decoded form, so the getter never returns the raw encoded header.
      set { m_ScannedHeader = MailHelpers.DecodeHeaderValue( value, false ); }
    }

    ///<summary>
    /// The original message with added headers and some changes to the headers
    /// that were complying the RFC standards (e.g. be removed, be added one more tabulation)
    ///</summary>
    /// <remarks>Documented by Dev03, 2008-04-20</remarks>
    [DataMember]
    public string ScannedMail
    {
      get { return m_ScannedMail; }
      set { m_ScannedMail = value; }
    }

    /// <remarks>Documented by Dev03, 2008-04-20</remarks>
    [DataMember]
    public double Score
    {
      get { return m_Score; }
      set { m_Score = value; }
    }

    /// <summary>
    /// Result from the tests done in the message
    /// </summary>
    /// <remarks>Documented by Dev03, 2008-04-20</remarks>
    [DataMember]
    public string TestHits
    {
      get { return m_TestHits; }
      set
      {
        // Decodes first, then starts a new line at each "* " item marker; the leading line break
        // left by the first marker is trimmed.
        string lTestHits = MailHelpers.DecodeHeaderValue( value );
        lTestHits = lTestHits.Replace( "* ", Environment.NewLine ).TrimStart();
        m_TestHits = lTestHits;
      }
    }

    /// <summary>
    /// This clears the object properties
    /// </summary>
    /// <remarks>Documented by Dev03, 2008-04-20</remarks>
    public void Reset()
    {
      // Restores the same defaults as the field initialisers, including the error score.
      m_Score = cScanErrorScore;
      m_TestHits = string.Empty;
      m_ScannedHeader = string.Empty;
      m_ScannedMail = string.Empty;
    }
  }
}
