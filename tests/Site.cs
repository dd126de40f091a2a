/*
 * Runs a private copy of the web project as its own ASP.NET application: the constructor copies
 * src into a fresh temp folder and puts the test assembly in its bin, Start creates an application
 * there and returns a Host proxy inside it, and Dispose deletes the folder. Host turns Get, Post
 * and Run into work inside the application.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Web;
using System.Web.Hosting;

namespace Nebulosa.Tests
{
    /// <summary>
    /// A copy of the site in src/ with an empty App_Data, run as an ASP.NET application of its own.
    /// </summary>
    public class Site : IDisposable
    {
        /// <summary>
        /// Found four levels above the test run's base directory, so it holds only for that build
        /// layout.
        /// </summary>
        static readonly string Source = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../src"));

        public readonly string Folder = Path.Combine(Path.GetTempPath(), "nebulosa-" + Guid.NewGuid());

        public Site()
        {
            foreach (string file in Directory.GetFiles(Source, "*", SearchOption.AllDirectories))
            {
                // Drops Source and its separator, e.g. "/x/src/Views/a.cshtml" becomes
                // "Views/a.cshtml".
                string relative = file.Substring(Source.Length + 1);
                // Leaving App_Data out means each Site starts with no store file.
                if (relative.StartsWith("App_Data") || relative.StartsWith("obj")) continue;
                string target = Path.Combine(Folder, relative);
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target);
            }
            // The folder exists but the store file does not, which the invalid-post test checks.
            Directory.CreateDirectory(Path.GetDirectoryName(StorePath));
            string tests = typeof(Host).Assembly.Location;
            // CreateApplicationHost loads Host's type from the new application's bin, so the test
            // assembly has to be there.
            File.Copy(tests, Path.Combine(Folder, "bin", Path.GetFileName(tests)));
        }

        public string StorePath { get { return Path.Combine(Folder, "App_Data", "nebulosa.ndb"); } }

        /// <summary>
        /// Starts the application, as the server does when it gets its first request.
        /// </summary>
        public Host Start()
        {
            // Each call makes a new application domain over the same Folder, which is how tests
            // simulate a restart.
            return (Host)ApplicationHost.CreateApplicationHost(typeof(Host), "/", Folder);
        }

        public void Dispose()
        {
            Directory.Delete(Folder, true);
        }
    }

    /// <summary>
    /// Lives inside the application and sends it requests through the ASP.NET pipeline.
    /// </summary>
    public class Host : MarshalByRefObject
    {
        public string Get(string page)
        {
            return Send(page, "GET", null);
        }

        public string Post(string page, string form)
        {
            return Send(page, "POST", Encoding.UTF8.GetBytes(form));
        }

        /// <summary>
        /// Runs a job inside the application, under an HttpContext of its own as a request has.
        /// </summary>
        public string Run(Func<string> job)
        {
            HttpContext.Current = new HttpContext(new SimpleWorkerRequest("", "", new StringWriter()));
            return job();
        }

        string Send(string page, string verb, byte[] body)
        {
            StringWriter output = new StringWriter();
            Request request = new Request(page, verb, body, output);
            HttpRuntime.ProcessRequest(request);
            // ProcessRequest can finish on another thread, so this waits for EndOfRequest to set
            // Done, at most two minutes, then returns whatever was written.
            request.Done.WaitOne(TimeSpan.FromMinutes(2));
            return output.ToString();
        }

        public override object InitializeLifetimeService()
        {
            // A null lease keeps the proxy from expiring while a test still holds it.
            return null;
        }
    }

    class Request : SimpleWorkerRequest
    {
        readonly string verb;
        readonly byte[] body;
        public readonly ManualResetEvent Done = new ManualResetEvent(false);

        public Request(string page, string verb, byte[] body, TextWriter output) : base(page, "", output)
        {
            this.verb = verb;
            this.body = body;
        }

        public override string GetHttpVerbName() { return verb; }

        public override string GetKnownRequestHeader(int index)
        {
            if (body == null) return base.GetKnownRequestHeader(index);
            // Only requests with a body get these headers, so the runtime parses a POST body as
            // form fields.
            if (index == HeaderContentType) return "application/x-www-form-urlencoded";
            if (index == HeaderContentLength) return body.Length.ToString();
            return base.GetKnownRequestHeader(index);
        }

        public override byte[] GetPreloadedEntityBody() { return body; }

        /// <summary>
        /// The whole body is handed over at once, so the runtime asks for no more of it.
        /// </summary>
        public override bool IsEntireEntityBodyIsPreloaded() { return true; }

        public override void EndOfRequest()
        {
            base.EndOfRequest();
            Done.Set();
        }
    }
}
