/*
 * Each of the seven handlers clears the selection in one data grid, after optionally reporting a
 * usage event. They all follow one pattern. GA.GAMethods.sendAnalyticsCheck decides whether to
 * report. If it allows reporting, a request body is built from the shared MyGlobals settings plus
 * a label unique to that handler, then posted through the shared MyGlobals.client to the analytics
 * collect endpoint. The post is never awaited, so the grid is cleared right after the request is
 * started.
 */
#pragma warning disable 108 // new keyword hiding

using System.Net.Http;
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Forms;

using Microsoft.Win32;
namespace Project_Indexer
{
	public partial class MainWindow : Window, System.Windows.Forms.IMessageFilter
	{
		#region Clear Buttons
		/// <summary>
		/// Runs for the basemaps clear button. The label "ClearBM" is what tells this event apart
		/// from the other six in the reports.
		/// </summary>
		private void btnBMClear_Click(object sender, RoutedEventArgs e)
		{
			#region GA Call
			// The check runs on every click, so a change to the reporting setting applies from the
			// next click.
			bool sendAnalytics = GA.GAMethods.sendAnalyticsCheck();
			if(sendAnalytics)
			{
				// Report usage of this feature
				HttpContent values = GA.GAMethods.getHTTPvalue(MyGlobals.googleVersion, MyGlobals.googleTrackingID, MyGlobals.googleT, MyGlobals.googleAppStandard, MyGlobals.AppName, MyGlobals.AppVersion, "ClearBM");
				// The returned task is dropped, so the handler does not wait for a response or see
				// its outcome.
				MyGlobals.client.PostAsync(@"https://www.google-analytics.com/collect", values).ConfigureAwait(false);
			}
			#endregion

			// Only the selection is dropped; the rows stay in the grid.
			this.dgridBasemaps.UnselectAll();
		}
		/// <summary>
		/// Same steps as the basemaps handler, using the label "ClearSH" and the sheets grid.
		/// </summary>
		private void btnSHClear_Click(object sender, RoutedEventArgs e)
		{
			#region GA Call
			bool sendAnalytics = GA.GAMethods.sendAnalyticsCheck();
			if(sendAnalytics)
			{
				// Report usage of this feature
				HttpContent values = GA.GAMethods.getHTTPvalue(MyGlobals.googleVersion, MyGlobals.googleTrackingID, MyGlobals.googleT, MyGlobals.googleAppStandard, MyGlobals.AppName, MyGlobals.AppVersion, "ClearSH");
				MyGlobals.client.PostAsync(@"https://www.google-analytics.com/collect", values).ConfigureAwait(false);
			}
			#endregion

			this.dgridSheets.UnselectAll();
		}
		/// <summary>
		/// Same steps, using the label "ClearAlign" and the alignments grid.
		/// </summary>
		private void btnAlignClear_Click(object sender, RoutedEventArgs e)
		{
			#region GA Call
			bool sendAnalytics = GA.GAMethods.sendAnalyticsCheck();
			if(sendAnalytics)
			{
				// Report usage of this feature
				HttpContent values = GA.GAMethods.getHTTPvalue(MyGlobals.googleVersion, MyGlobals.googleTrackingID, MyGlobals.googleT, MyGlobals.googleAppStandard, MyGlobals.AppName, MyGlobals.AppVersion, "ClearAlign");
				MyGlobals.client.PostAsync(@"https://www.google-analytics.com/collect", values).ConfigureAwait(false);
			}
			#endregion

			this.dgridAlignments.UnselectAll();
		}
		/// <summary>
		/// Same steps, using the label "ClearSurf" and the surfaces grid.
		/// </summary>
		private void btnSurfClear_Click(object sender, RoutedEventArgs e)
		{
			#region GA Call
			bool sendAnalytics = GA.GAMethods.sendAnalyticsCheck();
			if(sendAnalytics)
			{
				// Report usage of this feature
				HttpContent values = GA.GAMethods.getHTTPvalue(MyGlobals.googleVersion, MyGlobals.googleTrackingID, MyGlobals.googleT, MyGlobals.googleAppStandard, MyGlobals.AppName, MyGlobals.AppVersion, "ClearSurf");
				MyGlobals.client.PostAsync(@"https://www.google-analytics.com/collect", values).ConfigureAwait(false);
			}
			#endregion

			this.dgridSurfaces.UnselectAll();
		}
		/// <summary>
		/// Same steps, using the label "ClearInfo" and the info grid.
		/// </summary>
		private void btnInfoClear_Click(object sender, RoutedEventArgs e)
		{
			#region GA Call
			bool sendAnalytics = GA.GAMethods.sendAnalyticsCheck();
			if(sendAnalytics)
			{
				// Report usage of this feature
				HttpContent values = GA.GAMethods.getHTTPvalue(MyGlobals.googleVersion, MyGlobals.googleTrackingID, MyGlobals.googleT, MyGlobals.googleAppStandard, MyGlobals.AppName, MyGlobals.AppVersion, "ClearInfo");
				MyGlobals.client.PostAsync(@"https://www.google-analytics.com/collect", values).ConfigureAwait(false);
			}
			#endregion

			this.dgridInfo.UnselectAll();
		}
		/// <summary>
		/// Same steps, using the label "ClearSurvey" and the survey grid.
		/// </summary>
		private void btnSurveyClear_Click(object sender, RoutedEventArgs e)
		{
			#region GA Call
			bool sendAnalytics = GA.GAMethods.sendAnalyticsCheck();
			if(sendAnalytics)
			{
				// Report usage of this feature
				HttpContent values = GA.GAMethods.getHTTPvalue(MyGlobals.googleVersion, MyGlobals.googleTrackingID, MyGlobals.googleT, MyGlobals.googleAppStandard, MyGlobals.AppName, MyGlobals.AppVersion, "ClearSurvey");
				MyGlobals.client.PostAsync(@"https://www.google-analytics.com/collect", values).ConfigureAwait(false);
			}
			#endregion

			this.dgridSurvey.UnselectAll();
		}
		/// <summary>
		/// Same steps, using the label "ClearModel" and the models grid.
		/// </summary>
		private void btnModelClear_Click(object sender, RoutedEventArgs e)
		{
			#region GA Call
			bool sendAnalytics = GA.GAMethods.sendAnalyticsCheck();
			if(sendAnalytics)
			{
				// Report usage of this feature
				HttpContent values = GA.GAMethods.getHTTPvalue(MyGlobals.googleVersion, MyGlobals.googleTrackingID, MyGlobals.googleT, MyGlobals.googleAppStandard, MyGlobals.AppName, MyGlobals.AppVersion, "ClearModel");
				MyGlobals.client.PostAsync(@"https://www.google-analytics.com/collect", values).ConfigureAwait(false);
			}
			#endregion

			// Reached whether or not reporting ran, so the clear never depends on the analytics
			// check.
			this.dgridModels.UnselectAll();
		}
		#endregion Clear Buttons
	}
}
