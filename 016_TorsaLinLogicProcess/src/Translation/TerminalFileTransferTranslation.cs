/*
 * Converts API file transport requests (MSGSEQ 1801) into a UDP frame with AFN 0x0f that holds one
 * FileTransportEntityF1 unit. Resolve(FileTransportEntity, byte) copies block data and counters
 * for Flag 0x01, and for Flag 0x02 it also requires a FileDownload to supply the file name. Any
 * other flag yields no unit, and a warning is logged. The reply direction always throws, because
 * file replies arrive as the general response, AFN 00. A second Resolve overload maps a unit's FN
 * and Flag to a reply entity type.
 */
using System;
using TorsaLin.API.Protocols.Entitys.FileTransfer;
using TorsaLin.Utilities.Protocol;
using TorsaLin.Utilities;
using torsaLin.Logs;
using TorsaLin.Entities.UnitEntities;
namespace TorsaLin.Logic.Process.Translation
{
    /// <summary>
    /// 终端文件传输转换
    /// </summary>
    public class TerminalFileTransferTranslation : ITranslation
    {
        private static string summary = "终端状态查询转换";
        /// <summary>
        /// 将InComAPI文件实体转换为统一对象接口
        /// </summary>
        /// <param name="torsalinAPiProtocol"></param>
        /// <returns></returns>
        public BaseUdpProtocolEntity GetTerminalEntity(BaseTcpProtocolEntity torsalinAPiProtocol)
        {
            // Built before the type check, so input that is not a FileTransportEntity returns a
            // frame holding only Afn.
            BaseUdpProtocolEntity resultEntity = new BaseUdpProtocolEntity()
            {
                Afn = this.Afn
            };
            var entity = torsalinAPiProtocol as FileTransportEntity;
            if(entity != null)
            {
                resultEntity.TerminalCode = entity.TerminalCode;
                // Unlike control translation, a whole file request produces exactly one unit, or
                // none.
                var result = Resolve(entity, Afn);
                if (result != null)
                {
                    resultEntity.Units.Add(result);
                }
                else
                {
                    // Reached when Flag is neither 0x01 nor 0x02, so the frame is sent on with no
                    // units.
                    LogProvider.Create().Write(EventType.Warn, string.Format("没有找到incomAPI协议对应的转换方法MSGSEQ:{0}", entity.MSGSEQ));
                }
            }
            return resultEntity;
        }
        /// <summary>
        /// 将终端实体转换为InComAPI实体
        /// </summary>
        /// <param name="torsalinAPiProtocol"></param>
        /// <returns></returns>
        public BaseTcpProtocolEntity GetTorsaLinAPIEntity(BaseUdpProtocolEntity terminalEntity, BaseTcpProtocolEntity torsalinAPiProtocol = null)
        {
            // Always throws, because FileTransferResEntity unconditionally raises
            // NotSupportedException.
            return FileTransferResEntity(terminalEntity);
        }
        /// <summary>
        /// 文件传输回复实体
        /// </summary>
        /// <returns></returns>
        public BaseTcpProtocolEntity FileTransferResEntity(BaseUdpProtocolEntity terminalEntity)
        {
            //文件回复使用的是通用应答,不走该方法
            throw new NotSupportedException("无法直接从转换方法中生成,文件返回实体,因为文件返回使用的通用应答AFN:00");
        }
        /// <summary>
        /// 支持的AFN
        /// </summary>
        public byte Afn
        {
            get { return 0x0f; }
        }
        /// <summary>
        /// 将终端数据单元转换为MSGSEQ
        /// </summary>
        /// <param name="unitEntity"></param>
        /// <returns></returns>
        protected FileTransferResEntity Resolve(IUnitEntity unitEntity, FileTransferResEntity item)
        {
            // Only FN 0x01 is inspected. For any other FN, the caller's item is returned
            // unchanged.
            switch (unitEntity.FN)
            {
                case 0x01:
                    {
                        var fileEntity = unitEntity as FileTransportEntityF1;
                        if (fileEntity != null)
                        {
                            // Flag 0x01 replaces item with a new FileFirmwareUpgradeRes. Flag
                            // 0x02, any other flag, or a unit that is not an F1 keeps the caller's
                            // item.
                            switch (fileEntity.Flag)
                            {
                                case 0x01: item = new FileFirmwareUpgradeRes(); break;
                                case 0x02: break;
                            }
                        }
                        break;
                    }
            }
            return item;
        }
        /// <summary>
        /// 将InComAPI生成的文件传输实体转换为终端文件传输单元
        /// </summary>
        /// <param name="unitEntity"></param>
        /// <param name="afn"></param>
        /// <returns></returns>
        protected IUnitEntity Resolve(FileTransportEntity unitEntity,byte afn)
        {
            // Stays null for flags other than 0x01 and 0x02, which the caller treats as unmapped.
            FileTransportEntityF1 unit =  null;
            switch (unitEntity.Flag)
            {
                case 0x01:
                    {
                        // AFN comes from this class rather than the afn argument, and
                        // FileAttribute is fixed at 1. FileName is not copied for this flag.
                        unit = new FileTransportEntityF1()
                        {
                            AFN = this.Afn,
                            Flag = unitEntity.Flag,
                            CurrentBlockData = unitEntity.CurrentBlockData,
                            CurrentBlockLenght = unitEntity.CurrentBlockLenght,
                            FileAttribute = (byte)1,
                            FileCurrentBlock = unitEntity.FileCurrentBlock,
                            FileTotalBlock = unitEntity.FileTotalBlock
                        };break;
                    }
                case 0x02:
                    {
                        // Flag 0x02 requires the entity to be a FileDownload. Any other type makes
                        // downloadFile null, and reading its fields throws NullReferenceException.
                        var downloadFile = unitEntity as FileDownload;
                        unit = new FileTransportEntityF1()
                        {
                            AFN = this.Afn,
                            Flag = downloadFile.Flag,
                            CurrentBlockData = downloadFile.CurrentBlockData,
                            CurrentBlockLenght = downloadFile.CurrentBlockLenght,
                            FileAttribute = (byte)1,
                            FileCurrentBlock = downloadFile.FileCurrentBlock,
                            FileTotalBlock = downloadFile.FileTotalBlock,
                            FileName = downloadFile.FileName
                        };break;
                    }
            }
            return unit;
        }
        /// <summary>
        /// 硬件版本
        /// </summary>
        public int Ver
        {
            get { return 0; }
        }
        /// <summary>
        /// 功能描述
        /// </summary>
        public string Summary
        {
            get { return summary; }
        }
        /// <summary>
        /// 当前转换方法支持的MSGSEQ
        /// </summary>
        public ushort MSGSEQ
        {
            // Dispatcher key for upload-direction file transfer messages.
            get { return 1801; } 
        }
    }
}
