/*
 * A registry that maps a ushort module id to an IOperate instance, usually reached through the
 * shared instance that Create builds on first use. The constructor is public, so other instances
 * with their own maps can also exist.
 */
using System.Collections.Generic;
using TorsaLin.Utilities.DataAccess;

namespace TorsaLin.Utilities.Dictionary {
    public class DbAccessModuleDictionary {
        private static DbAccessModuleDictionary _instance;

        readonly Dictionary<ushort, IOperate> _dic;
        //返回字典实例
        public static DbAccessModuleDictionary Create() {
            return _instance ?? (_instance = new DbAccessModuleDictionary());
        }
        //构造函数
        public DbAccessModuleDictionary() {
            if (_dic == null)
                _dic = new Dictionary<ushort, IOperate>();
        }

        /// <summary>
        /// Always returns true. An existing entry under the same id is replaced.
        /// </summary>
        public bool Add(ushort moduleId, IOperate module) {
            //先清除
            if (_dic.ContainsKey(moduleId))
                _dic.Remove(moduleId);
            _dic.Add(moduleId, module);
            return true;
        }

        /// <summary>
        /// Returns true even when the id was not registered.
        /// </summary>
        public bool Remove(ushort moduleId) {
            if (_dic.ContainsKey(moduleId))
                _dic.Remove(moduleId);
            return true;
        }

        /// <summary>
        /// Returns null for an unregistered id, so callers must check before use.
        /// </summary>
        public IOperate Apply(ushort moduleId) {
            IOperate res = null;
            if (_dic.ContainsKey(moduleId))
                res = _dic[moduleId];
            return res;
        }
    }
}
