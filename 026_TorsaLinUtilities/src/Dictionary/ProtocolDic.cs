/*
 * Keeps two independent append-only lists of Type behind a shared instance that Create builds on
 * first use. Add and GetObject use the first list, Add2 and GetObject2 the second. Both getters
 * return the live lists rather than copies.
 */
using System;
using System.Collections.Generic;

namespace TorsaLin.Utilities.Dictionary {
    public class ProtocolDic {
        private static ProtocolDic Instance;

        readonly List<Type> dic;
        readonly List<Type> dic2;
        //返回或创建协议字典单例
        public static ProtocolDic Create() {
            return Instance ?? (Instance = new ProtocolDic());
        }

        /// <summary>
        /// The second list starts with room for 100 entries. The first grows from the default
        /// capacity.
        /// </summary>
        public ProtocolDic() {
            if (dic == null)
                dic = new List<Type>();
            if (dic2 == null)
                dic2 = new List<Type>(100);
        }


        public void Add(Type Parase) {
            dic.Add(Parase);
        }

        public IList<Type> GetObject() {
            return dic;
        }

        public void Add2(Type Parase) {
            dic2.Add(Parase);
        }

        public IList<Type> GetObject2() {
            return dic2;
        }
    }
}
