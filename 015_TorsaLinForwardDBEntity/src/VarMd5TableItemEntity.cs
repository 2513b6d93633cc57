/*
 * Holds one mapping string with its fingerprint code, plus a thread-safe string-to-string
 * dictionary that callers fill with per-row column values. The dictionary is created with the
 * object and has no setter, so it always refers to the same instance. MAPPING and MD5CODE are
 * plain fields, and nothing here recomputes the code when the mapping changes.
 */
using System.Collections.Concurrent;

namespace TorsaLin.Forward.DBEntity {
    /// <summary>
    /// The class represents mapping table of ProtocolConfigure all.
    /// </summary>
    /// <template>
    /// POCO trackable
    /// </template>
    public class VarMd5TableItemEntity {

        private string _mapping;

        private string _md5code;

        /// <summary>
        /// 协议规约配置表变量映射表字符串缓存动态行
        /// </summary>
        private ConcurrentDictionary<string, string> dynamicColunms = new ConcurrentDictionary<string, string>();
        public string MAPPING {
            get {
                return _mapping;
            }
            set {
                _mapping = value;
            }
        }
        public string MD5CODE {
            get {
                return _md5code;
            }
            set {
                _md5code = value;
            }
        }

        public ConcurrentDictionary<string, string> DynamicColunms {
            get { return dynamicColunms; }
        }
    }

}
