/*
 * 硬件信息：CPUID 为处理器标识（与 WMI Win32_Processor.ProcessorId 同形：CPUID(1) 的 EDX、EAX 十六进制）。
 * Windows 上读 WMI；Mono 没有实现 WMI，Linux 上由 /proc/cpuinfo 的 flags、cpu family、model、stepping 算出同样的值。
 */
using System;
using System.IO;
using System.Linq;
using System.Management;

namespace TorsaLin.Utilities
{
    public static class HardwareInfo
    {
        /// <summary>
        /// Cached result, where null means not read yet. Concurrent first reads may each compute it
        /// and get the same value.
        /// </summary>
        private static string cpuid;

        /// <summary>
        /// CPU序列号
        /// </summary>
        public static string CPUID
        {
            get
            {
                if (cpuid == null)
                {
                    // Only PlatformID.Win32NT uses WMI. Every other platform reads /proc/cpuinfo.
                    cpuid = Environment.OSVersion.Platform == PlatformID.Win32NT ? ReadWmiCPUID() : ReadProcCPUID();
                }
                return cpuid;
            }
        }

        private static string ReadWmiCPUID()
        {
            using (var mc = new ManagementClass("Win32_Processor"))
            {
                // Returns the ProcessorId of the first processor instance; the loop never reaches
                // a second one.
                foreach (ManagementObject mo in mc.GetInstances())
                {
                    return mo.Properties["ProcessorId"].Value.ToString();
                }
            }
            // Empty when WMI lists no processor.
            return string.Empty;
        }

        /// <summary>
        /// CPUID(1).EDX 各位在 /proc/cpuinfo flags 中的名称（"-" 为保留位）
        /// </summary>
        private static readonly string[] EdxFlags = ("fpu vme de pse tsc msr pae mce cx8 apic - sep mtrr pge mca cmov " +
                                                     "pat pse36 pn clflush - dts acpi mmx fxsr sse sse2 ss ht tm ia64 pbe").Split(' ');

        private static string ReadProcCPUID()
        {
            // Reading stops at the first blank line, so only the first processor's block is
            // parsed. Each line splits at its first colon, and lines without a colon are skipped.
            var lines = File.ReadAllLines("/proc/cpuinfo").TakeWhile(p => p.Trim().Length > 0)
                .Select(p => p.Split(new[] { ':' }, 2)).Where(p => p.Length == 2)
                .ToDictionary(p => p[0].Trim(), p => p[1].Trim());
            // A missing key counts as 0.
            Func<string, int> number = key => lines.ContainsKey(key) ? int.Parse(lines[key]) : 0;
            int family = number("cpu family"), model = number("model"), stepping = number("stepping");
            // Builds the CPUID(1) EAX layout. Family 6, model 158, stepping 10 gives 0x600 | (9 <<
            // 16) | (0xE << 4) | 0xA = 0x000906EA. A family of 0xF or above puts 0xF in the family
            // field and the excess in the extended family, so family 23, model 1, stepping 1 gives
            // 0x00800F11.
            uint eax = (uint)((family >= 0xF ? (family - 0xF) << 20 | 0xF << 8 : family << 8)
                              | (family == 6 || family >= 0xF ? (model >> 4) << 16 : 0) | (model & 0xF) << 4 | stepping);
            string[] flags = lines.ContainsKey("flags") ? lines["flags"].Split(' ') : new string[0];
            uint edx = 0;
            // Bit i is set when the name at index i appears in flags. The "-" entries never match,
            // so those bits stay 0.
            for (int i = 0; i < EdxFlags.Length; i++)
            {
                if (flags.Contains(EdxFlags[i]))
                {
                    edx |= 1u << i;
                }
            }
            // EDX comes first, then EAX, each as eight uppercase hex digits, 16 characters in all.
            return edx.ToString("X8") + eax.ToString("X8");
        }
    }
}
