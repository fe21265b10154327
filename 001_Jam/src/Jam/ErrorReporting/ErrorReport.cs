using System;
using System.Drawing;

namespace Jam.ErrorReporting
{
    /// <summary>
    /// A report of an exception: who raised it, when, and its details.
    /// </summary>
    public class ErrorReport
    {
        #region Properties

        public ExceptionDetail ExceptionDetail { get; private set; }

        public object Sender { get; private set; }

        public DateTime Time { get; private set; }

        #endregion

        #region Methods

        public static ErrorReport CreateReport(object pSender, Exception pException)
        {
            return new ErrorReport { Sender = pSender, Time = DateTime.Now, ExceptionDetail = new ExceptionDetail(pException) };
        }

        #endregion
    }

    /// <summary>
    /// The exception of a report and a screenshot taken with it.
    /// </summary>
    public class ExceptionDetail
    {
        #region Constructors

        public ExceptionDetail(Exception pException)
        {
            Exception = pException;
        }

        #endregion

        #region Properties

        public Exception Exception { get; private set; }

        /// <summary>
        /// The exception's type, message and stack trace, inner exceptions included.
        /// </summary>
        public string Text
        {
            get { return Exception.ToString(); }
        }

        public Bitmap Screenshot { get; set; }

        #endregion
    }

    /// <summary>
    /// What the error report window shows.
    /// </summary>
    public class ErrorReportViewModel
    {
        #region Constructors

        public ErrorReportViewModel(ErrorReport pReport)
        {
            Report = pReport;
        }

        #endregion

        #region Properties

        public ExceptionDetail ExceptionDetail
        {
            get { return Report.ExceptionDetail; }
        }

        public ErrorReport Report { get; private set; }

        #endregion
    }
}
