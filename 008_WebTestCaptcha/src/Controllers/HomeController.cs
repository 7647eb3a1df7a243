/*
 * Shows two ways to check a CaptchaMVC captcha on a posted form: calling IsCaptchaVerify inside
 * the action, or putting CaptchaVerify on the action and reading ModelState. Each GET action shows
 * an empty form. Each POST action writes a valid or invalid message to TempData.
 */
using System.Web;
using System.Web.Mvc;
using WebTestCaptcha.Model;
using CaptchaMVC.HtmlHelpers;
using CaptchaMVC.Attribute;

namespace WebTestCaptcha.Controllers
{
    public class HomeController : Controller
    {
       public ActionResult NotAttribute()
       {
          return View();
       }

       [HttpPost]
       public ActionResult NotAttribute(SimpleModel simpleModel)
       {
          //if my captcha is valid
          if (this.IsCaptchaVerify("Captcha is not valid"))
          {
             TempData["Message"] = "Captcha is valid";
             return View();
          }

          //if my captcha is not valid
          TempData["Message"] = "Captcha is not valid";
          // The posted model goes back to the view, so the form shows the entered values again;
          // the valid branch returns the view without a model.
          return View(simpleModel);
       }


       public ActionResult UseAttribute()
       {
          return View();
       }

       /// <summary>
       /// The attribute checks the captcha before the body runs, so the body learns the outcome
       /// only through ModelState.IsValid.
       /// </summary>
       [HttpPost]
       [CaptchaVerify("Captcha is not valid")]
       public ActionResult UseAttribute(SimpleModel simpleModel)
       {
          //if my captcha is valid
          if (ModelState.IsValid)
          {
             TempData["Message"] = "Captcha is valid";
             return View();
          }

          //if my captcha is not valid
          TempData["Message"] = "Captcha is not valid";
          return View(simpleModel);
       }
    }
}
