/*
 * Checks the datagram form of NetMessage. Header fields and typed parameters must read back in the
 * order written, and a flipped bit must fail Parse. A string that is too long must be cut on a
 * character boundary without shifting the fields after it.
 */
using GameLib;
using Xunit;

public class NetMessageTests
{
    [Fact]
    public void DatagramRoundTripsAndRejectsTampering()
    {
        var sent = new NetMessage();
        sent.Int64 = 42L;
        sent.String = "qEnterCh";
        sent.SetParam((short)3).SetParam("채널");
        byte[] datagram = sent.MSG;

        var got = new NetMessage().Parse(datagram);
        Assert.True(got.isAvaliable);
        Assert.Equal("qEnterCh", got.MoveToDataFirst());
        Assert.Equal(42L, got.sender);
        Assert.Equal((short)3, got.GetParam<short>());
        Assert.Equal("채널", got.GetParam<string>());

        // Flips the lowest bit of the last byte; Parse must then mark the message unavailable.
        datagram[datagram.Length - 1] ^= 1;
        Assert.False(new NetMessage().Parse(datagram).isAvaliable);
    }

    [Fact]
    public void StringOverLengthByteIsCutWholeAndLaterFieldsRead()
    {
        var sent = new NetMessage();
        sent.Int64 = 7L;
        sent.String = "qChat";
        sent.SetParam("a" + new string('가', 100)).SetParam((short)5);   // 301 UTF-8 bytes

        var got = new NetMessage().Parse(sent.MSG);
        Assert.True(got.isAvaliable);
        Assert.Equal("qChat", got.MoveToDataFirst());
        // "a" plus 84 three-byte syllables is 253 bytes; one more syllable would reach 256, more
        // than a length byte can hold.
        Assert.Equal("a" + new string('가', 84), got.GetParam<string>());
        Assert.Equal((short)5, got.GetParam<short>());
    }
}
