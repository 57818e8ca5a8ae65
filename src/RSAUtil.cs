/*
 * Encrypts and decrypts strings with one RSA key stored as an XML string: each call builds a
 * provider, loads the key and disposes it, encode turning UTF-8 text into Base64 ciphertext and
 * decode reversing it.
 */
using System;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// RSA helper with the key pair shared with the game server: encode encrypts with the public key,
/// decode decrypts with the private key. Both sides use the same pair.
/// </summary>
public class RSAUtil
{
    /// <summary>
    /// The XML holds both the public and the private parameters, so one constant serves both
    /// directions.
    /// </summary>
    private const string KEY = "<RSAKeyValue><Modulus>rFNGVp2SmyvmqFjEHXHjH+xdfB1VX96mVNmAXQNDxyG1bepu2zGPHQ5xwdB/qjDrRG0zv79Mz8NMWeWXc7uSTPChmC+eBAOVWJ4LnE+OD3k4xzKXpEn4aT6aXuNPoVox1tansjTxlShcrGaDFwcrctDrzr1+lnGmv3hLL1VgsIM=</Modulus><Exponent>AQAB</Exponent><P>sNyVBm6+YPdwDfzGdypSDljAMRYKygBDgnGVPA6khqn1eOt1dExEkxebbNBA3HYYSCON9478ooq7aHvEg80LfQ==</P><Q>+W8OGwmhhgyRx2iw+nVpiDp91e5O3zOkyAFtyNwA/c6Y5D8z0D6o4q9yLfbbwimHONA/aFmaigsgjdTcJ7lr/w==</Q><DP>p5Yc0B+X3iIY1+gx1zEO1/FZDCoqxwZA8hXWpzXoyIG7zHywqyapxAeWiyE6lKyCjbjDCVVAJnT26CZ/K7TbsQ==</DP><DQ>PysNwnEk88K5JGvx7evQJwzRE11/oez9PR2HhQeaRKyOcbdD0ugbcxUFcHiE3N4RfaTXegC/L1h0DRcsDe9aVw==</DQ><InverseQ>h6OQ44NXfJJMK/6B1iFpAzUeFFG2rT/iYz+05U70dHR7gxtxDpeiRbU3lJYsq0W4YNSEvdaWY2WbBe7gPAL7qA==</InverseQ><D>RjQKxMCe+F5TMqQvCTvbZqb5ktW0cUEYjBqrw7jPxPFDo4rNLLks745x456YU/Jn9lFyspwxo7aRhVIWeEyjFc2KuTHRPeFxiGRn4z8Sl9QO0ioRcGa8hzhwTGn2w+3W9OKhgKHHgGwtriqb4zDyPd0nUQ8aS4uMjNLoC3TA9Vk=</D></RSAKeyValue>";

    public static string encode(string plain)
    {
        using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider())
        {
            rsa.FromXmlString(KEY);
            // False selects PKCS#1 v1.5 padding, which limits the input to the modulus length in
            // bytes minus 11 and makes each ciphertext differ; longer text throws
            // CryptographicException, and null is encrypted as an empty string.
            byte[] data = rsa.Encrypt(Encoding.UTF8.GetBytes(plain ?? string.Empty), false);
            return Convert.ToBase64String(data);
        }
    }

    public static string decode(string cipher)
    {
        using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider())
        {
            rsa.FromXmlString(KEY);
            // Text that is not Base64 throws FormatException; ciphertext made with another key
            // fails with CryptographicException.
            byte[] data = rsa.Decrypt(Convert.FromBase64String(cipher), false);
            return Encoding.UTF8.GetString(data);
        }
    }
}
