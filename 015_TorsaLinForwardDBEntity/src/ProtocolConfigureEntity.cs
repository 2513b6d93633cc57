/*
 * Holds one protocol configuration row together with the in-memory data loaded for it. That data
 * is the fingerprinted mapping entries (both as a list and as a dictionary keyed by fingerprint),
 * the variable list, and the access accounts using the protocol. Every collection starts empty, so
 * a fresh instance never returns null from its getters unless a caller assigns null through a
 * setter. The mapping list and the mapping dictionary are separate collections, and filling one
 * does not fill the other, so loading code has to populate both.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace TorsaLin.Forward.DBEntity {
    /// <summary>
    /// The class represents mapping table of PROTOCOLCONFIGURE.
    /// </summary>
    /// <template>
    /// POCO trackable
    /// </template>
    public class ProtocolConfigureEntity {
        private string _protocolid;

        private string _protocolname;

        private string _protocolmode;

        private string _protocolvartablename;

        private string _varmappingtablename;

        private decimal? _serial;

        private decimal? _flag;

        private decimal? ver;

        /// <summary>
        /// 协议规约配置表md5看映射列表
        /// </summary>
        private List<VarMd5TableItemEntity> _varMd5List = new List<VarMd5TableItemEntity>();

        /// <summary>
        /// 协议变量字典列表
        /// </summary>
        private List<VarTableItemEntity> _varTableList = new List<VarTableItemEntity>();

        /// <summary>
        /// 协议下牵引的车辆和接入记录
        /// </summary>
        private List<Accessinformation> _accessionformationList = new List<Accessinformation>();

        /// <summary>
        /// 协议md5值为key的字典集合
        /// </summary>
        private ConcurrentDictionary<string, VarMd5TableItemEntity> _varMd5TableItemEntityDic = new ConcurrentDictionary<string, VarMd5TableItemEntity>();

        public string PROTOCOLID {
            get {
                return _protocolid;
            }
            set {
                _protocolid = value;
            }
        }
        public string PROTOCOLNAME {
            get {
                return _protocolname;
            }
            set {
                _protocolname = value;
            }
        }
        public string PROTOCOLMODE {
            get {
                return _protocolmode;
            }
            set {
                _protocolmode = value;
            }
        }
        public string PROTOCOLVARTABLENAME {
            get {
                return _protocolvartablename;
            }
            set {
                _protocolvartablename = value;
            }
        }
        public string VARMAPPINGTABLENAME {
            get {
                return _varmappingtablename;
            }
            set {
                _varmappingtablename = value;
            }
        }
        public decimal? SERIAL {
            get {
                return _serial;
            }
            set {
                _serial = value;
            }
        }
        public decimal? VER { set => ver = value; get => ver; }
        public decimal? FLAG {
            get {
                return _flag;
            }
            set {
                _flag = value;
            }
        }

        /// <summary>
        /// Assigning a new list replaces only the reference, and code still holding the old list
        /// keeps reading the old entries. List&lt;T&gt; is not thread-safe, unlike the
        /// ConcurrentDictionary property below, so concurrent writers need their own locking.
        /// </summary>
        public List<VarMd5TableItemEntity> VarMd5List {
            get { return _varMd5List; }
            set { _varMd5List = value; }
        }

        public List<VarTableItemEntity> VarTableList {
            get { return _varTableList; }
            set { _varTableList = value; }
        }

        /// <summary>
        /// Each Accessinformation in this list can point back to this object through its
        /// ProtocolConfigEntity property, forming a cycle. Code that walks the object graph
        /// recursively has to stop at that back-reference.
        /// </summary>
        public List<Accessinformation> AccessionformationList {
            get { return _accessionformationList; }
            set { _accessionformationList = value; }
        }
        /// <summary>
        /// 根据当前协议map映射表信息生成的byte[32]md5值和md5列表实体类的字典结构集合
        /// </summary>
        public ConcurrentDictionary<string, VarMd5TableItemEntity> VarMd5TableItemEntityDic {
            // Replacing the dictionary through the setter leaves other holders of the old instance
            // unaffected. Adding entries to the current instance is visible to every holder at
            // once.
            get { return _varMd5TableItemEntityDic; }
            set { _varMd5TableItemEntityDic = value; }
        }
    }
}
