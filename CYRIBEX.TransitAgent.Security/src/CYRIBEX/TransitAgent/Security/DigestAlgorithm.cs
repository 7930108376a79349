/*
 * Each digest algorithm carries its XML-signature algorithm URI in a Description attribute, which
 * can be read through reflection.
 */
using System.ComponentModel;

namespace CYRIBEX.TransitAgent.Security
{

    public enum DigestAlgorithm
    {
        [Description("urn:ietf:params:xml:ns:cpxmlsec:algorithms:gostr3411")] Gost_34_11_94 = 100,
        [Description("urn:ietf:params:xml:ns:cpxmlsec:algorithms:gostr34112012-256")] Gost_34_11_2012_256 = 101,
        [Description("urn:ietf:params:xml:ns:cpxmlsec:algorithms:gostr34112012-512")] Gost_34_11_2012_512 = 102
    }

}
