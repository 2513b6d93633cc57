/*
 * Keeps two independent append-only lists of Type, usually through the shared instance that Create
 * builds on first use. Add and GetObject work on the first list, Add2 and GetObject2 on the
 * second. The getters return the live lists, so callers see later additions and can modify the
 * lists themselves.
 */
using System;
using System.Collections.Generic;

namespace TorsaLin.Utilities.Dictionary {
    public class LogicDic {
        private static LogicDic Instance;

        readonly IList<Type> logics;
        readonly IList<Type> logics2;
        //创建或返回逻辑字典单例
        public static LogicDic Create() {
            return Instance ?? (Instance = new LogicDic());
        }

        public LogicDic() {
            if (logics == null)
                logics = new List<Type>(10);
            if (logics2 == null)
                logics2 = new List<Type>(10);
        }

        /// <summary>
        /// Duplicates and null are appended as given.
        /// </summary>
        public void Add(Type Parase) {
            logics.Add(Parase);
        }

        public IList<Type> GetObject() {
            return logics;
        }

        public void Add2(Type Parase) {
            logics2.Add(Parase);
        }

        public IList<Type> GetObject2() {
            return logics2;
        }
    }
}
