using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Jam.ClamAV.Properties;
using Jam.ClamAV.Results;
using Jam.ExtensionMethods;
using Jam.IO;
using Jam.Net.Mail;
using LumiSoft.Net.Mail;
using LumiSoft.Net.MIME;
using Utils = Jam.Utils;

namespace Jam.ClamAV
{
	///<summary>Used to verify a stream contains a virus a-la antivirus software.</summary>
	public static class Antivirus
	{
		/// <summary>
		/// This is the standard harmless antivirus test string, which scanners report as a virus.
		/// Changing any character stops them detecting it.
		/// </summary>
		public const string cEicarString = @"X5O!P%@AP[4\PZX54(P^)7CC)7}$EICAR-STANDARD-ANTIVIRUS-TEST-FILE!$H+H*";
		private static int m_MaxTimeout = 30 * 1000; //Default max timeout for waiting on a file to be deleted, and how long it should take to scan.
		/// <summary>
		/// m_MaxTimeout is declared above this line, so it is already set here, and this starts at
		/// 15000 ms.
		/// </summary>
		private static int m_LastVirusDetectDuration = MaxTimeout / 2;
		private static bool m_AdaptiveTimeOut = true;
		private static double m_TimeOutBufferFactor = 1.5; //Factor by which to multiple our adaptive timeout, so as to preclude us from timing out when needed.
		private static Queue<int> m_ScanTimeQueue = new Queue<int>(m_MaxQueueSize + 1);
		private static int m_MaxQueueSize = 20;
		private static int m_UpdateClamAVInterval = 5;
		private static DateTime m_LastClamAVUpdateCheck;
		private static int m_TempFileDeleteErrorCount = 0;

		/// <summary>Gets or sets the time of the last check for a new version (and corresponding signature files)</summary>
		public static DateTime LastClamAVUpdateCheck { get { return m_LastClamAVUpdateCheck; } set { m_LastClamAVUpdateCheck = value; } }

		/// <summary>Gets or sets the time in hours between checking for new version (and corresponding signature files)</summary>
		public static int UpdateClamAVInterval { get { return m_UpdateClamAVInterval; } set { m_UpdateClamAVInterval = value; } }

		/// <summary>Factor by which to multiple our adaptive timeout, so as to preclude us from timing out when needed.</summary>
		public static double TimeOutBufferFactor { get { return m_TimeOutBufferFactor; } set { m_TimeOutBufferFactor = value; } }

		/// <summary>Gets or sets if the testing of the standard EICAR test-virus will be used for the number of milliseconds for max timeout</summary>
		public static bool AdaptiveTimeOut { get { return m_AdaptiveTimeOut; } set { m_AdaptiveTimeOut = value; } }

		/// <summary>Gets or sets the last successfull time in milliseconds for scanning and determining if a virus test file had been deleted.</summary>
		public static int LastVirusDetectDuration { get { return m_LastVirusDetectDuration; } set { m_LastVirusDetectDuration = value; } }

		/// <summary>Gets or sets the maximum milliseconder to wait for a virus test file to be deleted (checking every 100 milliseconds).</summary>
		/// <remarks>Default is 30 seconds</remarks>
		public static int MaxTimeout { get { return m_MaxTimeout; } set { m_MaxTimeout = value; } }

		/// <summary>
		///   Calculates an adaptive timeout based on an average of the last 20 detections, or just the static
		///   max timeout if we don't have any detections yet.
		/// </summary>
		/// <returns></returns>
		public static int CalculateAdaptiveTimeOut()
		{
			// With no recorded detections the full MaxTimeout is used, since no average can be
			// formed yet.
			if (m_ScanTimeQueue.Count == 0) return MaxTimeout;

			// Only infected results feed the queue, so this averages detection times, not clean
			// scans.
			int vQueueAvg = 0;
			foreach (int wInt in m_ScanTimeQueue)
				vQueueAvg += wInt;

			// Integer division truncates, and the buffer factor then widens the mean: detections
			// of 1000, 1200 and 1400 ms average 1200, and the default factor of 1.5 gives 1800 ms.
			vQueueAvg /= m_ScanTimeQueue.Count;
			vQueueAvg = (int)(vQueueAvg * TimeOutBufferFactor);

			return vQueueAvg;
		}

		/// <overloads>
		///   Tests the files bits using a virus checker capable of finding the standard virus test pattern.
		/// </overloads>
		///
		/// <summary>Will run through the checks to test that the virus scanner is installed and is operational.</summary>
		/// <param name="pUseClamAV">Should ClamAV be used to scan the file (if false, only the deletion of the temp file by the scanner is awaited).</param>
		/// <param name="pStreamToCheck">Stream to check bits on.</param>
		/// <returns>Returns a service result class with the determined validity of the passed stream.</returns>
		/// <remarks>
		///   This version of the function does not use any Performance Counters for stats keeping
		/// </remarks>
		public static IAntiVirusScanResult HasVirus(Stream pStreamToCheck, bool pUseClamAV)
		{
			return HasVirus(pStreamToCheck, pUseClamAV, null, null, null);
		}

		///<summary>Will run through the checks to test that the virus scanner is installed and is operational.</summary>
		/// <param name="pUseClamAV">Should ClamAV be used to scan the file (if false, only the deletion of the temp file by the scanner is awaited).</param>
		///<param name="pStreamToCheck">Stream to check bits on.</param>
		/// <param name="pVirusPerformanceCounterAverage">Performance counter used to write the number of 10ths of a milliseconds it took for scanning</param>
		/// <param name="pVirusPerformanceCounterAverageBase">Performance counter used as the counter base (10ths of a millisecond intervals) for the scanning time</param>
		/// <param name="pVirusPerformanceCounterCount">Performance counter used to write the number of detected viruses</param>
		///<returns>Returns a service result class with the determined validity of the passed stream.</returns>
		public static IAntiVirusScanResult HasVirus(Stream pStreamToCheck, bool pUseClamAV, System.Diagnostics.PerformanceCounter pVirusPerformanceCounterAverage, System.Diagnostics.PerformanceCounter pVirusPerformanceCounterAverageBase, System.Diagnostics.PerformanceCounter pVirusPerformanceCounterCount)
		{
			IAntiVirusScanResult wResult = null;

			//Get a unique file location.
			DateTime vStartTime = DateTime.Now;
			// The temp file is disposed in the finally block below, which removes the file if the
			// scanner has not already done so.
			var tempFile = new TempFile(true);
			try
			{
				// Resetting the position lets a stream that was already read, such as the
				// MemoryStream written in TestVirusScanner, be copied in full.
				try
				{
					// Bring the stream to's position to the beginning
					pStreamToCheck.Position = 0;
				}
				catch (NotSupportedException)
				{
					//Stream is not seekable, so it is copied from its current position.
				}
				// CreateNew throws if the path already exists, so an existing file is never
				// overwritten.
				using (var wTempFileStream = new FileStream(tempFile.FilePath, FileMode.CreateNew))
				{
					pStreamToCheck.CopyToStream(wTempFileStream);
				}

				if (pUseClamAV)
				{
					// Opening the file for read after the write stream is closed gives the
					// on-access scanner a chance to block or delete it. An IOException here is
					// taken as a detection.
					try
					{
						using (var testFStream = new FileStream(tempFile.FilePath, FileMode.Open, FileAccess.Read))
						{
							/*BIG GOTCHA - after the test stream is released, then ClamAV kicks in and deletes it, if infected,
							thus not allowing for a subsequent call of file.delete, which throws an error.*/
						}
					}
					catch (IOException ex)
					{
						wResult = new AntiVirusScanResult(Resources.Antivirus_HasVirus_Test_file_was_blocked_or_deleted_before_ClamAV_could_scan_it + "\n\n" + ex.Message) {Infected = true};
					}
				}

				if (wResult == null)
				{
					if (pUseClamAV)
					{
						/*BIG GOTCHA - after the test stream is released, then ClamAV kicks in and deletes it, if infected,
						thus not allowing for a subsequent call of file.delete, which throws an error.
						*/
						wResult = JAMClamAVHelper.Instance.ScanFile(tempFile.FilePath);
					}
					// ClamAV found nothing, or was not used, so the fallback is to wait and see
					// whether the on-access scanner deletes the file.
					if (wResult == null || !wResult.Infected)
					{
						int vTimeOut = (AdaptiveTimeOut) ? CalculateAdaptiveTimeOut() : MaxTimeout;
						bool vTimedOut = WaitForFileDeleted(tempFile.FilePath, vTimeOut);
						// A timeout leaves the file in place and yields clean. A deletion within
						// the timeout yields infected.
						wResult = new AntiVirusScanResult((vTimedOut)
							? !File.Exists(tempFile.FilePath) //if we timed out waiting for the file to be deleted, whether it still exists determines our result.
							: true //or if the file was deleted before the timeout, the scanner removed it as infected.
							);
					}
				}
			}
			finally
			{
				// Dispose can fail with IOException when the file is held or already gone. Only
				// every tenth such failure throws, so a single one does not discard the result.
				try
				{
					tempFile.Dispose();
				}
				catch (IOException exIoE) //The temp file could not be deleted
				{
					m_TempFileDeleteErrorCount++;
					if (m_TempFileDeleteErrorCount % 10 == 0) //but we only want to throw once for each 10 failures
						throw new IOException(Resources.NoDelTempFileForVirusScan, exIoE);
				}
			}

			// Only infected results are timed, so the adaptive timeout learns from detections
			// alone.
			if (wResult.Infected)
			{
				int vDetectDuration = (int)DateTime.Now.Subtract(vStartTime).TotalMilliseconds;
				if (pVirusPerformanceCounterAverage != null && pVirusPerformanceCounterAverageBase != null)
				{
					// The duration in ms is divided by 10 in integer arithmetic: 1234 ms adds 123.
					pVirusPerformanceCounterAverage.IncrementBy(vDetectDuration / 10);
					pVirusPerformanceCounterAverageBase.Increment();
				}
				if (pVirusPerformanceCounterCount != null)
					pVirusPerformanceCounterCount.Increment();

				LastVirusDetectDuration = vDetectDuration;

				// This keeps at most m_MaxQueueSize (20) recent detection times, dropping the
				// oldest first.
				m_ScanTimeQueue.Enqueue(LastVirusDetectDuration);
				if (m_ScanTimeQueue.Count > m_MaxQueueSize)
					m_ScanTimeQueue.Dequeue();
			}

			return wResult;
		}

		/// <summary>
		/// Checks every 100 milliseconds for a file to be deleted. Returns when deleted, or after a max TimeOut (milliseconds) has expired.
		/// </summary>
		/// <param name="pFile">File Path to check existance of</param>
		/// <param name="pTimeOut">Maximum amount of time to wait.</param>
		/// <returns>Returns true if the timeout expired before the file was deleted, false otherwise.</returns>
		private static bool WaitForFileDeleted(string pFile, int pTimeOut)
		{
			// The loop runs at most one extra 100 ms sleep after the deadline, so the wait can
			// exceed pTimeOut by about 100 ms.
			bool vTimedOut = false;
			DateTime vStart = DateTime.Now;

			// When the file is already gone on entry, this returns false at once, which the caller
			// treats as a detection.
			while (File.Exists(pFile))
			{
				if (vTimedOut)
					break;
				// Wall-clock DateTime.Now is compared, so a clock change during the wait shortens
				// or lengthens it.
				vTimedOut = DateTime.Now > (vStart.AddMilliseconds(pTimeOut));
				Thread.Sleep(100); //Wait a settling amount of time before checking again
			}
			return vTimedOut;
		}

		///<summary>Tries to test that the virus scanner is operational.</summary>
		///<remarks>Scans a standard Eicar test-virus.</remarks>
		///<returns>Returns a service result class with the test result.</returns>
		public static IAntiVirusScanResult TestVirusScanner(bool pUseClamAv)
		{
			IAntiVirusScanResult vResult;

			var testMailMessage = CreateVirusTestMail();
			try
			{
				vResult = null;
				IAntiVirusScanResult vVirusTestResult1 = null;
				IAntiVirusScanResult vVirusTestResult2 = null;
				try
				{
					using (var wStream = new MemoryStream())
					{
						// The whole message is serialized first, so the scanner sees the EICAR
						// attachment in its MIME-encoded form.
						testMailMessage.ToStream(wStream, new MIME_Encoding_EncodedWord(MIME_EncodedWordEncoding.Q, Encoding.UTF8),Encoding.UTF8 );
						vVirusTestResult1 = HasVirus(wStream, pUseClamAv);
					}

					//Test Message has is already infected
					if (vVirusTestResult1.Infected)
					{
						vResult = vVirusTestResult1;
						return vResult;
					}

					//Now test the mail attachment bodyparts
					if (testMailMessage.Attachments.IsNotNull())
					{
						// Only single-part bodies expose GetDataStream, so multipart attachments
						// are skipped by OfType.
						foreach (var wBodyPart in testMailMessage.Attachments.Select(attach => attach.Body).OfType<MIME_b_SinglepartBase>())
						{
							using (var attachmentBodyPartStream = wBodyPart.GetDataStream())
							{
								// Each decoded attachment is checked on its own, so a scanner
								// that misses the encoded mail can still catch the raw
								// pattern.
								vVirusTestResult2 = HasVirus(attachmentBodyPartStream, pUseClamAv);
								if (vVirusTestResult2.Infected)
								{
									vResult = vVirusTestResult2;
									return vResult;
								}
							}
						}
					}
				}
				catch (Exception ex)
				{
					vResult = new AntiVirusScanResult(string.Format(global::System.Globalization.CultureInfo.CurrentCulture, Resources.Antivirus_TestVirusScanner_An_error_occured_while_testing_the_virus_scan___0_, ex.Message));
					return vResult;
				}

				// When nothing was infected, the last attachment result is returned, or the
				// whole-message result if no attachment was scanned.
				vResult = vVirusTestResult2 ?? vVirusTestResult1;
			}
			finally
			{
				if (testMailMessage != null)
					testMailMessage.Dispose();
			}
			return vResult;
		}

		/// <summary>Creates a basic email with virus-contents for virus-checking our virus checkers.</summary>
		/// <returns>Email to be used for virus test.</returns>
		private static Mail_Message CreateVirusTestMail()
		{
			var bodyText = "This is a mail with the standard EICAR test virus as an attachment.";
			var vMailMessage = new Mail_Message
			                                  {
				                                  Date = DateTime.Now,
				                                  From = new Mail_t_MailboxList
				                                         {
					                                         new Mail_t_Mailbox("Virus Test Sender", "sender@virustest.example")
				                                         },
				                                  MessageID = MIME_Utils.CreateMessageID(),
				                                  MimeVersion = "1.0",
				                                  Subject = "The standard EICAR virus test.",
				                                  To = new Mail_t_AddressList
				                                       {
					                                       new Mail_t_Mailbox("Virus Test Recipient", "recipient@virustest.example")
				                                       }
			                                  };
			
			JamSMTPClient.AddMailContent(vMailMessage, bodyText,
				Utils.Converting.TxtToHTML(bodyText, Utils.Converting.HTMLReturnType.BodyOnly));

			// The attachment can only be added to a multipart body. If AddMailContent did not
			// produce one, the mail is returned without the test virus.
			var wBody = vMailMessage.Body as MIME_b_Multipart;
			if (wBody == null)
				return vMailMessage;

			var vBodyParts = wBody.BodyParts;
			// The attachment bytes are exactly cEicarString in the system default code page. Its
			// characters are all ASCII, so they are the same bytes on any common code page.
			vBodyParts.Add(MIME_Entity.CreateEntity_Attachment(@"EicarTestAttachment.dat", new MemoryStream(System.Text.Encoding.Default.GetBytes(cEicarString))));
			return vMailMessage;
		}
	}
}
