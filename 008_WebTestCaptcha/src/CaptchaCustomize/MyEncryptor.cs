/*
 * Both methods return inputText unchanged and ignore password and salt, so decrypting any
 * encrypted value gives back the original text.
 */
using System.Web;
using CaptchaMVC;

namespace WebTestCaptcha.CaptchaCustomize
{
   public class MyEncryptor : IEncryption
   {
      public string Encrypt(string inputText, string password, byte[] salt)
      {
         return inputText;
      }

      public string Decrypt(string inputText, string password, byte[] salt)
      {
         return inputText;
      }
   }
}
