/*
 * Describes one command addressed to a vehicle. It holds the target Vinno, the AFN and FN codes, a
 * command type, name and serial, a parameter string, an optional file with its bytes, source and
 * destination version strings and a creation time. It is a plain record with no logic beyond the
 * defaults set in the constructor. PrimaryKey and Serial have the same names and types as in
 * AutoCommandRecordEntity.
 */
using TorsaLin.Utilities.DataAccess;
using TorsaLin.Utilities.Protocol;
using System;
namespace TorsaLin.Entities.DataEntity
{
    public class AutoCommandEntity : IEntityObject
    {


        /// <summary>
        /// Parameters and FileName start as empty strings, so readers can use them without a null
        /// check. FileContent is set to null explicitly, so a command carries no file bytes until
        /// they are assigned.
        /// </summary>
        public AutoCommandEntity()
        {
            this.Parameters = string.Empty;
            this.FileName = string.Empty;
            this.FileContent = null;
        }

        private string vinno;

        public string Vinno
        {
            get { return vinno; }
            set { vinno = value; }
        }
        private byte aFN;

        public byte AFN
        {
            get { return aFN; }
            set { aFN = value; }
        }
        private TorsaLin.Utilities.Protocol.Fn fN;

        public TorsaLin.Utilities.Protocol.Fn FN
        {
            get { return fN; }
            set { fN = value; }
        }
        private string suffix;

        public string Suffix
        {
            get { return suffix; }
            set { suffix = value; }
        }
        private string primaryKey;

        public string PrimaryKey
        {
            get { return primaryKey; }
            set { primaryKey = value; }
        }
        private string operationName;

        public string OperationName
        {
            get { return operationName; }
            set { operationName = value; }
        }

        private int commandType;

        public int CommandType
        {
            get { return commandType; }
            set { commandType = value; }
        }
        private string commandName;

        public string CommandName
        {
            get { return commandName; }
            set { commandName = value; }
        }
        private int serial;

        public int Serial
        {
            get { return serial; }
            set { serial = value; }
        }
        private string parameters;

        public string Parameters
        {
            get { return parameters; }
            set { parameters = value; }
        }

        private string fileName;

        public string FileName
        {
            get { return fileName; }
            set { fileName = value; }
        }

        private bool isSettingDefault;

        public bool IsSettingDefault
        {
            get { return isSettingDefault; }
            set { isSettingDefault = value; }
        }
        /// <summary>
        /// Holds the raw bytes of the file named by FileName. The property stores and returns the
        /// same array reference, so a change made through either side is seen by the other.
        /// </summary>
        private byte[] fileContent;

        public byte[] FileContent
        {
            get { return fileContent; }
            set { fileContent = value; }
        }
        private string srcVersion;

        public string SrcVersion
        {
            get { return srcVersion; }
            set { srcVersion = value; }
        }
        private string dstVersion;

        public string DstVersion
        {
            get { return dstVersion; }
            set { dstVersion = value; }
        }
        /// <summary>
        /// Stays DateTime.MinValue unless assigned, because the constructor does not set it.
        /// </summary>
        private System.DateTime createTime;

        public System.DateTime CreateTime
        {
            get { return createTime; }
            set { createTime = value; }
        }
    }
}
