/*
 * XORs each character with the low 16 bits of a fixed key, so running the method twice on a string
 * gives back the original; an empty string gives an empty string.
 */
using System.Text;

public static class EncryptorDecryptor
{
    public static int key = 132890;

    public static string EncryptDecrypt(string textToEncrypt)
    {
        StringBuilder inSb = new StringBuilder(textToEncrypt);
        StringBuilder outSb = new StringBuilder(textToEncrypt.Length);
        char c;
        for (int i = 0; i < textToEncrypt.Length; i++)
        {
            c = inSb[i];
            c = (char)(c ^ key);
            outSb.Append(c);
        }
        return outSb.ToString();
    }
}
