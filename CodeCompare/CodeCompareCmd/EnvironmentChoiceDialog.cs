/*
 * Shows a modal choice between opening a separate standalone window and sending the comparison to
 * one of the already running handlers found over IPC. The constructor turns each PipeIdentifier
 * into a captioned list entry from its owning process, sorts the entries and preselects one. After
 * the dialog closes with OK, callers read UseStandalone and SelectedHandler. Checking the
 * standalone option disables the list, and OK, Enter or a double-click on an item closes the
 * dialog with DialogResult.OK.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using Devart.Common;
using Devart.Common.Ipc;

namespace CodeCompareCmd
{
    public class EnvironmentChoiceDialog : Form
    {
        private IContainer components;
        private readonly string helpTopicUrl = 
      "https://www.devart.com/codecompare/environments.html#selecting-a-code-compare-environment-to-use";
        private ListBox handlerListBox;
        private Button okButton;
        private Button cancelButton;
        private RadioButton standaloneRadio;
        private RadioButton existingHandlerRadio;

        /// <summary>
        /// Handlers whose process can no longer be found are left out, so the list can hold fewer
        /// entries than foundHandlers.
        /// </summary>
        public EnvironmentChoiceDialog(
          PipeIdentifier recommendedHandler,
          ICollection<PipeIdentifier> foundHandlers)
        {
            this.InitializeComponent();
            CompareHandler compareHandler1 = (CompareHandler)null;
            List<CompareHandler> compareHandlers = new List<CompareHandler>();
            foreach (PipeIdentifier foundHandler in (IEnumerable<PipeIdentifier>)foundHandlers)
            {
                Process process;
                try
                {
                    // GetProcessById throws when no process with that id is running, for example
                    // when a handler exited after it was found; such handlers are skipped.
                    process = Process.GetProcessById(foundHandler.ProcessId);
                }
                catch
                {
                    continue;
                }
                string caption = process.MainWindowTitle;
                // Processes without a visible main window report an empty title, so the caption
                // falls back to a generic solution label or the process name.
                if (string.IsNullOrEmpty(caption))
                {
                    if (process.ProcessName.Contains("slnhost"))
                        caption = "Some Visual Studio solution";
                    else
                        caption = process.ProcessName;
                }
                // The recommended handler gets a suffix and is remembered so it can still be
                // preselected after sorting.
                bool isRecommended = foundHandler.Equals(recommendedHandler);
                if (isRecommended)
                    caption += " (preferred)";
                CompareHandler compareHandler2 = new CompareHandler(foundHandler, caption);
                if (isRecommended)
                    compareHandler1 = compareHandler2;
                compareHandlers.Add(compareHandler2);
            }
            // Sorting uses the final captions, including the suffix, compared with
            // string.CompareTo.
            compareHandlers.Sort((Comparison<CompareHandler>)((a, b) => a.Caption.CompareTo(b.Caption)));
            ListBox.ObjectCollection items = this.handlerListBox.Items;
            object[] objArray = compareHandlers.ToArray();
            items.AddRange(objArray);
            // Preselects the recommended handler if it was among the live ones, otherwise the
            // first entry; with an empty list nothing is selected.
            if (compareHandler1 != null)
            {
                this.handlerListBox.SelectedItem = (object)compareHandler1;
            }
            else
            {
                if (this.handlerListBox.Items.Count <= 0)
                    return;
                this.handlerListBox.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Casts the current selection back to its wrapper; the constructor selects an item
        /// whenever the list is not empty.
        /// </summary>
        public PipeIdentifier SelectedHandler => ((CompareHandler)this.handlerListBox.SelectedItem).PipeIdentifier;

        public bool UseStandalone => this.standaloneRadio.Checked;

        /// <summary>
        /// Asks Win32 GetWindowThreadProcessId for the id of the process that created the given
        /// window.
        /// </summary>
        private int GetProcessId(IntPtr handle)
        {
            uint lpdwProcessId = 1;
            UnsafeNativeMethods.GetWindowThreadProcessId(handle, out lpdwProcessId);
            return (int)lpdwProcessId;
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        /// <summary>
        /// The list only matters when an existing handler is chosen, so it stays disabled while the
        /// standalone option is checked.
        /// </summary>
        private void onStandaloneCheckedChange(object sender, EventArgs e) => this.handlerListBox.Enabled = !this.standaloneRadio.Checked;

        private void OpenHelpTopic(string url) => Process.Start(url);

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
                this.components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// A double-click closes with OK only when it lands on an item, because IndexFromPoint
        /// returns -1 for empty space; the title-bar help button and F1 both open the same help
        /// topic.
        /// </summary>
        private void InitializeComponent()
        {
            this.handlerListBox = new ListBox();
            this.cancelButton = new Button();
            this.okButton = new Button();
            this.standaloneRadio = new RadioButton();
            this.existingHandlerRadio = new RadioButton();
            this.SuspendLayout();
            this.handlerListBox.Anchor = AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Right;
            this.handlerListBox.FormattingEnabled = true;
            this.handlerListBox.HorizontalScrollbar = true;
            this.handlerListBox.Location = new Point(12, 59);
            this.handlerListBox.Name = "handlerListBox";
            this.handlerListBox.Size = new Size(395, 134);
            this.handlerListBox.TabIndex = 2;
            this.handlerListBox.DoubleClick += (EventHandler)((sender, e) =>
            {
                if (((ListBox)sender).IndexFromPoint(((ListBox)sender).PointToClient(Cursor.Position)) == -1)
                    return;
                this.DialogResult = DialogResult.OK;
                this.Close();
            });
            this.cancelButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.cancelButton.DialogResult = DialogResult.Cancel;
            this.cancelButton.FlatStyle = FlatStyle.System;
            this.cancelButton.Location = new Point(332, 208);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new Size(75, 23);
            this.cancelButton.TabIndex = 4;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.okButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.okButton.FlatStyle = FlatStyle.System;
            this.okButton.Location = new Point(251, 208);
            this.okButton.Name = "okButton";
            this.okButton.Size = new Size(75, 23);
            this.okButton.TabIndex = 3;
            this.okButton.Text = "OK";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new EventHandler(this.okButton_Click);
            this.standaloneRadio.AutoSize = true;
            this.standaloneRadio.FlatStyle = FlatStyle.System;
            this.standaloneRadio.Location = new Point(12, 12);
            this.standaloneRadio.Name = "standaloneRadio";
            this.standaloneRadio.Size = new Size(303, 18);
            this.standaloneRadio.TabIndex = 0;
            this.standaloneRadio.Text = "Open separate window for this and all following comparisons";
            this.standaloneRadio.UseVisualStyleBackColor = true;
            this.standaloneRadio.CheckedChanged += new EventHandler(this.onStandaloneCheckedChange);
            this.existingHandlerRadio.AutoSize = true;
            this.existingHandlerRadio.Checked = true;
            this.existingHandlerRadio.FlatStyle = FlatStyle.System;
            this.existingHandlerRadio.Location = new Point(12, 35);
            this.existingHandlerRadio.Name = "existingHandlerRadio";
            this.existingHandlerRadio.Size = new Size(199, 18);
            this.existingHandlerRadio.TabIndex = 1;
            this.existingHandlerRadio.TabStop = true;
            this.existingHandlerRadio.Text = "Perform the comparison in:";
            this.existingHandlerRadio.UseVisualStyleBackColor = true;
            this.AcceptButton = (IButtonControl)this.okButton;
            this.AutoScaleDimensions = new SizeF(96f, 96f);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.CancelButton = (IButtonControl)this.cancelButton;
            this.ClientSize = new Size(419, 243);
            this.Controls.Add((Control)this.existingHandlerRadio);
            this.Controls.Add((Control)this.standaloneRadio);
            this.Controls.Add((Control)this.okButton);
            this.Controls.Add((Control)this.cancelButton);
            this.Controls.Add((Control)this.handlerListBox);
            this.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, (byte)204);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.HelpButton = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "EnvironmentChoiceDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Choose Code Compare Environment";
            this.HelpButtonClicked += (CancelEventHandler)((a, b) => this.OpenHelpTopic(this.helpTopicUrl));
            this.HelpRequested += (HelpEventHandler)((a, b) => this.OpenHelpTopic(this.helpTopicUrl));
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Pairs a pipe with its display caption; ToString returns the caption because ListBox
        /// shows items by their string form.
        /// </summary>
        private sealed class CompareHandler
        {
            public CompareHandler(PipeIdentifier pipeIdentifier, string caption)
            {
                this.PipeIdentifier = pipeIdentifier;
                this.Caption = caption;
            }

            public PipeIdentifier PipeIdentifier { get; private set; }

            public string Caption { get; private set; }

            public override string ToString() => this.Caption;
        }
    }
}
