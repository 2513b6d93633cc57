/*
 * Sends the first block of a file to an online terminal as a file-transfer command and keeps
 * transfer state for each terminal. SendToTerminalAuto rejects blocks of 2048 bytes or more and
 * gets the terminal's FileTransferStatus through GetOrAdd. On first use it attaches the online
 * TerminalEntity, then resets the status to block 1 with the new bytes and builds a UDP protocol
 * entity carrying one FileTransportEntityF1 unit. That same protocol entity is registered with
 * TerminalCmmmandManager and pushed to TerminalSendBuffer, and the caller gets the Clone of the
 * stored status. Entries are added to the dictionary here but never removed.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using TorsaLin.DataProvider;
using TorsaLin.Entities.UnitEntities;
using TorsaLin.Utilities;
using TorsaLin.Utilities.BaseSocket;
using torsaLin.Logs;
using TorsaLin.Utilities.Protocol;
using TorsaLin.Core.TerminalSend;
using TorsaLin.Entities;
using TorsaLin.Core.Module;

namespace TorsaLin.Core.FileTransfer
{
    public class AutoFileRemotingDownOrUploadManager
    {
        /// <summary>
        /// Transfer state keyed by terminal code; every call for the same terminal shares and
        /// overwrites the one FileTransferStatus stored here.
        /// </summary>
        ConcurrentDictionary<uint, FileTransferStatus> fileStatusDictionary = new ConcurrentDictionary<uint, FileTransferStatus>();
        /// <summary>
        /// 下发或升级文件指令到终端
        /// </summary>
        /// <param name="terminalCode"></param>
        /// <param name="fileContent"></param>
        /// <param name="Flag"></param>
        /// <param name="FileTotalBlock"></param>
        /// <param name="fileNmae"></param>
        /// <returns>文件传输状态</returns>
        public UpgradeOrDownloadFilesEntity SendToTerminalAuto(uint terminalCode, byte[] fileContent, byte Flag,ushort FileTotalBlock, string fileNmae=null)
        {
            // Lengths 0 to 2047 pass; a 2048-byte block throws before any status entry is created.
            if (fileContent.Length >= 2048)
            {
                throw new ArgumentException("超过最大单次传输字节数,UDP模式下只能一次传一KB数据");
            }
            FileTransferStatus or_fileTransferStatus = GetOrAdd(terminalCode);
            if (or_fileTransferStatus != null)
            {
                // The terminal is looked up and cached only on the first send for this code; later
                // sends reuse the cached TerminalEntity and Status object.
                if (or_fileTransferStatus.Terminal == null)
                {
                    TerminalEntity terminal = OnlineTerminalManager.Instance.Find(terminalCode);
                    if (terminal == null)
                    {
                        LogProvider.Create().Write(EventType.Error, string.Format("终端{0}不在线,文件传输指令放弃", terminalCode));
                        return new UpgradeOrDownloadFilesEntity { TerminalOnLineStatus =(int) TerminalOnLineStatus.NotOnline };
                    }
                    or_fileTransferStatus.Terminal = terminal;
                    or_fileTransferStatus.Status = new UpgradeOrDownloadFilesEntity { TerminalOnLineStatus = (int)TerminalOnLineStatus.Online};
                }
                // A second lookup that runs on every call, so a terminal cached earlier but now
                // offline gets NotOnline instead of a send.
                if (OnlineTerminalManager.Instance.Find(terminalCode) != null)
                {
                    // Reset the shared status for a new transfer: CurrentActionIndex 1 matches
                    // FileCurrentBlock 1 below, and UpgradeFilesBytes is cleared first so it holds
                    // only this block.
                    or_fileTransferStatus.Terminal.IsAuto = true;
                    or_fileTransferStatus.Status.TerminalOnLineStatus = (int)TerminalOnLineStatus.Online;
                    or_fileTransferStatus.Status.TotalActionIndex = 65535;
                    or_fileTransferStatus.Status.CurrentActionIndex = 1;
                    or_fileTransferStatus.Status.UpgradeFilesBytes.Clear();
                    or_fileTransferStatus.Status.UpgradeFilesBytes.AddRange(fileContent);
                    or_fileTransferStatus.Status.CurrentBytes = fileContent;

                    // Seq comes from the cached terminal, and the same value is copied into
                    // CommandEntity.SEQ below.
                    BaseUdpProtocolEntity protocolEntity = new BaseUdpProtocolEntity
                    {
                        Afn = (byte)AFN.FILE_TRANSFER,
                        Answer = true,
                        TerminalCode =terminalCode,
                        Seq = or_fileTransferStatus.Terminal.SEQ
                    };

                    FileTransportEntityF1 entityF1 = new FileTransportEntityF1
                    {
                        AFN = (byte)AFN.FILE_TRANSFER,
                        Flag = Flag,
                        CurrentBlockData = fileContent,
                        CurrentBlockLenght = (ushort)fileContent.Length,
                        FileAttribute = (byte)1,
                        FileCurrentBlock = (ushort)1,
                        FileTotalBlock = FileTotalBlock,
                    };
                    // FileName is set only when Flag is 0x02; for any other flag it stays unset.
                    if (Flag == 0x02)
                    {
                        entityF1.FileName = fileNmae;
                    }
                    protocolEntity.Units.Add(entityF1);
                    //泛型entity 方便重新发送,不需要根据特殊的类型指令重新发送
                    CommandEntity commandEntityUp = new CommandEntity
                    {
                        SEQ = (int) protocolEntity.Seq,
                        LastSendTime = DateTime.Now,
                        ProtocolEntity = protocolEntity,
                        TerminalCode = terminalCode
                    };
                    // The command is registered before the push, so it is already held by the
                    // command manager when it is queued for sending.
                    TerminalCmmmandManager.Instance.AddCommand(terminalCode, commandEntityUp);

                    TerminalSendBuffer.Instance.Push(protocolEntity, or_fileTransferStatus.Terminal, or_fileTransferStatus.Terminal.RemoteIpEP);
                }
                else
                {
                    LogProvider.Create().Write(EventType.Error, string.Format("终端{0}不在线,文件传输指令放弃", terminalCode));
                    return new UpgradeOrDownloadFilesEntity { TerminalOnLineStatus =(int) TerminalOnLineStatus.NotOnline };
                }
                // Returns what Clone gives back rather than the stored Status object that later
                // calls keep mutating.
                return (UpgradeOrDownloadFilesEntity)or_fileTransferStatus.Status.Clone();

            }
            return null;
        }

        /// <summary>
        /// Lock-free read first; on a miss it takes the dictionary's monitor and tries TryAdd. If
        /// two threads miss for terminal 7, the first adds and returns its instance, while the
        /// second's TryAdd fails and it falls through to read the first's entry, dropping its own.
        /// </summary>
        protected FileTransferStatus GetOrAdd(uint terminalCode)
        {
            if (fileStatusDictionary.ContainsKey(terminalCode))
            {
                return fileStatusDictionary[terminalCode];
            }
            else
            {
                var newUDPTrasferStatus = new FileTransferStatus();

                bool lockTaken = false;
                ConcurrentDictionary<uint, FileTransferStatus> lockedDictionary = null;
                try
                {
                    // The dictionary is kept in lockedDictionary so the finally block exits the
                    // same object it entered, and only when lockTaken is true.
                    Monitor.Enter((lockedDictionary = fileStatusDictionary), ref lockTaken);
                    if (fileStatusDictionary.TryAdd(terminalCode, newUDPTrasferStatus))
                    {
                        return newUDPTrasferStatus;
                    }
                }
                finally
                {
                    if (lockTaken) Monitor.Exit(lockedDictionary);
                }
                return fileStatusDictionary[terminalCode];
            }
        }
        public void Command()
        {
        }
    }
}
