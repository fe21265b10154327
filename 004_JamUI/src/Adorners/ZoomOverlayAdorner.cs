/*
 * Draws a translucent panel over the whole adorned element, with a line of text centred on it. The
 * text is laid out into a FormattedText only in the constructor and in Update. OnRender draws that
 * stored layout, so changes made through the OverlayText, OverlayFontSize or OverlayForeground
 * setters appear only after the next Update call. Background, opacity and element size are read
 * again on every render.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
namespace Jam.UI.Adorners
{
    public class ZoomOverlayAdorner : Adorner
    {
        #region Variables

        /// <summary>
        /// Null when the adorned element is not a FrameworkElement. OnRender then draws nothing of
        /// its own, because it needs ActualWidth and ActualHeight.
        /// </summary>
        private readonly FrameworkElement m_ParentElement;

        readonly Typeface m_TypeFace = new Typeface(SystemFonts.MessageFontFamily.Source);
        
        private FormattedText m_FormattedText;
        #endregion
        #region Parameters

        ///<summary>The text to be overlaid on the adorned control</summary>
        public string OverlayText
        {
            get { return m_OverlayText; }
            set { m_OverlayText = value; }
        }
        private string m_OverlayText = string.Empty;

        ///<summary>The Font Size of the text to be overlaid</summary>
        public double OverlayFontSize
        {
            get { return m_OverlayFontSize; }
            set { m_OverlayFontSize = value; }
        }
        private double m_OverlayFontSize = SystemFonts.MessageFontSize;

        ///<summary>The brush used for the overlaid text</summary>
        public Brush OverlayForeground
        {
            get { return m_OverlayForeground; }
            set { m_OverlayForeground = value; }
        }
        private Brush m_OverlayForeground = Brushes.Black;

        ///<summary>The brush used for the overlay background</summary>
        public Brush OverlayBackground
        {
            get { return m_OverlayBackground; }
            set { m_OverlayBackground = value; }
        }
        private Brush m_OverlayBackground = Brushes.White;

        ///<summary>The amount of transparency to apply to the background overlay.</summary>
        public double OverlayOpacity
        {
            get { return m_OverlayOpacity; }
            set { m_OverlayOpacity = value; }
        }
        /// <summary>
        /// Passed to PushOpacity, so it scales both the background and the text: 0 hides them and 1
        /// makes them fully opaque.
        /// </summary>
        private double m_OverlayOpacity = 0.75;
        #endregion
        #region Constructors
        public ZoomOverlayAdorner(UIElement pAdornedElement)
            : base(pAdornedElement)
        {
            m_ParentElement = pAdornedElement as FrameworkElement;

            // Built here from the default empty text, so OnRender has a layout to measure before
            // any Update.
            ComputeFormattedText();
        }
        private void ComputeFormattedText()
        {
            m_FormattedText = new FormattedText(
                OverlayText, CultureInfo.CurrentCulture,
                FlowDirection.LeftToRight, m_TypeFace,
                OverlayFontSize, OverlayForeground);
        }
        #endregion
        protected override void OnRender(DrawingContext pDrawingContext)
        {
            if(m_ParentElement != null)
            {
                pDrawingContext.PushOpacity(OverlayOpacity);

                var rect = new Rect(
                    new Point(0, 0),
                    new Point(m_ParentElement.ActualWidth, m_ParentElement.ActualHeight));

                // The pen also uses the background brush, so the outline blends into the fill.
                pDrawingContext.DrawRectangle(
                    OverlayBackground,
                    new Pen(OverlayBackground, 1d),
                    rect);

                // Centres the text: a 200 by 100 element with 80 by 20 text gives offsets of 60
                // and 40. Text wider than the element gets a negative offset and spills past both
                // sides.
                var xOffset = (rect.Width - m_FormattedText.Width) / 2;
                var yOffset = (rect.Height - m_FormattedText.Height) / 2;

                pDrawingContext.DrawText(
                    m_FormattedText,
                    new Point(xOffset, yOffset));
            }
            base.OnRender(pDrawingContext);
        }
        /// <summary>
        /// Sets both values, then rebuilds the layout with the current foreground brush.
        /// </summary>
        public void Update(string pOverlayText, double pOverlayFontSize) 
        {
            OverlayText = pOverlayText;
            OverlayFontSize = pOverlayFontSize;
            ComputeFormattedText();
        }
    }
}
