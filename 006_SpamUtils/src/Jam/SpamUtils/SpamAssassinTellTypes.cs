using System;

namespace Jam.SpamUtils
{
  /// <summary>
  /// Flags enum: values combine bitwise, and Both equals 3.
  /// </summary>
  [Flags]
  public enum Locations
  {
    None = 0x0,
    Local = 0x1,
    Remote = 0x2,
    Both = Local | Remote,
  }

  ///<summary>
  /// Classification of a message
  /// </summary>
  public enum MessageClass
  {
    /// <summary>
    /// Member names are lower case; ToString yields "spam" and "ham".
    /// </summary>
    spam,
    ham
  }

  /// <summary>
  /// Each member has an explicit number, so reordering members does not change stored or passed
  /// integer values.
  /// </summary>
  public enum TellAction
  {
    /// <summary>
    /// Learn message is spam 
    /// </summary>
    LearnMessageAsSpam = 0,
    /// <summary>
    /// Learn message is ham (i.e. not spam) 
    /// </summary>
    LearnMessageAsHam = 1,
    /// <summary>
    /// This will forget a message whether it is spam or ham from Bayesian learning
    /// </summary>
    ForgetLearnedMessage = 2,
    /// <summary>
    /// Report message as spam (SpamAssassin will report the message to its website)
    /// </summary>
    ReportSpamMessage = 3,
    /// <summary>
    /// Revoke/Report message as ham (SpamAssassin will tell its site)
    /// </summary>
    RevokeHamMessage = 4,
    /// <summary>
    /// Report message as spam (SpamAssassin will report the message to its website)
    /// </summary>
    ReportSpamMessageWithoutBayes = 5,
    /// <summary>
    /// Revoke/Report message as ham (SpamAssassin will tell its site)
    /// </summary>
    RevokeHamMessageWithoutBayes = 6
  }
}
