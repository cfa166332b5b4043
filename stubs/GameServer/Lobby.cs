// Stand-in for the game's servers: the lobby's profile commands (comment, nickname).
using System.Linq;

namespace GameServer
{
    public sealed partial class Server
    {
        /// <summary>A nickname change costs this many rubies (the client's PopChangeName shows the same price).</summary>
        public const int NickPrice = 100, NickMax = 15;
        public const int NICKNAME_DUPLICATE_1 = 11501, SHORTAGE_RUBY_0 = 11502, PROFILE_BLOCK = 10601;

        /// <summary>The profile comment; refused while the profile is blocked (the block's end is the message).</summary>
        [Tcp]
        Obj set_ment(Call c)
        {
            if (Now < c.Acc.ment_block) return Refuse(PROFILE_BLOCK, c.Acc.ment_block.ToString(Json.DateFormat));
            c.Acc.ment = c.Str("ment") ?? "";
            return null;
        }

        /// <summary>Fails with a message the client reads (NetMsgResBlock.messages).</summary>
        static Obj Refuse(int code, string message)
        {
            var f = new Fail(code);
            f.Data["message"] = message;
            throw f;
        }

        /// <summary>A new nickname for NickPrice rubies: free of spaces, at most NickMax long, not taken.</summary>
        [Tcp]
        Obj set_nick_modify(Call c)
        {
            string nick = c.Need("nickname").Trim();
            if (nick.Any(char.IsWhiteSpace)) throw new Fail(Err.NICKNAME_SPACE);
            if (nick.Length > NickMax) throw new Fail(Err.FIELD_MISSING);
            Account other = FindByNick(nick);
            if (other != null) throw new Fail(NICKNAME_DUPLICATE_1);
            if (Money(c.Acc, "rb") < NickPrice) throw new Fail(SHORTAGE_RUBY_0);
            c.Acc.money["rb"] = Money(c.Acc, "rb") - NickPrice;
            c.Acc.nick = nick;
            return null;
        }
    }
}
