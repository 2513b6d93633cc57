/*
 * 标记扩展指令的方法：Description 是在控制台输入的指令名（小写），Remark 是说明。
 */
using System;

namespace TorsaLin
{
    /// <summary>
    /// Only methods can carry it. ExtensionCommands.InitCmds also needs each marked method to match
    /// Action&lt;string&gt;.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class DescriptionAttribute : Attribute
    {
        public DescriptionAttribute(string description)
        {
            Description = description;
        }

        public string Description { get; private set; }

        public string Remark { get; set; }
    }
}
