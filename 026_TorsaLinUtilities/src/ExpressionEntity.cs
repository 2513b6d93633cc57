/*
 * A plain mutable holder for a named rule: a name, a pattern string and a condition string.
 */
namespace TorsaLin.Utilities {
    /// <summary>
    /// 值类型
    /// </summary>
    public class ExpressionEntity {
        private string _name;
        /// <summary>
        /// 类型名
        /// </summary>
        public string Name { get => _name; set => _name = value; }

        /// <summary>
        /// The pattern is stored exactly as set. Nothing here compiles or checks it.
        /// </summary>
        private string _rule;
        /// <summary>
        /// 对应的正则表达式
        /// </summary>
        public string Rule { get => _rule; set => _rule = value; }

        private string _where;
        /// <summary>
        /// 条件语句
        /// </summary>
        public string Where { get => _where; set => _where = value; }
    }
}
