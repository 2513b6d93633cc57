/*
 * Records the progress of one automatic command by PrimaryKey and Serial, with a status code, a
 * float Process and a double CompleteProgress.
 */
using TorsaLin.Utilities.DataAccess;

namespace TorsaLin.Entities.DataEntity
{
    /// <summary>
    /// 自动命令记录
    /// </summary>
    public class AutoCommandRecordEntity : IEntityObject
    {
        private string primaryKey;

        public string PrimaryKey
        {
            get { return primaryKey; }
            set { primaryKey = value; }
        }
        private int serial;

        public int Serial
        {
            get { return serial; }
            set { serial = value; }
        }
        private int currentStatus;

        public int CurrentStatus
        {
            get { return currentStatus; }
            set { currentStatus = value; }
        }
        /// <summary>
        /// Neither progress value has an enforced range, and the class has no constructor. A new
        /// record therefore starts with every number at zero and PrimaryKey null.
        /// </summary>
        private float process;

        public float Process
        {
            get { return process; }
            set { process = value; }
        }
        private double completeProgress;

        public double CompleteProgress
        {
            get { return completeProgress; }
            set { completeProgress = value; }
        }

    }
}
