/*
 * Builds SOAP 1.1 envelopes from named arguments, posts them to the .asmx services under Url, and
 * wraps each reply in a Response. The Response exposes the fault string, the method's Result
 * element, its out elements and any DataSet rows. Db opens a fresh MariaDB connection per call so
 * tests can seed and remove rows directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Security;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using MySqlConnector;

namespace SwiftExpress.Tests
{
    /// <summary>Posts SOAP 1.1 requests to the services through nginx, as their callers do.</summary>
    public static class Soap
    {
        /// <summary>
        /// Must end in a slash, since Call appends the service name and ".asmx" directly.
        /// </summary>
        public static readonly string Url = Environment.GetEnvironmentVariable("SWIFT_URL") ?? "http://127.0.0.1:8091/";
        /// <summary>
        /// Passed as an argument to the web methods rather than used to connect from here; host and
        /// port are joined with a comma.
        /// </summary>
        public static readonly string Cn = "Server=127.0.0.1," + (Environment.GetEnvironmentVariable("TDS_PORT") ?? "1433")
            + ";Database=SWIFT;User Id=swift;Password=swift;";
        static readonly XNamespace Ns = "http://tempuri.org/";
        /// <summary>
        /// One client is shared by every call; the long timeout covers slow service calls.
        /// </summary>
        static readonly HttpClient Http = new HttpClient { Timeout = TimeSpan.FromSeconds(120) };

        public sealed class RawXml
        {
            public string Xml;
        }

        public static RawXml Raw(string xml) => new RawXml { Xml = xml };

        /// <summary>
        /// Returns the prefix plus 10 minus its length hex digits, ten characters in all:
        /// Unique("S") gives "S" and nine digits. A prefix longer than ten makes the length
        /// negative and throws.
        /// </summary>
        public static string Unique(string prefix) => prefix + Guid.NewGuid().ToString("N").Substring(0, 9 - prefix.Length + 1);

        public static Response Call(string service, string method, params (string Name, object Value)[] args)
        {
            var body = new StringBuilder();
            foreach (var (name, value) in args)
            {
                // A null value leaves its element out of the envelope entirely.
                if (value == null) continue;
                // DateTime is matched before IFormattable so its fixed format wins. Numbers use
                // the invariant culture. Only the fallback strings are XML-escaped, so "<grid>"
                // arrives as text while RawXml is inserted as markup.
                string text = value switch
                {
                    RawXml raw => raw.Xml,
                    bool b => b ? "true" : "false",
                    DateTime d => d.ToString("yyyy-MM-ddTHH:mm:ss"),
                    IFormattable f => f.ToString(null, System.Globalization.CultureInfo.InvariantCulture),
                    _ => SecurityElement.Escape(value.ToString())
                };
                body.Append($"<{name}>{text}</{name}>");
            }
            string envelope = "<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\">"
                + $"<soap:Body><{method} xmlns=\"http://tempuri.org/\">{body}</{method}></soap:Body></soap:Envelope>";
            var request = new HttpRequestMessage(HttpMethod.Post, Url + service + ".asmx")
            {
                Content = new StringContent(envelope, Encoding.UTF8, "text/xml")
            };
            request.Headers.Add("SOAPAction", $"\"http://tempuri.org/{method}\"");
            // The HTTP status is not checked, so a fault body is parsed like any other reply; a
            // body that is not XML makes XDocument.Parse throw.
            var answer = Http.Send(request);
            string xml = answer.Content.ReadAsStringAsync().Result;
            return new Response(method, XDocument.Parse(xml));
        }

        public sealed class Response
        {
            readonly XElement response;
            readonly XElement result;

            public Response(string method, XDocument document)
            {
                // Found by local name anywhere in the reply; its faultstring child is unqualified.
                var fault = document.Descendants().FirstOrDefault(e => e.Name.LocalName == "Fault");
                Fault = fault?.Element("faultstring")?.Value;
                response = document.Descendants(Ns + method + "Response").FirstOrDefault();
                result = response?.Element(Ns + method + "Result");
            }

            public string Fault { get; }
            /// <summary>
            /// True when the reply has no Result element, as when a fault replaces the response.
            /// </summary>
            public bool IsNull => result == null;
            public string Result => result?.Value;
            public string ResultXml => result == null ? null : string.Concat(result.Nodes().Select(n => n.ToString()));
            /// <summary>
            /// Reads an out or ref parameter such as pResult, which the reply carries beside the
            /// Result element.
            /// </summary>
            public string Out(string name) => response?.Element(Ns + name)?.Value;

            public List<List<Dictionary<string, string>>> Tables
            {
                get
                {
                    // A DataSet result holds a schema element and a diffgram; the diffgram's first
                    // child is the data set, whose children are rows named after their tables.
                    var data = result?.Elements().FirstOrDefault(e => e.Name.LocalName == "diffgram")?.Elements().FirstOrDefault();
                    if (data == null) return new List<List<Dictionary<string, string>>>();
                    // Grouping by row name gives one list per table, in order of first appearance.
                    // Each row maps column names to text, and a column missing from the row XML is
                    // missing from its dictionary, so indexing it throws.
                    return data.Elements().GroupBy(e => e.Name.LocalName)
                        .Select(g => g.Select(row => row.Elements().ToDictionary(c => c.Name.LocalName, c => c.Value)).ToList())
                        .ToList();
                }
            }

            public List<Dictionary<string, string>> Rows => Tables.FirstOrDefault() ?? new List<Dictionary<string, string>>();
        }
    }

    /// <summary>The SWIFT database in MariaDB, for the rows that no web method writes.</summary>
    public static class Db
    {
        public static readonly string Cs = "Server=127.0.0.1;Port=3306;Database=SWIFT;User Id=swift;Password=swift;AllowUserVariables=true";

        /// <summary>
        /// Returns the affected row count; parameter names are bound as given, including the @
        /// sign.
        /// </summary>
        public static int Exec(string sql, params (string Name, object Value)[] args)
        {
            using var connection = new MySqlConnection(Cs);
            connection.Open();
            using var command = new MySqlCommand(sql, connection);
            foreach (var (name, value) in args) command.Parameters.AddWithValue(name, value);
            return command.ExecuteNonQuery();
        }

        public static List<Dictionary<string, object>> Rows(string sql, params (string Name, object Value)[] args)
        {
            using var connection = new MySqlConnection(Cs);
            connection.Open();
            using var command = new MySqlCommand(sql, connection);
            foreach (var (name, value) in args) command.Parameters.AddWithValue(name, value);
            using var reader = command.ExecuteReader();
            var rows = new List<Dictionary<string, object>>();
            while (reader.Read())
            {
                var row = new Dictionary<string, object>();
                // DBNull becomes null, and other values keep their provider types, so callers
                // convert IDs with Convert.
                for (int i = 0; i < reader.FieldCount; i++) row[reader.GetName(i)] = reader.IsDBNull(i) ? null : reader.GetValue(i);
                rows.Add(row);
            }
            return rows;
        }
    }
}
