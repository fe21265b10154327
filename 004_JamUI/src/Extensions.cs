using System.ComponentModel;
using System.Reflection;
using System.Windows;
using System;
using System.Windows.Controls;
using System.IO.Packaging;
using System.Windows.Markup;
using System.Windows.Controls.Primitives;
using System.Globalization;

namespace Jam.UI
{
	/// <summary>
	/// Contains all the UI extension methods 
	/// </summary>
	public static class Extensions
	{
		/// <summary>
		/// Gets a value indicating whether this UIElement is being run inside the visual designer
		/// </summary>
		/// <param name="pElem">An element which must exist inside the visual designer</param>
		public static bool IsInDesignMode(this UIElement pElem)
		{
			// Checks both the WPF designer flag and the Windows Forms license mode, so either
			// designer is detected.
			if ((bool)DesignerProperties.IsInDesignModeProperty.GetMetadata(typeof(DependencyObject)).DefaultValue ||
				LicenseManager.UsageMode == LicenseUsageMode.Designtime)
				return true;

			return false;
		}


		private static void ZoomWebBrowser(this object pWebBrowser, int pZoom)
		{
			// Make sure the web browser isn't null
			if (pWebBrowser == null) return;

			// Reads a private field by reflection; if it is not found, zooming silently does
			// nothing.
			var fiComWebBrowser = typeof(WebBrowser).GetField("_axIWebBrowser2", BindingFlags.Instance | BindingFlags.NonPublic);

			if (fiComWebBrowser == null) return;

			var formsWebBrowser = pWebBrowser as System.Windows.Forms.WebBrowser;
			// The Windows Forms browser exposes its COM object publicly; the WPF one needs the
			// private field.
			var objComWebBrowser = formsWebBrowser != null ? formsWebBrowser.ActiveXInstance : fiComWebBrowser.GetValue(pWebBrowser);

			// Make sure the com browser isn't null
			if (objComWebBrowser == null) return;

			// Late-bound call, so no COM interop type is referenced at compile time.
			objComWebBrowser.GetType().InvokeMember("ExecWB",
													BindingFlags.InvokeMethod,
													null,
													objComWebBrowser,
													new object[]
													{
														63, 0, pZoom, IntPtr.Zero
													},
													CultureInfo.InvariantCulture);
		}



		/// <summary>
		/// Changes the zoom value in a WebBrowser
		/// </summary>
		/// <param name="pWebBrowser">The web browser to scale</param>
		/// <param name="pZoom">A double which defines the zoom</param>
		public static void Zoom(this WebBrowser pWebBrowser, double pZoom)
		{
			// Zoom is a factor, converted to a truncated percentage: 1.25 gives 125, 0.999 gives
			// 99.
			pWebBrowser.ZoomWebBrowser((int)(pZoom * 100));
		}


		public static void Zoom(this System.Windows.Forms.WebBrowser pWebBrowser, double pZoom)
		{
			pWebBrowser.ZoomWebBrowser((int)(pZoom * 100));
		}
	}
}
