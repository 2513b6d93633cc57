/*
 * Holds eight values (summary, current index, disk file name, tag name, last action time,
 * completion flag, file number and user flag) in slots taken from the shared Factory mapping, so
 * each get and set goes straight to the mapped bytes. The file reader/writer and the reissue
 * buffer are plain references that live only in this object.
 */
using System;
using TorsaLin.Utilities.Queue;

namespace TorsaLin.Core.TerminalSend.MappedFile
{
    /// <summary>
    /// 持久化工作状态
    /// </summary>
    public class PersistenceStatus
    {
        MString summary;
        MLong currentIndex;
        MString diskFileName;//文件名
        MString tagName;//文件名
        MDateTime lastActionTime;
        MBool isComplated;
        MInt fileNumber;
        MString userFlag;//用户标识

        FileStreamWriteRead fileReadWrite;

        /// <summary>
        /// Each instance claims new space in call order: 1544 + 8 + 1544 + 758 + 8 + 1 + 4 + 368 =
        /// 4235 bytes. The factory's offset only grows, so enough instances make it throw
        /// NotSupportedException, and reordering these calls changes where each value lives.
        /// </summary>
        public PersistenceStatus()
        {
            summary = Factory.Instance.CreateMString(512);
            currentIndex = Factory.Instance.CreateMLong();
            diskFileName = Factory.Instance.CreateMString(512);
            tagName = Factory.Instance.CreateMString(250);
            lastActionTime = Factory.Instance.CreateMDateTime();
            isComplated = Factory.Instance.CreateMBool();
            fileNumber = Factory.Instance.CreateMInt();
            userFlag = Factory.Instance.CreateMString(120);
        }


        public String Summary
        {
            get
            {
                return summary.Value;
            }
            set
            {
                summary.Value = value;
            }
        }


        /// <summary>
        /// No caching: each get returns the current mapped value, including one written elsewhere.
        /// </summary>
        public Int64 CurrentIndex
        {
            get
            {
                return currentIndex.Value;
            }
            set
            {
                currentIndex.Value = value;
            }
        }

        /// <summary>
        /// 磁盘中文件的名称
        /// </summary>
        public String DiskFileName
        {
            get
            {
                return diskFileName.Value;
            }
            set
            {
                diskFileName.Value = value;
            }
        }

        /// <summary>
        /// The slot is sized for 250 chars, so strings longer than 750 bytes of UTF-16 are cut.
        /// </summary>
        public String TagName
        {
            get
            {
                return tagName.Value;
            }
            set
            {
                tagName.Value = value;
            }
        }

        public DateTime LastActionTime
        {
            get
            {
                return lastActionTime.Value;
            }
            set
            {
                lastActionTime.Value = value;
            }
        }

        public Boolean IsComplated
        {
            get
            {
                return isComplated.Value;
            }
            set
            {
                isComplated.Value = value;
            }
        }

        internal Int32 FileNumber
        {
            get
            {
                return fileNumber.Value;
            }
            set
            {
                fileNumber.Value = value;
            }
        }

        /// <summary>
        /// 为设备记录比如表身份
        /// </summary>
        public String UserFlag
        {
            get
            {
                return userFlag.Value;
            }
            set
            {
                userFlag.Value = value;
            }
        }

        /// <summary>
        /// Not stored in the mapping, so it is lost with this object.
        /// </summary>
        public FileStreamWriteRead FileReadWrite
        {
            get
            {
                return fileReadWrite;
            }
            set
            {
                fileReadWrite = value;
            }
        }

        internal SendTagsBuffer ReissueTagBuff { get; set; }
    }
}
