/*
 * Keeps a per-text-view registry of diff taggers and pushes the diff marker color into the Fonts
 * and Colors item named by TagName. Registering a tagger stores it and raises DiffTagerRegistered
 * with the view. The first GetDiffTagger call with a non-null view triggers a one-time color push.
 * Later UpdateColor calls repeat the push only after that first one has happened.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Devart.Common;
using Microsoft.VisualStudio.Text.Editor;
using Microsoft.VisualStudio.Utilities;

namespace Devart.CodeCompare.Vs
{
	public static class DiffTagManager
	{
		public const string TagName = "MarkerFormatDefinition/CodeCompareDiff";

		/// <summary>
		/// Set once by the first GetDiffTagger call with a non-null view; until then UpdateColor
		/// only stores the color.
		/// </summary>
		private static bool s_IsFontsAndColorsReadingProcessed;
		/// <summary>
		/// Reentrancy guard that skips a nested push while one is already in progress, and is reset
		/// in the finally block even if the push throws.
		/// </summary>
		private static bool s_IsFontsAndColorsReading;
		private static readonly WeakRefDictionary<ITextView, IDiffTagger> s_Taggers = new WeakRefDictionary<ITextView, IDiffTagger>();
		/// <summary>
		/// Opaque (alpha 255), so BlendWithBackgroundColor writes it as is rather than blending it
		/// with the editor background.
		/// </summary>
		private static Color s_markerColor = Color.FromArgb(190, 240, 255);
		private static ParamEventHandler<ITextView> DiffTagerRegisteredCore;
		public static event ParamEventHandler<ITextView> DiffTagerRegistered
		{
			// Lock-free add: retries the combine until no other thread has replaced the delegate
			// between the read and the swap; remove works the same way.
			add
			{
				ParamEventHandler<ITextView> d;
				ParamEventHandler<ITextView> c = DiffTagerRegisteredCore;
				do
				{
					d = c;
					ParamEventHandler<ITextView> e = (ParamEventHandler<ITextView>)Delegate.Combine(d, value);
					c = System.Threading.Interlocked.CompareExchange(ref DiffTagerRegisteredCore, e, d);
				} while (c != d);
			}
			remove
			{
				ParamEventHandler<ITextView> d;
				ParamEventHandler<ITextView> c = DiffTagerRegisteredCore;
				do
				{
					d = c;
					ParamEventHandler<ITextView> e = (ParamEventHandler<ITextView>)Delegate.Remove(d, value);
					c = System.Threading.Interlocked.CompareExchange(ref DiffTagerRegisteredCore, e, d);
				} while (c != d);
			}
		}

		public static void UpdateColor(Color markerColor)
		{
			s_markerColor = markerColor;
			if (s_IsFontsAndColorsReadingProcessed)
				InitializeInfoBarColors();
		}

		public static void RegisterDiffTagger(ITextView textView, IDiffTagger tagger)
		{
			s_Taggers.Add(textView, tagger);
			// The sender is null because the class is static; handlers get the view through the
			// event args.
			if (DiffTagerRegisteredCore != null)
				DiffTagerRegisteredCore(null, ParamEventArgs.From(textView));
		}

		public static void UnregisterDiffTagger(ITextView textView)
		{
			s_Taggers.Remove(textView);
		}

		public static IDiffTagger GetDiffTagger(ITextView textView)
		{
			if (textView == null)
				return null;

			InitializeFontsAndColorsReading();
			return s_Taggers.GetValue(textView);
		}

		private static void InitializeInfoBarColors()
		{
			if (!s_IsFontsAndColorsReading)
			{
				try
				{
					s_IsFontsAndColorsReading = true;
					VsUtils.BlendWithBackgroundColor("MarkerFormatDefinition/CodeCompareDiff", s_markerColor);
				}
				finally
				{
					s_IsFontsAndColorsReading = false;
				}
			}
		}

		private static void InitializeFontsAndColorsReading()
		{
			if (!s_IsFontsAndColorsReadingProcessed)
			{
				s_IsFontsAndColorsReadingProcessed = true;
				InitializeInfoBarColors();
			}
		}
	}
}
