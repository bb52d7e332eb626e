/*
 * Immutable event data for a finished comparison of two files, carrying both paths and a flag per
 * side saying whether that file is temporary. The constructor sets all four values once and the
 * read-only properties expose them, so a handler sees exactly what the raiser passed in, nulls
 * included.
 */
using System;

namespace Devart.FolderCompare
{
    public class FileComparisonCompletedEventArgs : EventArgs
    {
        #region Private Fields

        private string leftPath;
        private string rightPath;
        /// <summary>
        /// Kept per side so a handler can treat the left and right files differently.
        /// </summary>
        private bool isLeftFileTemp;
        private bool isRightFileTemp;

        #endregion //Private Fields

        #region Constructors

        public FileComparisonCompletedEventArgs(string leftPath, string rightPath,
            bool isLeftFileTemp, bool isRightFileTemp)
        {
            this.leftPath = leftPath;
            this.rightPath = rightPath;
            this.isLeftFileTemp = isLeftFileTemp;
            this.isRightFileTemp = isRightFileTemp;
        }

        #endregion //Constructors

        #region Public Properties

        public string LeftPath
        {
            get
            {
                return leftPath;
            }
        }

        public string RightPath
        {
            get
            {
                return rightPath;
            }
        }

        public bool IsLeftFileTemp
        {
            get
            {
                return isLeftFileTemp;
            }
        }

        public bool IsRightFileTemp
        {
            get
            {
                return isRightFileTemp;
            }
        }

        #endregion //Public Properties
    }
}
