/*
 * An attribute that holds a free-text remark and an integer order.
 */
using System;

namespace TorsaLin.Forward
{
    public class RemarkAttribute : Attribute
    {
        public string Remark { get; set; }

        public int Order { get; set; }
    }
}
