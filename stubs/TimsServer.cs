// Stand-in for the TIMS map service, the ArcGIS service of road projects that Methods.getTIMSPIDProp
// asks at a fixed address, which can't be reached here. An HTTP server on 127.0.0.1 that answers the
// layer queries the program sends (where=PID_NBR=pid, outFields=field, f=json) from the projects in
// a tab-separated data file (tims-projects.tsv: layer, then one column per field). The program's
// fixed address reaches it through the proxy setting (http_proxy) pointed at it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json;

namespace TIMS
{
    public class TimsServer : IDisposable
    {
        private readonly TcpListener listener;
        private readonly string[] fields;
        private readonly List<string[]> projects;

        /// <summary>
        /// Reads the data file and starts serving on 127.0.0.1:port (0 takes a free port).
        /// </summary>
        public TimsServer(int port, string dataFile)
        {
            string[] lines = File.ReadAllLines(dataFile).Where(line => line.Trim() != "").ToArray();
            fields = lines[0].Split('\t');
            projects = lines.Skip(1).Select(line => line.Split('\t')).ToList();

            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            new Thread(serve) { IsBackground = true }.Start();
        }

        public int Port
        {
            get { return ((IPEndPoint)listener.LocalEndpoint).Port; }
        }

        public void Dispose()
        {
            listener.Stop();
        }

        private void serve()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = listener.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return; // stopped
                }
                using (client)
                using (NetworkStream stream = client.GetStream())
                {
                    StreamReader reader = new StreamReader(stream, Encoding.ASCII);
                    // Through a proxy the request line names the whole address: GET http://host/path?query HTTP/1.1
                    string[] request = (reader.ReadLine() ?? "").Split(' ');
                    while (!string.IsNullOrEmpty(reader.ReadLine()))
                    {
                    }

                    string body = request.Length > 1 ? answer(new Uri(new Uri("http://localhost"), request[1])) : null;
                    byte[] content = Encoding.UTF8.GetBytes(body ?? "");
                    byte[] head = Encoding.ASCII.GetBytes((body == null ? "HTTP/1.1 404 Not Found" : "HTTP/1.1 200 OK") +
                        "\r\nContent-Type: application/json; charset=utf-8\r\nContent-Length: " + content.Length + "\r\nConnection: close\r\n\r\n");
                    stream.Write(head, 0, head.Length);
                    stream.Write(content, 0, content.Length);
                }
            }
        }

        /// <summary>
        /// The layer query's JSON answer: one feature, holding the asked field, for each project of
        /// that layer with that PID. Null for any other request.
        /// </summary>
        private string answer(Uri address)
        {
            Match layer = Regex.Match(address.AbsolutePath, @"/TIMS/Projects/MapServer/(\d+)/query$");
            Dictionary<string, string> query = address.Query.TrimStart('?').Split('&')
                .Select(pair => pair.Split(new[] { '=' }, 2))
                .GroupBy(pair => pair[0])
                .ToDictionary(group => group.Key, group => Uri.UnescapeDataString(group.First().Length > 1 ? group.First()[1] : ""));
            Match pid = Regex.Match(query.ContainsKey("where") ? query["where"] : "", @"^PID_NBR=(\d+)$");
            int field = Array.IndexOf(fields, query.ContainsKey("outFields") ? query["outFields"] : "");
            if (!layer.Success || !pid.Success || field < 1)
            {
                return null;
            }

            var features = projects
                .Where(project => project[0] == layer.Groups[1].Value && project[Array.IndexOf(fields, "PID_NBR")] == pid.Groups[1].Value)
                .Select(project => new { attributes = new Dictionary<string, string> { { fields[field], project[field] } } });
            return JsonConvert.SerializeObject(new { features });
        }
    }
}
