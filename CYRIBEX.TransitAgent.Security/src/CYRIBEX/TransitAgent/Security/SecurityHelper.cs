/*
 * Converts a hexadecimal string of any length to a decimal digit string, without overflowing a
 * fixed-size integer.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CYRIBEX.TransitAgent.Security;

public static class SecurityHelper
{
    public static string HexToDecimal(string hex)
    {
        // Decimal digits are kept least-significant first. For "1F", [0] becomes [1] and then
        // 1*16+15=31, giving [1,3], which is reversed to "31". Empty input gives "0".
        var result = new List<int> { 0 };

        foreach (var hexDigit in hex)
        {
            var carry = Convert.ToInt32(hexDigit.ToString(), 16);

            for (var j = 0; j < result.Count; j++)
            {
                var temp = result[j] * 16 + carry;
                result[j] = temp % 10;
                carry = temp / 10;
            }

            while (carry > 0)
            {
                result.Add(carry % 10);
                carry /= 10;
            }
        }

        return new string(result.Select(d => (char)(48 + d)).Reverse().ToArray());
    }
}
