using System;

namespace TorsaLin.Entities.ProtocolEntity
{
    /// <summary>
    /// 保存升级状态
    /// </summary>
    [Serializable]
    public class ObvivelEcuState
    {
        /// <summary> 状态
        /// </summary>
        private byte state;
        /// <summary> 状态
        /// </summary>
        public byte State
        {
            get { return state; }
            set { state = value; }
        }

        /// <summary> 回溯指令
        /// </summary>
        private byte rollback;
        /// <summary> 回溯指令
        /// </summary>
        public byte Rollback
        {
            get { return rollback; }
            set { rollback = value; }
        }
    }
    /// <summary> Ecu根据唯一序列号生成的会话包有效性MD5校验 
    /// </summary>
    [Serializable]
    public class GarlavanEcuSessionid 
    {
        /// <summary> Ecu根据唯一序列号生成的会话包有效性MD5校验 
        /// </summary>
        private byte[] ecuUploadSessionMd5;
        /// <summary> Ecu根据唯一序列号生成的会话包有效性MD5校验 
        /// </summary>
        public byte[] EcuUploadSessionMd5
        {
            get { return ecuUploadSessionMd5; }
            set { ecuUploadSessionMd5 = value; }
        }
    }
    [Serializable]
    public class GarlavanEcuFileState
    {
        /// <summary> 属性MD5校验 
        /// </summary>
        private byte[] taskid;
        /// <summary> 属性MD5校验 
        /// </summary>
        public byte[] Taskid
        {
            get { return taskid; }
            set { taskid = value; }
        }

        /// <summary> 设置完整性配置文件状态 
        /// </summary>
        private byte keyFileIsComplete;
        /// <summary> 设置完整性配置文件状态 
        /// </summary>
        public byte KeyFileIsComplete
        {
            get { return keyFileIsComplete; }
            set { keyFileIsComplete = value; }
        }

        /// <summary> 配置文件MD5校验 
        /// </summary>
        private byte[] keyFileMd5;
        /// <summary> 配置文件MD5校验 
        /// </summary>
        public byte[] KeyFileMd5
        {
            get { return keyFileMd5; }
            set { keyFileMd5 = value; }
        }

        /// <summary> 设置安装包文件接收完成状态 
        /// </summary>
        private byte pkgFileComplete;
        /// <summary> 设置安装包文件接收完成状态 
        /// </summary>
        public byte PkgFileComplete
        {
            get { return pkgFileComplete; }
            set { pkgFileComplete = value; }
        }

        /// <summary> 安装包文件MD5校验 
        /// </summary>
        private byte[] pkgFileMd5;
        /// <summary> 安装包文件MD5校验 
        /// </summary>
        public byte[] PkgFileMd5
        {
            get { return pkgFileMd5; }
            set { pkgFileMd5 = value; }
        }

        /// <summary> 设置做完所有的升级步骤后本次的升级状态成功失败 
        /// </summary>
        private byte lastUpdateState;
        /// <summary> 设置做完所有的升级步骤后本次的升级状态成功失败 
        /// </summary>
        public byte LastUpdateState
        {
            get { return lastUpdateState; }
            set { lastUpdateState = value; }
        }
    }
}
