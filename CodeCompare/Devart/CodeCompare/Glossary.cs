/*
 * Reads the app's captions and messages from the embedded resource Devart.CodeCompare.Glossary.
 * Each property looks up the key equal to its own name in the current UI culture, and a key
 * missing from the resource yields null.
 */
using System.Resources;

namespace Devart.CodeCompare
{
    /// <summary>
    /// Captions and messages of the app, read from its Glossary resources.
    /// </summary>
    internal static class Glossary
    {
        /// <summary>
        /// Built once when the class is first used and shared by every property, so no culture can
        /// be set per lookup.
        /// </summary>
        private static readonly ResourceManager resources = new ResourceManager("Devart.CodeCompare.Glossary", typeof(Glossary).Assembly);

        internal static string ChangeLanguage
        {
            get { return resources.GetString("ChangeLanguage"); }
        }

        internal static string CloseCurrentTab
        {
            get { return resources.GetString("CloseCurrentTab"); }
        }

        internal static string ClosingByEscPromptMessage
        {
            get { return resources.GetString("ClosingByEscPromptMessage"); }
        }

        internal static string ClosingFilesButton
        {
            get { return resources.GetString("ClosingFilesButton"); }
        }

        internal static string ClosingInstancesButton
        {
            get { return resources.GetString("ClosingInstancesButton"); }
        }

        internal static string ClosingPromptCaption
        {
            get { return resources.GetString("ClosingPromptCaption"); }
        }

        internal static string HelpButton
        {
            get { return resources.GetString("HelpButton"); }
        }
    }
}
