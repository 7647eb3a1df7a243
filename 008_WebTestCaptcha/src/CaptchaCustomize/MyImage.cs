using System.Web;
using System.Drawing;
using CaptchaMVC;

namespace WebTestCaptcha.CaptchaCustomize
{
   public class MyImage : IGenerateImage
   {
      /// <summary>
      /// Makes a new 200 by 200 pixel bitmap on each call and returns it for the given captcha
      /// text.
      /// </summary>
      public Bitmap Generate(string captchaText)
      {
         var imgCustomCaptcha = new Bitmap(200,200);
         return imgCustomCaptcha;
      }
   }
}
