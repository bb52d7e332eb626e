/*
 * Decides when to dock a review tooltip at the bottom of compare panes. It uses three values under
 * the product's current-user registry key, each named with VsInfoHelper.IDEGalleryPrefix: a show
 * flag, a comparison counter and a next-show date. Each Attach call counts one comparison. The
 * first call only schedules a date 14 to 27 days ahead. Once there have been at least 100
 * comparisons and that date has passed, a WPF tooltip inside an ElementHost is added to the pane.
 * A static dictionary tracks one host per pane. Closing the tooltip reschedules it, clicking its
 * link turns it off for good, and both remove every host.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using System.Drawing;
using Microsoft.Win32;
using System.Globalization;
using Devart.CodeCompare.Properties;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Devart.CodeCompare;

namespace Devart.CodeCompare.Vs {
	static class VsVSGTooltipHelper {
		private const string comparisonCountValueName = "ComparisonCount";
		private const string showTooltipValueName = "ShowTooltip";
		private const string dateToShowValueName = "DateToShow";

		/// <summary>
		/// A missing value gives true. An unparsable one gives false, because bool.TryParse sets
		/// the result to false when it fails.
		/// </summary>
		private static bool ShowTooltip {
			get {
				bool value = true;
				object objVal = GetValue(VsInfoHelper.IDEGalleryPrefix + showTooltipValueName);
				if (objVal != null) {
					bool.TryParse(objVal.ToString(), out value);
				}
				return value;
			}
			set {
				SetValue(VsInfoHelper.IDEGalleryPrefix + showTooltipValueName, value);
			}
		}

		/// <summary>
		/// A missing or unparsable value gives 0.
		/// </summary>
		private static int ComparisonCount {
			get {
				int value = 0;
				object objVal = GetValue(VsInfoHelper.IDEGalleryPrefix + comparisonCountValueName);
				if (objVal != null) {
					int.TryParse(objVal.ToString(), out value);
				}
				return value;
			}
			set {
				SetValue(VsInfoHelper.IDEGalleryPrefix + comparisonCountValueName, value);
			}
		}

		/// <summary>
		/// A missing or unparsable value gives DateTime.MinValue, which Attach treats as never
		/// scheduled. Only the invariant short date is stored, so the time of day is lost.
		/// </summary>
		private static DateTime DateToShow {
			get {
				DateTime value = DateTime.MinValue;
				object objVal = GetValue(VsInfoHelper.IDEGalleryPrefix + dateToShowValueName);
				if (objVal != null) {
					DateTime.TryParse(objVal.ToString(), CultureInfo.InvariantCulture, DateTimeStyles.None, out value);
				}
				return value;
			}
			set {
				SetValue(VsInfoHelper.IDEGalleryPrefix + dateToShowValueName, value.ToString("d", CultureInfo.InvariantCulture));
			}
		}

		static Dictionary<VsCompareWindowPane, ElementHost> paneToControls;
		static VsVSGTooltipHelper() {
			paneToControls = new Dictionary<VsCompareWindowPane, ElementHost>();
		}

		public static void Attach(VsCompareWindowPane pane) {
			if (pane == null)
				throw new ArgumentNullException("pane");
			// When the tooltip is turned off, comparisons are not counted either.
			if (!ShowTooltip)
				return;

			var comparisons = ComparisonCount;
			var dateToshow = DateToShow;

			try {
				// On the first run the method only schedules a date, but the finally block still
				// increments the counter.
				if (dateToshow == DateTime.MinValue) {
					DateToShow = GenerateNextDateToShow();
					return;
				}
				if (comparisons >= 100) {
					// A positive TotalDays means the stored date has passed. A pane that already
					// hosts a tooltip is not given a second one.
					if ((DateTime.Now - dateToshow).TotalDays > 0 && !string.IsNullOrEmpty(VsInfoHelper.IDEGalleryProductReviewLink) && !paneToControls.ContainsKey(pane)) {
						pane.PaneClosing += WindowPane_PaneClosing;
						var host = CreateControl();
						pane.Controls.Add(host);
						paneToControls.Add(pane, host);
					}
				}
			}
			finally {
				// Runs on every path that gets past the flag check, so the counter keeps growing
				// beyond 100.
				ComparisonCount = comparisons + 1;
			}
		}

		public static void Dispose() {
			// The keys are copied first because DisposePane removes entries from the dictionary
			// during the loop.
			foreach (var pane in new List<VsCompareWindowPane>(paneToControls.Keys)) {
				DisposePane(pane);
			}
			paneToControls.Clear();
		}

		private static DateTime GenerateNextDateToShow() {
			// Next(14) returns 0 to 13, so the interval is 14 to 27 days from now.
			var rnd = new Random((int)DateTime.Now.Ticks);
			var interval = 14 + rnd.Next(14);
			return DateTime.Now.AddDays(interval);
		}

		private static ElementHost CreateControl() {
			var wpfControl = new VSGTooltip();
			wpfControl.Closed += wpfControl_Closed;
			wpfControl.LinkClicked += wpfControl_LinkClicked;
			// Docked to the bottom of the pane and sized to the WPF control's Width and Height.
			return new ElementHost() {
				Size = new Size((int)wpfControl.Width, (int)wpfControl.Height),
				Child = wpfControl,
				Dock = System.Windows.Forms.DockStyle.Bottom
			};
		}

		private static void DisposePane(VsCompareWindowPane pane) {
			if (pane == null)
				throw new ArgumentNullException("pane");
			if (paneToControls.ContainsKey(pane)) {
				pane.PaneClosing -= WindowPane_PaneClosing;
				var host = paneToControls[pane];
				(host.Child as VSGTooltip).Closed -= wpfControl_Closed;
				host.Dispose();
				paneToControls.Remove(pane);
			}
		}

		private static void WindowPane_PaneClosing(object sender, EventArgs e) {
			var pane = sender as VsCompareWindowPane;
			if (pane != null) {
				DisposePane(pane);
			}
		}

		/// <summary>
		/// Closing the tooltip in one pane reschedules it and removes the tooltips from all panes.
		/// </summary>
		private static void wpfControl_Closed(object sender, EventArgs e) {
			DateToShow = GenerateNextDateToShow();
			Dispose();
		}

		/// <summary>
		/// Clicking the link stores ShowTooltip as false, so Attach returns at once from then on.
		/// </summary>
		private static void wpfControl_LinkClicked(object sender, EventArgs e) {
			ShowTooltip = false;
			Dispose();
		}

		/// <summary>
		/// A missing key or any error gives null, which each property getter treats as unset.
		/// </summary>
		private static object GetValue(string valueName) {
			try {
				using (var regKey = Registry.CurrentUser.OpenSubKey(ProductPaths.RegistryKey)) {
					if (regKey != null) {
						return regKey.GetValue(valueName);
					}
				}
			} catch {}
			return null;
		}
		/// <summary>
		/// OpenSubKey does not create the key, so writes are skipped silently when it is missing.
		/// </summary>
		private static void SetValue(string valueName, object value) {
			try {
				using (var regKey = Registry.CurrentUser.OpenSubKey(ProductPaths.RegistryKey, true)) {
					if (regKey != null) {
						regKey.SetValue(valueName, value);
					}
				}
			} catch {}
		}
	}
}
