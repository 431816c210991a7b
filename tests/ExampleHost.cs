using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading;

namespace SPPropertyBagViewer.Tests
{
    /// <summary>
    /// Runs example/start on a port of its own for the page tests and stops it with TERM afterwards.
    /// </summary>
    public sealed class ExampleHost : IDisposable
    {
        /// <summary>
        /// Id of the example's list
        /// </summary>
        public const string ListId = "5c6b8c4e-2f0a-4d7e-9b1a-3e2f4a5b6c7d";

        private const string Page = "http://127.0.0.1:8097/_layouts/SPPropertyBagViewer/SPPropertyBagViewer.aspx";
        private readonly Process _host;

        /// <summary>
        /// Starts the host and waits until Mono has compiled the page.
        /// </summary>
        public ExampleHost()
        {
            // Four folders up from the test output folder is taken as the repository root, where
            // example/start lives.
            string root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../.."));
            var start = new ProcessStartInfo("bash", Path.Combine(root, "example/start")) { UseShellExecute = false };
            // Must match the port in Page, or every request goes to a server that is not there.
            start.EnvironmentVariables["PORT"] = "8097";
            _host = Process.Start(start);
            try
            {
                // Up to 120 failed tries one second apart, about two minutes; the next failure is
                // not caught and reaches the outer catch.
                for (int attempt = 0; ; attempt++)
                {
                    try
                    {
                        // The first request also makes Mono compile the page, so a success means
                        // the page is ready.
                        Get("");
                        break;
                    }
                    catch (WebException) when (attempt < 120)
                    {
                        Thread.Sleep(1000);
                    }
                }
            }
            catch
            {
                // A host that never answered is still stopped before the error goes on.
                Dispose();
                throw;
            }
        }

        /// <summary>
        /// Gets the page with the given query string.
        /// </summary>
        public string Get(string query)
        {
            return new WebClient().DownloadString(Page + query);
        }

        /// <summary>
        /// Posts the list page back as a browser does: its hidden inputs, the box and the selected roles, and the
        /// apply button.
        /// </summary>
        public string ApplyListSettings(bool enable, params string[] roles)
        {
            string query = "?ListId=" + ListId;
            // Matches the hidden inputs only with attributes in name, id, value order. Values are
            // HTML-decoded so that the view state is posted as the browser would post it.
            var fields = Regex.Matches(Get(query), "<input type=\"hidden\" name=\"([^\"]*)\" id=\"[^\"]*\" value=\"([^\"]*)\"")
                .Cast<Match>()
                .Select(m => new KeyValuePair<string, string>(m.Groups[1].Value, WebUtility.HtmlDecode(m.Groups[2].Value)))
                .Concat(roles.Select(role => new KeyValuePair<string, string>("lbPermissions", role)))
                .ToList();
            // An unticked box posts no field at all, so false adds nothing.
            if (enable)
                fields.Add(new KeyValuePair<string, string>("cbxEnableViewForItems", "on"));
            // The button's own field is what makes the page raise its apply handler.
            fields.Add(new KeyValuePair<string, string>("btnApplyListSettings", "Apply"));
            var client = new WebClient();
            client.Headers[HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded";
            return client.UploadString(Page + query, string.Join("&", fields.Select(f => Uri.EscapeDataString(f.Key) + "=" + Uri.EscapeDataString(f.Value))));
        }

        /// <summary>
        /// Stops nginx and the FastCGI server through the start script's TERM trap.
        /// </summary>
        public void Dispose()
        {
            // TERM instead of Process.Kill, which cannot be trapped, so the script's trap can stop
            // nginx and the FastCGI server.
            Process.Start("kill", "-TERM " + _host.Id).WaitForExit();
            _host.WaitForExit();
        }
    }
}
