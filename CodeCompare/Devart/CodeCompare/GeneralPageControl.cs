/*
 * An options page that edits copies of the file comparison options and the app's options through
 * checkboxes. The order of calls matters. SetOptions clones the given options, UpdateVisuals fills
 * the checkboxes from the clones, and GetOptions writes the checkboxes into the clones and then
 * assigns the clones to the caller's objects. Calling UpdateVisuals or GetOptions before
 * SetOptions throws, because the clones are still null.
 */
using System.Windows.Forms;
using Devart.FileCompare;

namespace Devart.CodeCompare
{
    /// <summary>
    /// General options page: the app's options and the general file comparison options, edited on
    /// copies until GetOptions writes them back. The Visual Studio only option can be hidden.
    /// </summary>
    public class GeneralPageControl : UserControl
    {
        /// <summary>
        /// With WrapContents off the boxes stay in one column, and AutoScroll adds a scrollbar when
        /// the page is shorter than the list.
        /// </summary>
        private readonly FlowLayoutPanel layout = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown, WrapContents = false, AutoScroll = true };
        private readonly CheckBox activateApp = new CheckBox { Text = "ActivateAppFromCmdLine", AutoSize = true };
        private readonly CheckBox cycleFocus = new CheckBox { Text = "CycleInputFocusByTab", AutoSize = true };
        private readonly CheckBox moveScrollbars = new CheckBox { Text = "MoveScrollbars", AutoSize = true };
        private readonly CheckBox structureComparison = new CheckBox { Text = "EnableStructureComparison", AutoSize = true };
        private readonly CheckBox smartCollapse = new CheckBox { Text = "SmartCollapseAfterOpening", AutoSize = true };
        private readonly CheckBox scrollSynchronization = new CheckBox { Text = "EnableScrollSynchronization", AutoSize = true };
        private readonly CheckBox preventResultChoice = new CheckBox { Text = "PreventShowResultChoiceDialog", AutoSize = true };
        /// <summary>
        /// These clones belong to the page, and the caller's objects are touched only in
        /// GetOptions.
        /// </summary>
        private FileCompareOptions fileOptions;
        private CodeCompareOptions appOptions;

        public GeneralPageControl(string name)
        {
            this.Name = name;
            // The boxes appear top to bottom in the order they are added here.
            this.layout.Controls.AddRange(new Control[] { this.activateApp, this.cycleFocus, this.moveScrollbars, this.structureComparison, this.smartCollapse, this.scrollSynchronization, this.preventResultChoice });
            this.Controls.Add(this.layout);
        }

        /// <summary>Hides the option that only Visual Studio uses (scrollbar movement).</summary>
        public bool HideVsSpecificOptions { get; set; }

        public void SetOptions(FileCompareOptions fileCompareOptions, CodeCompareOptions codeCompareOptions)
        {
            // Cloning lets the user change the checkboxes and cancel without touching the live
            // options.
            this.fileOptions = (FileCompareOptions)fileCompareOptions.Clone();
            this.appOptions = (CodeCompareOptions)codeCompareOptions.Clone();
        }

        public void GetOptions(FileCompareOptions fileCompareOptions, CodeCompareOptions codeCompareOptions)
        {
            this.fileOptions.EnableStructureComparison = this.structureComparison.Checked;
            this.fileOptions.SmartCollapseAfterOpening = this.smartCollapse.Checked;
            this.fileOptions.EnableScrollSynchronization = this.scrollSynchronization.Checked;
            this.fileOptions.PreventShowResultChoiceDialog = this.preventResultChoice.Checked;
            this.appOptions.ActivateAppFromCmdLine = this.activateApp.Checked;
            this.appOptions.CycleInputFocusByTab = this.cycleFocus.Checked;
            this.appOptions.MoveScrollbars = this.moveScrollbars.Checked;
            // Because the clones start as copies of the originals, any option that has no box
            // here, such as the font size or the closing behaviours, goes back unchanged. For the
            // app's options, Assign goes through setters that raise a change only for values that
            // differ.
            fileCompareOptions.Assign(this.fileOptions);
            codeCompareOptions.Assign(this.appOptions);
        }

        /// <summary>Shows the values of the options set by SetOptions.</summary>
        public void UpdateVisuals()
        {
            this.activateApp.Checked = this.appOptions.ActivateAppFromCmdLine;
            this.cycleFocus.Checked = this.appOptions.CycleInputFocusByTab;
            this.moveScrollbars.Checked = this.appOptions.MoveScrollbars;
            // This only hides the box. GetOptions still writes its checked state, which was set
            // from the options, so a hidden option keeps its value.
            this.moveScrollbars.Visible = !this.HideVsSpecificOptions;
            this.structureComparison.Checked = this.fileOptions.EnableStructureComparison;
            this.smartCollapse.Checked = this.fileOptions.SmartCollapseAfterOpening;
            this.scrollSynchronization.Checked = this.fileOptions.EnableScrollSynchronization;
            this.preventResultChoice.Checked = this.fileOptions.PreventShowResultChoiceDialog;
        }
    }
}
