// Plain stand-in for the GST access point (GST network returns, e-invoice and e-way bill portals),
// which can't be had here: it listens on this machine and refuses every request.
using System;
using System.IO;
using System.Net;
using System.Text;

namespace GSTPortal
{
    /// <summary>
    /// Listens on the address given (default http://127.0.0.1:8160/, the address Focus.GSTN.API's
    /// GSTNServer setting falls back to) and answers each request, whatever its path, with status 0
    /// and one error saying the GST network is not reachable from this machine.
    /// </summary>
    public static class Program
    {
        private const string ANSWER = "{\"status\":0,\"status_from\":0,\"data\":null,\"error\":[{\"code\":\"STANDIN\",\"desc\":\"The GST network is not reachable from this machine.\"}]}";

        public static void Main(string[] args)
        {
            string sPrefix = args.Length > 0 ? args[0] : "http://127.0.0.1:8160/";
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(sPrefix);
            listener.Start();
            Console.WriteLine("GST portal stand-in on " + sPrefix);
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                using (StreamReader reader = new StreamReader(context.Request.InputStream))
                {
                    reader.ReadToEnd();
                }
                byte[] bytes = Encoding.UTF8.GetBytes(ANSWER);
                context.Response.ContentType = "application/json";
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }
    }
}
