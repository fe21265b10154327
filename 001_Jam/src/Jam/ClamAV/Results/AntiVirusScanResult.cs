namespace Jam.ClamAV.Results
{
	/// <summary>Class holding results of an antivirus scan.</summary>
	public class AntiVirusScanResult : IAntiVirusScanResult
	{
		/// <summary>Was the object test positive for a virus?</summary>
		public bool Infected { get; set; }

		/// <summary>What was the virus actually?</summary>
		public string VirusDefinition { get; set; }

		/// <summary>Indicate an error scanning the file.</summary>
		public bool HasError { get; set; }

		/// <summary>Description of the error.</summary>
		public string ErrorMsg { get; set; }

		///<summary>Initializes a new object.</summary>
		public AntiVirusScanResult()
			: this(false) { }

		/// <summary>Initializes a new object.</summary>
		/// <param name="pInfected">Positive virus check</param>
		public AntiVirusScanResult(bool pInfected)
			: this(pInfected, string.Empty) { }

		/// <summary>Initializes a new object.</summary>
		/// <param name="pInfected">Result of antivirus scan.</param>
		/// <param name="pVirusDef">Name of vertus.</param>
		public AntiVirusScanResult(bool pInfected, string pVirusDef)
			: this(pInfected, pVirusDef, false, string.Empty) { }

		/// <summary>Initializes a new object.</summary>
		/// <param name="pErrorMsg">Error message.</param>
		public AntiVirusScanResult(string pErrorMsg)
			: this(false, string.Empty, true, pErrorMsg) { }

		/// <summary>
		/// Every public constructor chains here, so a default result is clean, has no error, and
		/// holds empty strings, never null.
		/// </summary>
		private AntiVirusScanResult(bool pInfected, string pVirusDef, bool pHasError, string pErrorMsg)
		{
			// An error result always has Infected false, so callers must check HasError to tell a
			// failed scan from a clean one.
			Infected = pInfected;
			VirusDefinition = pVirusDef;
			HasError = pHasError;
			ErrorMsg = pErrorMsg;
		}
	}
}
