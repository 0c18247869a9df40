/*
 * Wraps one HttpClient that keeps cookies, does not follow redirects and blocks on each request,
 * so tests see every 302 and its Location themselves. Text is the shared check: it reads the body
 * and fails the test unless the status is 200, and GetText, PostJson and Submit all go through it.
 * ReadForm pulls a form's action and hidden inputs out of HTML with regular expressions, and
 * Submit posts them back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using Xunit;

namespace IdentityProvider.Tests
{
    /// <summary>
    /// A browser-like client of the site: keeps cookies, follows no redirects, and submits the
    /// forms that a page would post by itself.
    /// </summary>
    public sealed class Browser : IDisposable
    {
        private readonly HttpClient _client;

        public Browser(Uri baseUri)
        {
            _client = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer(), AllowAutoRedirect = false })
            {
                BaseAddress = baseUri,
                Timeout = TimeSpan.FromSeconds(60),
            };
        }

        public HttpResponseMessage Get(string url)
        {
            return _client.GetAsync(url).Result;
        }

        public string GetText(string url)
        {
            return Text(Get(url));
        }

        public HttpResponseMessage Post(string url, IEnumerable<KeyValuePair<string, string>> fields)
        {
            return _client.PostAsync(url, new FormUrlEncodedContent(fields)).Result;
        }

        /// <summary>
        /// JSON as a page's script sends it with XMLHttpRequest.send(string): as text/plain.
        /// </summary>
        public string PostJson(string url, string json)
        {
            return Text(_client.PostAsync(url, new StringContent(json, Encoding.UTF8, "text/plain")).Result);
        }

        /// <summary>
        /// What the page's self-submitting form posts: its action and hidden fields.
        /// </summary>
        public static Form ReadForm(string html)
        {
            // Takes the first form tag whose action is in double quotes.
            var form = Regex.Match(html, "<form[^>]*action=\"([^\"]*)\"");
            Assert.True(form.Success, "No form in: " + html);
            // Only inputs written exactly as type, name, value, in this order and with double
            // quotes, are found.
            var fields = Regex.Matches(html, "<input type=\"hidden\" name=\"([^\"]*)\" value=\"([^\"]*)\"")
                .Cast<Match>()
                .Select(m => new KeyValuePair<string, string>(HttpUtility.HtmlDecode(m.Groups[1].Value), HttpUtility.HtmlDecode(m.Groups[2].Value)))
                .ToList();
            return new Form { Action = HttpUtility.HtmlDecode(form.Groups[1].Value), Fields = fields };
        }

        public string Submit(Form form)
        {
            return Text(Post(form.Action, form.Fields));
        }

        public static string Text(HttpResponseMessage response)
        {
            string text = response.Content.ReadAsStringAsync().Result;
            // The body is read first so that a failed check shows it after the status.
            Assert.True(response.StatusCode == HttpStatusCode.OK, response.StatusCode + ": " + text);
            return text;
        }

        public void Dispose()
        {
            _client.Dispose();
        }

        public class Form
        {
            public string Action;
            public List<KeyValuePair<string, string>> Fields;

            /// <summary>
            /// Single throws when the field is missing or appears more than once.
            /// </summary>
            public string this[string name] => Fields.Single(f => f.Key == name).Value;
        }
    }
}
