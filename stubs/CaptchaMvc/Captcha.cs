// Stand-in for the CaptchaMVC library, which no package registry serves: only what WebTestCaptcha uses.
using System;
using System.Collections.Specialized;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using System.Web.Mvc;
using CaptchaMVC.HtmlHelpers;

[assembly: InternalsVisibleTo("ValleFen.Tests")]

namespace CaptchaMVC
{
    public interface IEncryption
    {
        string Encrypt(string inputText, string password, byte[] salt);
        string Decrypt(string inputText, string password, byte[] salt);
    }

    public interface IGenerateImage
    {
        Bitmap Generate(string captchaText);
    }

    // AES with a key and IV derived from the password and salt.
    public class DefaultEncryption : IEncryption
    {
        public string Encrypt(string inputText, string password, byte[] salt)
        {
            return Convert.ToBase64String(Run(Encoding.UTF8.GetBytes(inputText), password, salt, true));
        }

        public string Decrypt(string inputText, string password, byte[] salt)
        {
            return Encoding.UTF8.GetString(Run(Convert.FromBase64String(inputText), password, salt, false));
        }

        private static byte[] Run(byte[] data, string password, byte[] salt, bool encrypt)
        {
            using (var derived = new Rfc2898DeriveBytes(password, salt))
            using (var aes = Aes.Create())
            using (var transform = encrypt
                ? aes.CreateEncryptor(derived.GetBytes(32), derived.GetBytes(16))
                : aes.CreateDecryptor(derived.GetBytes(32), derived.GetBytes(16)))
            {
                return transform.TransformFinalBlock(data, 0, data.Length);
            }
        }
    }

    public class DefaultImageGenerator : IGenerateImage
    {
        private readonly Random random = new Random();

        public Bitmap Generate(string captchaText)
        {
            var bitmap = new Bitmap(160, 50);
            using (var graphics = Graphics.FromImage(bitmap))
            using (var font = new Font(FontFamily.GenericMonospace, 24, FontStyle.Bold))
            {
                graphics.Clear(Color.White);
                for (var i = 0; i < 8; i++)
                    graphics.DrawLine(Pens.Silver, random.Next(160), random.Next(50), random.Next(160), random.Next(50));
                graphics.DrawString(captchaText, font, Brushes.DarkBlue, 10, 8);
            }
            return bitmap;
        }
    }
}

namespace CaptchaMVC.HtmlHelpers
{
    public static class CaptchaHelper
    {
        internal const string InputName = "CaptchaInputText";
        internal const string HiddenName = "CaptchaDeText";
        internal const string Password = "WebTestCaptcha";
        internal static readonly byte[] Salt = Encoding.ASCII.GetBytes("CaptchaSalt");
        internal static readonly IEncryption Encryption = new DefaultEncryption();
        private static readonly IGenerateImage Image = new DefaultImageGenerator();
        private const string Letters = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789";

        // Image, hidden encrypted text and an answer box, with new random text each time.
        public static MvcHtmlString Captcha(this HtmlHelper html)
        {
            var bytes = new byte[5];
            using (var rng = RandomNumberGenerator.Create()) rng.GetBytes(bytes);
            var text = new StringBuilder();
            foreach (var b in bytes) text.Append(Letters[b % Letters.Length]);

            using (var bitmap = Image.Generate(text.ToString()))
            using (var png = new MemoryStream())
            {
                bitmap.Save(png, ImageFormat.Png);
                return MvcHtmlString.Create(string.Format(
                    "<img src=\"data:image/png;base64,{0}\" alt=\"captcha\" /><input type=\"hidden\" name=\"{1}\" value=\"{2}\" />"
                    + "<input type=\"text\" name=\"{3}\" autocomplete=\"off\" />",
                    Convert.ToBase64String(png.ToArray()), HiddenName,
                    Encryption.Encrypt(text.ToString(), Password, Salt), InputName));
            }
        }

        public static bool IsCaptchaVerify(this Controller controller, string errorText)
        {
            return Verify(controller, controller.Request.Form, errorText);
        }

        // True if the posted answer matches the hidden text; else errorText goes into ModelState.
        internal static bool Verify(ControllerBase controller, NameValueCollection form, string errorText)
        {
            var answer = form[InputName];
            try
            {
                if (!string.IsNullOrEmpty(answer) && string.Equals(answer.Trim(),
                        Encryption.Decrypt(form[HiddenName], Password, Salt), StringComparison.OrdinalIgnoreCase))
                    return true;
            }
            catch (Exception e) when (e is FormatException || e is CryptographicException || e is ArgumentNullException)
            {
            }
            controller.ViewData.ModelState.AddModelError(InputName, errorText);
            return false;
        }
    }
}

namespace CaptchaMVC.Attribute
{
    public class CaptchaVerifyAttribute : ActionFilterAttribute
    {
        private readonly string errorText;

        public CaptchaVerifyAttribute(string errorText)
        {
            this.errorText = errorText;
        }

        public override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            CaptchaHelper.Verify(filterContext.Controller, filterContext.HttpContext.Request.Form, errorText);
        }
    }
}
