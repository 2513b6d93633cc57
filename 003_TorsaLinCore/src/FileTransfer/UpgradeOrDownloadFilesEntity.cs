/*
 * A mutable state holder whose properties read and write backing fields directly with no checks,
 * and whose Clone copies those fields into a new object.
 */
using System;
using System.Collections.Generic;



namespace TorsaLin.Core.FileTransfer
{
    public class UpgradeOrDownloadFilesEntity : ICloneable
    {
        private List<byte> _UpgradeFilesBytes = new List<byte>();
        /// <summary>
        /// Starts true, so a new instance reports no transfer in progress until a caller sets it
        /// false.
        /// </summary>
        private bool _UpgradeFilesIsCompleted = true;
        /// <summary>
        /// Null until assigned, so readers must check it before use, unlike the byte list, which
        /// starts empty.
        /// </summary>
        private Byte[] _CurrentBytes = null;
        private int _CurrentActionIndex = 0;
        private int _TotalActionIndex = 0;
        private int _TerminalOnLineStatus = 0;

        public UpgradeOrDownloadFilesEntity()
        {
        }

        public List<byte> UpgradeFilesBytes
        {
            // Accepts null, which replaces the initial empty list.
            set { _UpgradeFilesBytes = value; }
            get { return _UpgradeFilesBytes; }
        }

        public Byte[] CurrentBytes
        {
            set { _CurrentBytes = value; }
            get { return _CurrentBytes; }
        }

        public bool UpgradeFilesIsCompleted
        {
            set { _UpgradeFilesIsCompleted = value; }
            get { return _UpgradeFilesIsCompleted; }
        }

        public int CurrentActionIndex
        {
            set { _CurrentActionIndex = value; }
            get { return _CurrentActionIndex; }
        }

        public int TotalActionIndex
        {
            set { _TotalActionIndex = value; }
            get { return _TotalActionIndex; }
        }

        public int TerminalOnLineStatus
        {
            set { _TerminalOnLineStatus = value; }
            get { return _TerminalOnLineStatus; }
        }

        public object Clone()
        {
            // MemberwiseClone makes a shallow copy: the copy gets its own ints and bool, but
            // shares the same byte list and CurrentBytes array, so changes to their contents show
            // in both objects.
            return MemberwiseClone();
        }
    }
}
