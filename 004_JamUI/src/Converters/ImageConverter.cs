/*
 * Converts a System.Drawing Bitmap into a WPF BitmapSource for image bindings, and uses an empty
 * BitmapImage whenever it cannot.
 */
using System.Drawing;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media.Imaging;

using Jam.ExtensionMethods;


namespace Jam.UI.Converters
{
    public sealed class ImageConverter : IValueConverter
    {





        #region Methods


        public object Convert(object pValue, System.Type pTargetType, object pParameter, CultureInfo pCulture)
        {

            BitmapSource lReturn;

            try
            {
                // cast the value to a Bitmap
                Bitmap lBitmapSource = pValue as Bitmap;

                // return an emppty image is value is null
                if (lBitmapSource != null)
                    lReturn = lBitmapSource.ToBitmapImage();
                else
                    lReturn = new BitmapImage();

            }
            catch (System.Exception)
            {
                // Any exception thrown during conversion is swallowed, so a failed conversion
                // shows an empty image instead of breaking the binding.
                lReturn = new BitmapImage();
            }


            return lReturn;
        }



        public object ConvertBack(object pValue, System.Type pTargetType, object pParameter, CultureInfo pCulture)
        {
            // The converter works one way only, so reverse binding throws.
            throw new System.NotImplementedException();
        }



        #endregion


    }
}
