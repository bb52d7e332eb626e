/*
 * Subclasses supply a help file path, which is looked up lazily and cached, and the action is
 * enabled only while that file exists. Execute opens CHM help and returns whether it succeeded,
 * logging failures from showing help instead of throwing them.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Devart.CodeCompare;
using Devart.Common;
using Devart.Common.IoC;
using Devart.Shell.Compare;

namespace Devart.FileCompare
{
    public abstract class HelpAction : IAction
    {
        private string _helpFilePath;

        protected abstract string GetHelpFilePath();

        protected HelpAction()
        {
        }

        protected string HelpFilePath
        {
            get
            {
                // GetHelpFilePath is called again on each access while the cached value is null or
                // empty, so a failed or empty lookup is not remembered.
                if (string.IsNullOrEmpty(_helpFilePath))
                {
                    try
                    {
                        _helpFilePath = GetHelpFilePath();
                    }
                    catch (Exception e)
                    {
                        Tracer.WriteError(e);
                    }
                }
                return _helpFilePath;
            }
        }

        public virtual bool Enabled
        {
            get
            {
                // If the lookup failed, HelpFilePath stays null and File.Exists returns false,
                // which disables the action.
                return File.Exists(HelpFilePath);
            }
        }

        public virtual string Description
        {
            get { return Resources.Str102_HelpActionDescription; }
        }

        public bool Execute(params object[] args)
        {
            if (TestUtils.TestErrorReports)
                throw new InvalidOperationException(Resources.Str105_OpenHelpTestErrMsg);

            bool executed = false;
            try
            {
                // An int first argument, as in Execute(42), opens help at that topic id. Any other
                // argument, or none, opens the default help.
                if (args.Length != 0 && args[0] is int)
                    ChmHelpProvider.ShowHelp((Control)null, (int)args[0]);
                else
                    ChmHelpProvider.ShowHelp();
                executed = true;
            }
            catch (Exception e)
            {
                Tracer.WriteError(e);
            }
            return executed;
        }
    }
}
