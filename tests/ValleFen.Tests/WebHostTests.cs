/*
 * Runs web applications from the repository through the shell script under stubs/webhost and
 * checks them over HTTP: the IIS-hosted WCF services, the request and session scopes of the MVC
 * application, and the captcha pages. Serve starts one site on a port, passes its base URL to a
 * check, and always asks the script to stop that port afterwards. Client keeps its cookies, so
 * each Client stays in one session across requests.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Collections.Specialized;
using System.ServiceModel;
using System.Text;
using System.Text.RegularExpressions;
using CaptchaMVC.HtmlHelpers;
using CommonUtils.Interface;
using Xunit;

namespace ValleFen.Tests
{
    /// <summary>
    /// The web applications as their users reach them: served by the web host under stubs/.
    /// </summary>
    public class WebHostTests
    {
        /// <summary>
        /// Goes five folders up from the test output folder to reach the repository root, so it
        /// depends on where the build puts the tests.
        /// </summary>
        private static readonly string Root =
            Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../.."));

        private class Client : WebClient
        {
            /// <summary>
            /// Each Client has its own container, so two Client objects are two separate sessions.
            /// </summary>
            private readonly CookieContainer _cookies = new CookieContainer();

            protected override WebRequest GetWebRequest(Uri address)
            {
                var request = (HttpWebRequest) base.GetWebRequest(address);
                request.CookieContainer = _cookies;
                return request;
            }
        }

        private static void Serve(string folder, int port, Action<string> check)
        {
            var script = Path.Combine(Root, "stubs/webhost/serve.sh");
            // The start script must exit with 0 before any check runs, so it is expected to leave
            // the host running and return.
            using (var start = Process.Start("sh", script + " " + Path.Combine(Root, folder) + " " + port))
            {
                start.WaitForExit();
                Assert.Equal(0, start.ExitCode);
            }

            try
            {
                check("http://127.0.0.1:" + port + "/");
            }
            finally
            {
                // Runs even when the check failed; the exit code of the stop call is not checked.
                Process.Start("sh", script + " stop " + port).WaitForExit();
            }
        }

        private static string Text(string html, string label)
        {
            // Returns the text between "label: " and the next "<", or "" when there is no match.
            // For example, "Sessions: 3<br/>" with label "Sessions" gives "3". The label is used
            // as a regex pattern, and "Request" does not match "Request from the container: ",
            // because "Request" is followed there by a space, not a colon.
            return Regex.Match(html, label + ": ([^<]+)<").Groups[1].Value;
        }

        [Fact]
        public void IisHostedServicesAnswer()
        {
            Serve("002_IISHostedService", 8202, url =>
            {
                foreach (var service in new[] { "LoggingTimeService.svc", "NoLoggingTimeService.svc" })
                {
                    var channel = ChannelFactory<ITimeService>.CreateChannel(new BasicHttpBinding(), new EndpointAddress(url + service));
                    Assert.Equal(DateTime.UtcNow.Day, channel.GetDay());
                }
            });
        }

        [Fact]
        public void MvcApplicationShowsRequestAndSessionScopes()
        {
            Serve("007_ValleFenMvcApplication", 8207, url =>
            {
                var first = new Client();
                Assert.Contains("Welcome to ASP.NET MVC!", first.DownloadString(url));
                var about = first.DownloadString(url + "Home/About");
                var next = first.DownloadString(url + "Home/About");
                var other = new Client().DownloadString(url + "Home/About");

                // Within one request, the value the page shows equals the one the container gave.
                // The next request by the same client shows a new value but the same session
                // number.
                Assert.Equal(Text(about, "Request"), Text(about, "Request from the container"));
                Assert.NotEqual(Text(about, "Request"), Text(next, "Request"));
                Assert.Equal(Text(about, "Session number"), Text(next, "Session number"));
                // The new client opens one more session, so the session count rises by one, and
                // that session's own number equals the new count.
                Assert.Equal(int.Parse(Text(about, "Sessions")) + 1, int.Parse(Text(other, "Sessions")));
                Assert.Equal(Text(other, "Sessions"), Text(other, "Session number"));
            });
        }

        [Fact]
        public void CaptchaPagesTellRightFromWrongAnswers()
        {
            Serve("008_WebTestCaptcha", 8208, url =>
            {
                // Each page is tried once with the right answer and once with a wrong one. Both
                // pages are expected to give the same verdicts.
                foreach (var page in new[] { "Home/NotAttribute", "Home/UseAttribute" })
                {
                    foreach (var right in new[] { true, false })
                    {
                        var client = new Client();
                        var form = client.DownloadString(url + page);
                        Assert.Contains("<img src=\"data:image/png;base64,", form);
                        var hidden = Regex.Match(form, "name=\"CaptchaDeText\" value=\"([^\"]+)\"").Groups[1].Value;
                        // The page encrypted the text with CaptchaHelper's password and salt, so
                        // decrypting the hidden field with them recovers the right answer. The
                        // wrong answer is "", which Verify rejects before it decrypts anything.
                        var answer = right ? CaptchaHelper.Encryption.Decrypt(hidden, CaptchaHelper.Password, CaptchaHelper.Salt) : "";

                        // The form is posted with the same client, so its cookies go with it. The
                        // field names are those that CaptchaHelper reads.
                        var reply = Encoding.UTF8.GetString(client.UploadValues(url + page, new NameValueCollection
                        {
                            { "Name", "Ann" }, { "CaptchaDeText", hidden }, { "CaptchaInputText", answer }
                        }));
                        Assert.Contains(right ? "Captcha is valid" : "Captcha is not valid", reply);
                    }
                }
            });
        }
    }
}
