/*
 * Declares the WCF service contract for the spam helper: process shutdown, Bayes training and
 * scanning of raw mail bytes, plus the members inherited from ITestChannel and ISpamTest.
 */
using System.ServiceModel;
using Jam.ServiceModel;
using SpamUtils;

namespace Jam.WcfSpamd
{
    [ServiceContract]
    public interface IJamSpamdHelper : ITestChannel, ISpamTest
    {
        [OperationContract]
        void ShutdownApplication();
        [OperationContract]
        bool TrainBayes(byte[] pMail, bool pIsSpam, bool pForgetBeforeTelling);
        [OperationContract]
        SpamTestResults SpamTest(byte[] pMail);
    }
}
