#region Using Directives

using System;
using System.Drawing;
using System.IO;
using System.Windows.Media.Imaging;
using Jam.ErrorReporting;

#endregion // Using Directives

namespace Jam.UI.ErrorReporting.Mock
{
    public class ErrorReportMockViewModel
        : ErrorReportViewModel
    {
        #region Constructors

        /// <summary>
        /// Builds a sample report around a test exception so the window can be shown at design time
        /// without a real failure.
        /// </summary>
        public ErrorReportMockViewModel()
            : base(ErrorReport.CreateReport(cDummySender, new TestException(@"MOCKING A TESTEXCEPTION")))
        {
            try
            {
                var lBitmapImage = new BitmapImage();
                lBitmapImage.BeginInit();
                // OnLoad reads the whole image during EndInit, so the data is available at once
                // for the conversion below.
                lBitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                lBitmapImage.UriSource = new Uri(@"pack://application:,,,/Jam.UI;component/Resources/example_screenshot.jpg");
                lBitmapImage.EndInit();

                ExceptionDetail.Screenshot = BitmapImage2Bitmap(lBitmapImage);
            }
            catch(Exception) { }
        }

        #endregion // Constructors

        #region Methods

        private static Bitmap BitmapImage2Bitmap(BitmapImage pBitmapImage)
        {
            Bitmap lBitmap;
            using (MemoryStream outStream = new MemoryStream())
            {
                BitmapEncoder lEncoder = new BmpBitmapEncoder();
                lEncoder.Frames.Add(BitmapFrame.Create(pBitmapImage));
                lEncoder.Save(outStream);
                // A Bitmap built on a stream needs that stream to stay open; copying it into a new
                // Bitmap detaches the result from the stream disposed at the end of the using
                // block, and the intermediate Bitmap is disposed after the copy.
                using (lBitmap = new Bitmap(outStream))
                    return new Bitmap(lBitmap);
            }
        }

        #endregion // Methods

        #region Fields

        private static readonly Object cDummySender = new Object();

        #endregion // Fields
    }
}
