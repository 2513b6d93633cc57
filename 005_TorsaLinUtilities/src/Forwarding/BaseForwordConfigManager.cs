/*
 * Reads three whitespace-separated text files from an iniFiles folder when constructed:
 * Binding.txt fills one binding list, Binding_PT.txt fills a second, and Server.txt builds
 * per-platform host and port entries. The constructor runs the three loaders in sequence, and a
 * missing file makes File.OpenRead throw, so construction fails. Lines that match none of the
 * expected patterns are silently skipped. Callers then read array copies of the lists or look up a
 * server entry by platform id. Create hands out one cached instance, but the public constructor
 * still lets each new instance re-read the files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

namespace TorsaLin.Utilities.Forwarding
{
    public class BaseForwordConfigManager
    {
        /// <summary>
        /// Directory prefix ending in a backslash, set once in the constructor and joined directly
        /// with each file name.
        /// </summary>
        private readonly string _path =string.Empty;
        private static BaseForwordConfigManager _instance ;
        /// <summary>
        /// The first call builds and stores the instance; later calls return the stored one without
        /// reloading files.
        /// </summary>
        public static BaseForwordConfigManager Create()
        {
             return _instance ?? (_instance = new BaseForwordConfigManager());
        }
        /// <summary>
        /// Both lists are pre-sized to 2000 entries and are filled only by the loaders during
        /// construction.
        /// </summary>
        private readonly List<Binding> _beijingBindlist;
        private readonly List<Binding> _sydedorBindlist;

        /// <summary>
        /// Replaced as a whole at the end of LoadServerURL, so it stays null until that loader
        /// finishes.
        /// </summary>
        private List<ServerUrl> _serverUrls;
        public List<ServerUrl> URL
        {
            get { return _serverUrls; }
            set { _serverUrls = value; }
        }
        public BaseForwordConfigManager()
        {
            if (_beijingBindlist == null)
                _beijingBindlist = new List<Binding>(2000);
            if (_sydedorBindlist == null)
                _sydedorBindlist = new List<Binding>(2000);

            // Interactive runs resolve the folder from the working directory; non-interactive
            // ones, such as services, use the application base directory, which need not match the
            // working directory.
            if (Environment.UserInteractive)
                _path = Environment.CurrentDirectory + "\\iniFiles\\";
            else
                _path=AppDomain.CurrentDomain.BaseDirectory + "\\iniFiles\\";
            LoadBinding();
            LoadBindingPT();
            LoadServerURL();
        }
        private void LoadBinding()
        {
            int count = 0;
            var filePath = _path+"Binding.txt";
            using (var file = File.OpenRead(filePath))
            using (var sr = new StreamReader(file))
            {

            while (!sr.EndOfStream)
            {
                var content = sr.ReadLine();
                // A line starting with "#" and having at least one more character is a comment; a
                // lone "#" falls through but fails both format patterns below.
                if (content != null && Regex.IsMatch(content, "^#[\\S\\s]+$", RegexOptions.IgnoreCase))
                {
                    continue;
                }
                if (content == null) continue;
                // Two accepted shapes: a one-digit platform id, a terminal code, an alias and a
                // plate (optional CJK characters then up to 8 alphanumerics), optionally followed
                // by a 17-character VIN and a v1/v2 tag. Because the platform digit may touch the
                // terminal digits, a line like "12345 7 AB" matches but splits into 3 tokens and
                // is then ignored.
                if (!Regex.IsMatch(content,
                                         @"^\d\s*\d+\s+\d+\s+[\u4E00-\u9FFF]*[a-z0-9A-Z]{0,8}\s+[a-z0-9A-Z]{17}(\s+v[1|2])?\s*$",
                                         RegexOptions.IgnoreCase) &&
                    !Regex.IsMatch(content,
                                         @"^\d\s*\d+\s+\d+\s+[\u4E00-\u9FFF]*[a-z0-9A-Z]{0,8}\s*$",
                                         RegexOptions.IgnoreCase)
                       ) continue;
                // UInt32.Parse or Int32.Parse throws OverflowException on over-long digit runs,
                // which aborts construction.
                var result = Regex.Split(content.Trim(), @"\s+");
                // Four tokens means no VIN; the entry is treated as V1.
                if (result.Length == 4)
                {
                    _beijingBindlist.Add(new Binding
                                             {
                                                 PlatFormID = Int32.Parse(result[0]),
                                                 TerminalCode = UInt32.Parse(result[1]),
                                                 Alias = Int32.Parse(result[2]),
                                                 PlatLecense = result[3],
                                                 ProtocolVersion = ProtocolVersion.V1,
                                             });
                }
                // Example: "1 1001 5 AB123 ABCDEFGHJ12345678 v2" gives 6 tokens and V2. Five
                // tokens, or a sixth token equal to "v1" in any case, gives V1.
                if (result.Length == 5 || result.Length == 6)
                {
                    count++;
                    _beijingBindlist.Add(new Binding
                    {
                        PlatFormID = Int32.Parse(result[0]),
                        TerminalCode = UInt32.Parse(result[1]),
                        Alias = Int32.Parse(result[2]),
                        PlatLecense = result[3],
                        VinNo =result[4],
                        ProtocolVersion = result.Length == 5 || result[5].ToLower() == "v1" ? ProtocolVersion.V1 : ProtocolVersion.V2,
                    });
                }
            }
            sr.Close();
            file.Close();
            }
        }
        private void LoadBindingPT()
        {
            var filePath = _path + "Binding_PT.txt";
            using (var file = File.OpenRead(filePath))
            using (var sr = new StreamReader(file))
            {

            while (!sr.EndOfStream)
            {
                var content = sr.ReadLine();
                if (string.IsNullOrEmpty(content))
                {
                    continue;
                }
                content = content.Trim();
                // Expects platform id, terminal code, alphanumeric VIN, an 11-digit phone starting
                // with 1, a numeric auth code, and a plate that is either one CJK character plus
                // six alphanumerics or 1–8 alphanumerics. A match therefore always splits into six
                // tokens, so result[5] exists.
                if (!Regex.IsMatch(content,
                                         @"^\d+\s+\d+\s+[A-Za-z0-9]+\s+1[0-9]{10}\s+\d+\s+(([\u3400-\u9FFF][A-Za-z0-9]{6})|[A-Za-z0-9]{1,8})\s*$",
                                         RegexOptions.IgnoreCase)
                       ) continue;
                var result = Regex.Split(content.Trim(), @"\s+");
                if (result.Length < 3) continue;

                // Alias is left at 0 and ProtocolVersion stays V1 from the Binding constructor;
                // the plate is stored lowercased.
                _sydedorBindlist.Add(new Binding
                {
                    PlatFormID = Int32.Parse(result[0]),
                    TerminalCode = UInt32.Parse(result[1]),
                    VinNo = result[2].Trim(),
                    SimPhone = result[3].Trim(),
                    DivNum = result[4].Trim(),
                    PlatLecense = result[5].Trim().ToLower()
                }
    );
            }
            sr.Close();
            file.Close();
            }
        }
        private void LoadServerURL()
        {
            var filePath = _path + "Server.txt";
            using (var file = File.OpenRead(filePath))
            using (var sr = new StreamReader(file))
            {
            // Built in a local list and assigned to URL only after the whole file is read, so a
            // read failure leaves URL unchanged.
            var url = new List<ServerUrl>();
            while (!sr.EndOfStream)
            {
                var content = sr.ReadLine();
                if (string.IsNullOrEmpty(content))
                {
                    continue;
                }
                if (Regex.IsMatch(content, "^#[\\S\\s]+$", RegexOptions.IgnoreCase))
                {
                    continue;
                }
                ServerUrl su = default(ServerUrl);
                // A line "Host <platform> <host>" sets the host and "port <platform> <number>"
                // sets the port, with the keyword matched case-insensitively. For example, "Host 3
                // h1" followed by "port 3 9000" yields a single entry {3, h1, 9000}; a later Host
                // line for 3 changes only the host.
                if (Regex.IsMatch(content.Trim(), @"^Host\s+\d+\s+\S+$", RegexOptions.IgnoreCase))
                {
                    var result = Regex.Split(content.Trim(), @"\s+");
                    if (result.Length >= 2)
                    {
                        if (url.Exists(p => p.PlatFormID == Int32.Parse(result[1])))
                        {
                            su = url.Find(p => p.PlatFormID == Int32.Parse(result[1]));
                            su.PlatFormID = Int32.Parse(result[1]);
                            su.Host = result[2];
                        }
                        else
                        {
                            su = new ServerUrl
                                     {
                                         PlatFormID = Int32.Parse(result[1]),
                                         Host = result[2]
                                     };
                        }
                    }
                }
                else if (Regex.IsMatch(content.Trim(), @"^port\s+\d+\s+\d+$", RegexOptions.IgnoreCase))
                {
                    var result = Regex.Split(content.Trim(), @"\s+");
                    if (result.Length >= 2)
                    {
                        if (url.Exists(p => p.PlatFormID == Int32.Parse(result[1])))
                        {
                            su = url.Find(p => p.PlatFormID == Int32.Parse(result[1]));
                            su.Port = Int32.Parse(result[2]);
                        }
                        else
                        {
                            su = new ServerUrl
                                     {
                                         PlatFormID = Int32.Parse(result[1]),
                                         Port = Int32.Parse(result[2])
                                     };
                        }
                    }
                }
                else
                {
                    continue;
                }
                // Removing and then re-adding stores the modified su, even when Find returned a
                // copy. This keeps at most one entry per platform id, and the updated entry moves
                // to the end of the list.
                if (url.Exists(p => p.PlatFormID == su.PlatFormID))
                {
                    url.RemoveAll(p => p.PlatFormID == su.PlatFormID);
                }
                url.Add(su);
            }
            sr.Close();
            file.Close();
            URL = url;
            }
        }
        /// <summary>
        /// Returns a new array each call, but the Binding objects are shared, so reading Seq on an
        /// element advances the stored counter.
        /// </summary>
        public Binding[] GetBinding()
        {
            return _beijingBindlist.ToArray();
        }
        public Binding[] GetSydedorBinding()
        { 
            return _sydedorBindlist.ToArray();
        }
        /// <summary>
        /// When no entry matches, List.Find returns default(ServerUrl).
        /// </summary>
        public ServerUrl GetServerUrl(int platFormID)
        {
            return URL.Find(p => p.PlatFormID == platFormID);
        }
    }
}
