/*
 * Closes the current document tab under the ClosingByEsc IDE option: None disables it, Close acts
 * directly and Prompt asks the user first. Enabled runs the option check silently and also
 * requires no open context menu, no active inline editor and the main window in the foreground.
 * Execute repeats the check with prompts allowed, which may rewrite the option. It then closes the
 * active document window or, when there is none or only one tab is open, asks the IPC studio
 * module to close the current tab.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;

using Devart.Common;
using Devart.Common.IoC;
using Devart.Shell;
using Devart.Shell.Compare;
using Devart.Shell.Utils;

namespace Devart.CodeCompare.Studio
{
    /// <summary>
    /// Close Current Tab Action.
    /// </summary>
    public class CloseCurrentTabAction : IAction
    {
        /// <summary>
        /// Provides access to some interfaces.
        /// </summary>
        private readonly IocServiceProvider serviceProvider;

        /// <summary>
        /// Initializes a new instance of the CloseCurrentTabAction class.
        /// </summary>
        /// <param name="serviceProvider">IocServiceProvider.</param>
        public CloseCurrentTabAction(IocServiceProvider serviceProvider)
        {
            this.serviceProvider = serviceProvider;
        }

        /// <summary>
        /// Gets a value indicating whether the action is enabled.
        /// </summary>
        public bool Enabled
        {
            get
            {
                if (!CanExecute(false))
                {
                    return false;
                }
                // The context menu service is resolved only when registered; without it, no menu
                // counts as shown.
                var contextMenuService = serviceProvider.CanResolve(typeof(IContextMenuService)) ? serviceProvider.Resolve<IContextMenuService>() : null;
                if (contextMenuService != null && contextMenuService.IsContextMenuShown)
                {
                    return false;
                }
                if (InlineEditorAccount.IsInlineEditorActive)
                {
                    return false;
                }
                // Compares the OS foreground window with the main window, so any other window in
                // front, such as a dialog, disables the action.
                IntPtr mainWindowHandle = AppCloseListener.Instance.MainWindowHandle;
                IntPtr activeWindowHandle = UnsafeNativeMethods.GetForegroundWindow();
                return activeWindowHandle == mainWindowHandle;
            }
        }

        /// <summary>
        /// Gets action description.
        /// </summary>
        public string Description
        {
            get { return Glossary.CloseCurrentTab; }
        }

        /// <summary>
        /// Executes the action.
        /// </summary>
        /// <param name="args">Action arguments.</param>
        /// <returns>True if the action is successful.</returns>
        public bool Execute(params object[] args)
        {
            if (!CanExecute(true))
            {
                return false;
            }

            // While any mouse button is held, nothing is closed, yet true is still returned.
            if (Control.MouseButtons == MouseButtons.None)
            {
                // With no active document window or a single tab, closing goes through the IPC
                // module instead of closing a window directly.
                if (ServiceManager.Windows.ActiveDocumentWindow == null ||
                    ServiceManager.Windows.OpenedTabsCount == 1)
                {
                    RequestCurrentTabToClose();
                }
                else
                {
                    ServiceManager.Windows.ActiveDocumentWindow.Close();
                }
            }

            return true;
        }

        /// <summary>
        /// Determines whether the action can be executed.
        /// </summary>
        /// <param name="showMessagesAndChangeSettings">True if messages are shown and settings are changed.</param>
        /// <returns>True if the action can be executed, otherwise false.</returns>
        private bool CanExecute(bool showMessagesAndChangeSettings)
        {
            var options = ServiceManager.Options.GetOptionGroup(IdeOptionsNode.IDENode) as StudioOptionGroup;
            if (options == null)
            {
                return false;
            }

            var val = (ClosingByEscBehavior)options.GetValue(IdeOptionsTab.ClosingByEsc);
            if (val == ClosingByEscBehavior.None)
            {
                return false;
            }

            // Prompt mode on the last tab: unless the stored closing behavior is Hide or Close,
            // the close request is sent here, and false stops Execute from acting again.
            if (showMessagesAndChangeSettings && val == ClosingByEscBehavior.Prompt &&
                ServiceManager.Windows.OpenedTabsCount == 1)
            {
                ClosingBehavior closingBehavior = GlobalServices.OptionsStorage.GetOptions<CodeCompareOptions>().GetClosingBehavior(false);
                if (closingBehavior != ClosingBehavior.Hide &&
                    closingBehavior != ClosingBehavior.Close)
                {
                    RequestCurrentTabToClose();
                    return false;
                }
            }

            if (showMessagesAndChangeSettings && val == ClosingByEscBehavior.Prompt)
            {
                if (ServiceManager.Windows.ActiveDocumentWindow != null)
                {
                    // Yes switches the option to Close and proceeds, OK switches it to None and
                    // refuses, Cancel refuses, and any other result proceeds with the option
                    // unchanged.
                    DialogResult res = CustomMessageBox.Show(
                        Glossary.ClosingByEscPromptMessage,
                        Glossary.ClosingPromptCaption,
                        CustomMessageBoxButtons.YesNoCancelAsk,
                        Glossary.ClosingInstancesButton,
                        Glossary.ClosingFilesButton,
                        Glossary.HelpButton,
                        OnlineDocumentationHelper.CloseWindowByESCHelpUrl,
                        CustomMessageBoxButtons.YesNo,
                        MessageBoxIcon.Question);
                    if (res == DialogResult.Yes)
                    {
                        options.SetValue(IdeOptionsTab.ClosingByEsc, ClosingByEscBehavior.Close);
                    }
                    else if (res == DialogResult.OK)
                    {
                        options.SetValue(IdeOptionsTab.ClosingByEsc, ClosingByEscBehavior.None);
                        return false;
                    }
                    else if (res == DialogResult.Cancel)
                    {
                        return false;
                    }
                }
                // Without an active document window, no prompt is shown and closing proceeds.
                return true;
            }

            // None has already returned above, so this is true for Close, and for Prompt when
            // messages are not to be shown.
            return val != ClosingByEscBehavior.None;
        }

        /// <summary>
        /// Requests the current tab to close.
        /// </summary>
        private void RequestCurrentTabToClose()
        {
            IModuleManager moduleManager = ServiceManager.GetService<IModuleManager>();
            // Without a module manager, the request is silently dropped.
            if (moduleManager == null)
            {
                return;
            }

            // The module is loaded by its type GUID; if the result is not an IpcStudioModule,
            // nothing is requested.
            var ipcStudioModule = moduleManager.LoadModule(typeof(IpcStudioModule).GUID) as IpcStudioModule;
            if (ipcStudioModule != null)
            {
                ipcStudioModule.RequestCurrentTabToClose();
            }
        }
    }
}
