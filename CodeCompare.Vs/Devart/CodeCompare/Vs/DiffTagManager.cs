using System.Drawing;
using Microsoft.VisualStudio.Text.Editor;
using Devart.Common;
namespace Devart.CodeCompare.Vs
{
    /// <summary>
    /// Class that provides access to diff tag manager.
    /// </summary>
    public static class DiffTagManager
    {
        /// <summary>
        /// Diff tag name.
        /// </summary>
        public const string TagName = "MarkerFormatDefinition/CodeCompareDiff";
        /// <summary>
        /// Diff tag background color.
        /// </summary>
        private static Color markerColor = Color.FromArgb(190, 240, 255);
        //to resolve real background color, we need to initialize the fontsandcolors in DTE.
        //but if we call "CheckInitialization()" in the constructor/static, it will cause deadlock and freeze the IDE
        private static bool isInitialized = false;
        /// <summary>
        /// Re-entrancy guard, because writing the item background can raise settings change events
        /// that lead back into UpdateColor.
        /// </summary>
        private static bool isColorUpdating = false;
        /// <summary>
        /// Updates the color for all registered items.
        /// </summary>
        /// <param name="markerColor">The marker color.</param>
        public static void UpdateColor(Color markerColor)
        {
            // The color is always stored, so a call made before initialization still takes effect
            // when the first GetDiffTagger call triggers CheckInitialization.
            DiffTagManager.markerColor = markerColor;
            if (isInitialized)
                UpdateColor();
        }
        /// <summary>
        /// Registers the diff tagger.
        /// </summary>
        /// <param name="textView">The text view.</param>
        /// <param name="tagger">The tagger.</param>
        public static void RegisterDiffTagger(ITextView textView, IDiffTagger tagger)
        {
            // Add on an existing key likely throws, so a view must be unregistered before it is
            // registered again.
            viewToTagger.Add(textView, tagger);
            // Listeners get a null sender and the view that was just registered.
            if (DiffTagerRegistered != null)
                DiffTagerRegistered(null, new ParamEventArgs<ITextView>(textView));
        }

        public static event ParamEventHandler<ITextView> DiffTagerRegistered;

        /// <summary>
        /// Unregisters the difference tagger.
        /// </summary>
        /// <param name="textView">The text view.</param>
        public static void UnregisterDiffTagger(ITextView textView)
        {
            // Removing a view that was never registered is expected to be harmless.
            viewToTagger.Remove(textView);
        }

        /// <summary>
        /// Gets the diff tagger for the specified text view.
        /// </summary>
        /// <param name="textView">The text view.</param>
        /// <returns></returns>
        public static IDiffTagger GetDiffTagger(ITextView textView)
        {
            if (textView == null)
                return null;
            // Initialization is deferred to the first lookup because doing it from static setup
            // can deadlock the IDE.
            CheckInitialization();
            // The dictionary holds views weakly, so a closed view may yield null here even if it
            // was never unregistered.
            return viewToTagger.GetValue(textView);
        }

        /// <summary>
        /// Updates the color.
        /// </summary>
        private static void UpdateColor()
        {
            // A nested call while an update is running returns at once without writing the color.
            if (isColorUpdating)
                return;
            try
            {
                isColorUpdating = true;
                VsUtils.BlendWithBackgroundColor(TagName, markerColor);
            }
            finally
            {
                isColorUpdating = false;
            }
        }

        /// <summary>
        /// Maps text views to their diff taggers.
        /// </summary>
        private static readonly WeakRefDictionary<ITextView, IDiffTagger> viewToTagger = new WeakRefDictionary<ITextView, IDiffTagger>();


        /// <summary>
        /// Checks the initialization.
        /// </summary>
        private static void CheckInitialization()
        {
            if (isInitialized)
                return;
            // The flag is set before UpdateColor, so a failing update is not retried on later
            // lookups.
            isInitialized = true;
            UpdateColor();
        }
    }
}
