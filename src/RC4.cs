/*
 * Implements the RC4 stream cipher over UTF-8 text, with hex or Base64 as the text form of the
 * ciphertext. RC4Base rebuilds the key state with initKey on every call and XORs each byte with
 * the next keystream byte. Encrypting and decrypting are therefore the same operation with the
 * same key. The public pairs differ only in how the cipher bytes are turned into a string and
 * back.
 */
using UnityEngine;
using System;
using System.Text;

public class RC4 {

    /// <summary>
    /// Each call starts from a fresh key schedule, so separate calls never share keystream state.
    /// </summary>
    private static byte[] RC4Base(byte[] input, String mKkey)
    {
        int x = 0;
        int y = 0;

        byte[] key = initKey(mKkey);

        int xorIndex;
        byte[] result = new byte[input.Length];

        for (int i = 0; i < input.Length; i++)
        {
            // x and y stay in 0..255 because of the mask; the swap then changes the state for
            // every later byte.
            x = (x + 1) & 0xff;

            y = ((key[x] & 0xff) + y)  & 0xff;

            byte tmp = key[x];
            key[x] = key[y];
            key[y] = tmp;
            xorIndex = ((key[x] & 0xff) + (key[y] & 0xff))  & 0xff;
            result[i] = (byte)(input[i] ^ key[xorIndex]);
        }

        return result;
    }

    /// <summary>
    /// Key scheduling: index1 cycles through the key bytes, so a 3-byte key is read as 0,1,2,0,1
    /// and so on across the 256 steps.
    /// </summary>
    private static byte[] initKey(String key)
    {

        byte[] b_key = Encoding.Default.GetBytes(key);

        byte[] state = new byte[256];

        for (int i = 0; i < 256; i++)
        {
            state[i] = (byte)i;
        }
        int index1 = 0;
        int index2 = 0;
        if (b_key == null || b_key.Length == 0)
        {
            return null;
        }
        for (int i = 0; i < 256; i++)
        {
            index2 = ((b_key[index1] & 0xff) + (state[i] & 0xff) + index2)  & 0xff;

            byte tmp = state[i];
            state[i] = state[index2];
            state[index2] = tmp;
            index1 = (index1 + 1) % b_key.Length;
        }
        return state;

    }

    private static String toHexString(byte[] input)
    {
        String hexString = String.Empty;
        if (input != null)
        {
            StringBuilder builder = new StringBuilder();
            for (int i = 0; i < input.Length; i++)
            {
                // "X2" gives two uppercase digits per byte, so 10 becomes "0A" and output length
                // is twice the input length.
                builder.Append(input[i].ToString("X2"));
            }

            hexString = builder.ToString();
        }
        return hexString;
    }

    private static byte[] hexStringToByte(String hexString)
    {
        if (String.IsNullOrEmpty(hexString))
        {
            hexString = "00";
        }

        // Integer division drops a trailing odd digit: "ABC" yields one byte from "AB".
        byte[] result = new byte[hexString.Length / 2];
        for (int i = 0; i < result.Length; i++)
        {
            result[i] = Convert.ToByte(hexString.Substring(i * 2, 2), 16);
        }
        return result;
    }

    //十六进制解密
    public static String DecodeHex(String code, String key)
    {
        byte[] input = hexStringToByte(code);

        // Decryption reuses RC4Base, since XOR with the same keystream restores the plain bytes.
        return Encoding.UTF8.GetString(RC4Base(input, key));
    }

    //十六进制编码
    public static String EncodeHex(String input, String key)
    {
        byte[] input_bytes = Encoding.UTF8.GetBytes(input);

        return toHexString(RC4Base(input_bytes, key));
    }

    //base64解密
    public static String decode(String code,String key)
    {	    
		// Same as decodeBase64; it just forwards the call.
		return decodeBase64(code,key);
    }

    //base64编码
    public static String encode(String input, String key)
    {	    
	    return encodeBase64(input,key);
    }
	
	//base64编码
    public static String encodeBase64(String input, String key)
    {
        byte[] input_bytes = Encoding.UTF8.GetBytes(input);

        // The Base64 text must be given to decodeBase64 with the same key to get the input back.
        return Convert.ToBase64String(RC4Base(input_bytes, key));
    }

    //base64解密
    public static String decodeBase64(String code,String key)
    {
        byte[] input = Convert.FromBase64String(code);

        return Encoding.UTF8.GetString(RC4Base(input, key));
    }
}
