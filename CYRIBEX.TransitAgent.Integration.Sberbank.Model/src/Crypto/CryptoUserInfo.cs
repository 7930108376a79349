/*
 * Top of the crypto data tree: a Sub string with its crypto profiles, each holding certificates.
 */
using System.Collections.Generic;

namespace CYRIBEX.TransitAgent.Integration.Sberbank.Model.Crypto;

public sealed class CryptoUserInfo {
  public IEnumerable<CryptoProfileInfo> CryptoProfileInfos { get; set; }
  public string Sub { get; set; }
}
