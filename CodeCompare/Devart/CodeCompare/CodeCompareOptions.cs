using Devart.Shell.Compare;

namespace Devart.CodeCompare
{
    /// <summary>
    /// The app's general options: activation from the command line, tab focus cycling, scrollbar
    /// synchronisation, the editor font size and what closing does (kept apart for the standalone
    /// app and for Visual Studio). Each setter raises a change only when the value differs.
    /// </summary>
    public class CodeCompareOptions : CompareOptionsBase
    {
        private bool activateAppFromCmdLine = true;
        private bool cycleInputFocusByTab;
        private bool moveScrollbars = true;
        private short? fontSize;
        private ClosingBehavior closingBehavior = ClosingBehavior.PromptAndDontRemember;
        private ClosingBehavior vsClosingBehavior = ClosingBehavior.PromptAndDontRemember;

        public bool ActivateAppFromCmdLine
        {
            get { return activateAppFromCmdLine; }
            set { Set(ref activateAppFromCmdLine, value); }
        }

        public bool CycleInputFocusByTab
        {
            get { return cycleInputFocusByTab; }
            set { Set(ref cycleInputFocusByTab, value); }
        }

        public bool MoveScrollbars
        {
            get { return moveScrollbars; }
            set { Set(ref moveScrollbars, value); }
        }

        /// <summary>The editor font size; null keeps the environment's size.</summary>
        public short? FontSize
        {
            get { return fontSize; }
            set
            {
                if (fontSize == value)
                    return;
                fontSize = value;
                OnOptionChanged();
            }
        }

        public ClosingBehavior GetClosingBehavior(bool isVS)
        {
            return isVS ? vsClosingBehavior : closingBehavior;
        }

        public void SetClosingBehavior(bool isVS, ClosingBehavior value)
        {
            if (isVS)
                Set(ref vsClosingBehavior, value);
            else
                Set(ref closingBehavior, value);
        }

        protected override void AssignInternal(CompareOptionsBase other)
        {
            base.AssignInternal(other);
            CodeCompareOptions options = other as CodeCompareOptions;
            if (options != null)
            {
                ActivateAppFromCmdLine = options.ActivateAppFromCmdLine;
                CycleInputFocusByTab = options.CycleInputFocusByTab;
                MoveScrollbars = options.MoveScrollbars;
                FontSize = options.FontSize;
                SetClosingBehavior(false, options.GetClosingBehavior(false));
                SetClosingBehavior(true, options.GetClosingBehavior(true));
            }
        }

        private void Set<T>(ref T field, T value)
        {
            if (Equals(field, value))
                return;
            field = value;
            OnOptionChanged();
        }
    }
}
