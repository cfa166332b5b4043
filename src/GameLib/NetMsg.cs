/*
 * Request and response envelopes for server calls. A request holds a payload number, a token and a
 * list of command blocks that each name one command. A response holds a payload, an error code and
 * dictionary-backed result blocks that are read by key or rebuilt as typed objects.
 */
using System.Collections.Generic;

namespace GameLib
{
    public partial class NetMsg
    {
        public class NetMsgReq
        {
            public static int lastPayload;
            public int payload;
            public string token;
            public List<NetMsgReq.NetMsgCmdBlock> cmd_list = new List<NetMsgReq.NetMsgCmdBlock>();

            public class NetMsgCmdBlock
            {
                public string cmd;
            }
        }

        public class NetMsgRes
        {
            public int payload;
            public int err_cd;
            public List<NetMsgRes.NetMsgResBlock> res_list;

            public class NetMsgResBlock : Dictionary<string, object>
            {
                public string cmd
                {
                    get { return (string)this["cmd"]; }
                }

                public int err_cd
                {
                    get { return (int)this["err_cd"]; }
                }

                public string[] messages
                {
                    get
                    {
                        if (!ContainsKey("message"))
                        {
                            return null;
                        }
                        // A stored "a,b,c" gives three strings, and with no "message" key the
                        // result is null rather than an empty array.
                        return ((string)this["message"]).Split(',');
                    }
                }

                public T Convert<T>()
                {
                    // Builds T by encoding this whole block to JSON text and decoding that text
                    // again, so T is filled from the block's keys.
                    return NJson.Decode<T>(NJson.Encode(this));
                }

                public T ConvertToInData<T>(string key)
                {
                    if (!ContainsKey(key))
                    {
                        return default(T);
                    }
                    return NJson.Decode<T>(NJson.Encode(this[key]));
                }
            }
        }

        public class Result
        {
            public class Get : NetMsgRes
            {
            }
        }
    }
}
