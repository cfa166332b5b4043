// Written for the missing project class WebSSLPinning, from its caller src/WebNet.cs.
using System.Linq;

public static class WebSSLPinning
{
    /// <summary>
    /// True when the certificate bytes the server presented equal the pinned certificate's bytes.
    /// </summary>
    public static bool verifyCert(byte[] pServerCert, byte[] pPinnedCert)
    {
        return pServerCert != null && pPinnedCert != null && pServerCert.SequenceEqual(pPinnedCert);
    }
}
