using System.Collections.Specialized;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using CaptchaMVC.Attribute;
using CaptchaMVC.HtmlHelpers;
using Xunit;

namespace ValleFen.Tests
{
    public class CaptchaTests
    {
        private class FakeRequest : HttpRequestBase
        {
            private readonly NameValueCollection form;
            public FakeRequest(NameValueCollection form) { this.form = form; }
            public override NameValueCollection Form { get { return form; } }
        }

        private class FakeContext : HttpContextBase
        {
            private readonly HttpRequestBase request;
            public FakeContext(HttpRequestBase request) { this.request = request; }
            public override HttpRequestBase Request { get { return request; } }
        }

        private class TestController : Controller
        {
        }

        // Renders a captcha as a view does and posts it back with the given answer
        // (null: the right one).
        private static TestController Post(string answer)
        {
            var html = new HtmlHelper(new ViewContext(), new ViewPage()).Captcha().ToString();
            var hidden = Regex.Match(html, "name=\"CaptchaDeText\" value=\"([^\"]+)\"").Groups[1].Value;
            var form = new NameValueCollection
            {
                { "CaptchaDeText", hidden },
                { "CaptchaInputText", answer ?? CaptchaHelper.Encryption.Decrypt(hidden, CaptchaHelper.Password, CaptchaHelper.Salt) }
            };
            var controller = new TestController();
            controller.ControllerContext = new ControllerContext(new FakeContext(new FakeRequest(form)), new RouteData(), controller);
            return controller;
        }

        [Fact]
        public void RenderedCaptchaHasAnImageAndFreshText()
        {
            var html = new HtmlHelper(new ViewContext(), new ViewPage());
            Assert.Contains("<img src=\"data:image/png;base64,", html.Captcha().ToString());
            Assert.NotEqual(html.Captcha().ToString(), html.Captcha().ToString());
        }

        [Theory]
        [InlineData(null, true)]
        [InlineData("WRONG", false)]
        [InlineData("", false)]
        public void IsCaptchaVerifyAcceptsOnlyTheRightAnswer(string answer, bool valid)
        {
            var controller = Post(answer);

            Assert.Equal(valid, controller.IsCaptchaVerify("bad captcha"));
            Assert.Equal(valid, controller.ModelState.IsValid);
            if (!valid)
                Assert.Equal("bad captcha", Assert.Single(controller.ModelState["CaptchaInputText"].Errors).ErrorMessage);
        }

        [Theory]
        [InlineData(null, true)]
        [InlineData("WRONG", false)]
        public void AttributeAddsTheModelErrorOnAWrongAnswer(string answer, bool valid)
        {
            var controller = Post(answer);
            var context = new ActionExecutingContext { Controller = controller, HttpContext = controller.HttpContext };

            new CaptchaVerifyAttribute("bad captcha").OnActionExecuting(context);

            Assert.Equal(valid, controller.ModelState.IsValid);
        }
    }
}
