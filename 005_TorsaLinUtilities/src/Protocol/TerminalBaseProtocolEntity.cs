/*
 * Base of the older one-entity-per-AFN terminal messages (002 ProtocolEntity/*, Hardware- and
 * SoftwareVersionEntity): the function code Afn as a raw byte, the list of Fn items the message
 * carries and the time stamp TravelTime. Each subclass sets them in its constructor.
 */
using System;
using System.Collections.Generic;

namespace TorsaLin.Utilities.Protocol
{
    public class TerminalBaseProtocolEntity
    {
        /// <summary>
        /// AFN
        /// </summary>
        public byte Afn { get; set; }

        /// <summary>
        /// FN 列表
        /// </summary>
        public List<Fn> Fns { get; set; }

        /// <summary>
        /// 时间
        /// </summary>
        public DateTime TravelTime { get; set; }
    }
}
