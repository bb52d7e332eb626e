/*
 * Runs the external ctags tool over text that a subclass prepares. The subclass writes that text
 * to a temporary file through BuildCtagsParserFile and supplies language switches through
 * GetLanguageOptions. The tag output goes to a second temporary file, whose path is handed back in
 * foundBlocks for the caller to read. The executable is found relative to an install path read
 * from the 64-bit HKLM registry view.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Devart.Common;
using Microsoft.Win32;
using Devart.Shell.TextCompare;
using Devart.Shell.Compare;

namespace Devart.FileCompare
{
    internal abstract class CtagsExecutor
    {
        public void RunCtags(string[] fileText, List<BlockScope> blocks, List<int> fileTokensBlocks, out string foundBlocks)
        {
            if (fileText == null)
                throw new ArgumentNullException("fileText");
            if (blocks == null)
                throw new ArgumentNullException("blocks");
            if (fileTokensBlocks == null)
                throw new ArgumentNullException("fileTokensBlocks");

            // Both temporary files are created at once; the input file is then overwritten by
            // FileMode.Create.
            string textToParse = Path.GetTempFileName();
            foundBlocks = Path.GetTempFileName();
            using (FileStream fileStream = new FileStream(textToParse, FileMode.Create, FileAccess.Write))
            using (StreamWriter textWriter = new StreamWriter(fileStream))
            {
                BuildCtagsParserFile(textWriter, fileText, blocks, fileTokensBlocks);
            }

            // Sorting happens after the input file has been written, so BuildCtagsParserFile sees
            // the blocks in the order the caller gave them. The caller receives them sorted by
            // start line.
            blocks.Sort((b1, b2) =>
            {
                int comparisonResult = b1.StartLine.CompareTo(b2.StartLine);
                if (comparisonResult == 0)
                    comparisonResult = b2.StartLine.CompareTo(b1.StartLine);
                return comparisonResult;
            });


            string output;
            // ctags is told to use search-pattern commands, write its tags to the foundBlocks file
            // without sorting them, and read the temporary input file.
            ProcessExecutor.Execute(Path.Combine(RegistryHelper.GetHKLM64StringValue(@"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\Devart File Comparer.exe", "Path"), @"..\Common\DevartFileCompareEngine\ctags.exe"),
                string.Format(@" --excmd=pattern --fields=z -o ""{0}"" --sort=no -f - {1} ""{2}""", foundBlocks, GetLanguageOptions(), textToParse), out output);

            // Failures while deleting the input file are ignored so they cannot fail the run. The
            // foundBlocks file is deliberately left in place for the caller.
            try
            {
                File.Delete(textToParse);
            }
            catch
            {
            }
        }

        protected abstract void BuildCtagsParserFile(TextWriter textWriter, string[] fileText, List<BlockScope> blocks, List<int> fileTokensBlocks);

        protected abstract string GetLanguageOptions();
    }
}
