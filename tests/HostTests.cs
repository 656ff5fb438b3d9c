/*
 * Tests the running SOAP host as a whole: the first test reads the .cs files under the source
 * tree, takes each class deriving from WebService and checks that its published WSDL lists an
 * operation for every method marked [WebMethod]. The second test passes an unreachable cn and
 * still expects the vehicle and warehouse calls to work.
 */
using System.IO;
using System.Net.Http;
using System.Text.RegularExpressions;
using Xunit;

namespace SwiftExpress.Tests
{
    public class HostTests
    {
        [Fact]
        public void EveryServiceDescribesItsWebMethods()
        {
            // The source tree is four levels up from the working directory, so this test depends
            // on where the runner starts it.
            string src = Path.Combine(Directory.GetCurrentDirectory(), "../../../../src");
            var files = Directory.GetFiles(src, "*.cs", SearchOption.AllDirectories);
            var http = new HttpClient();
            int services = 0;
            foreach (var file in files)
            {
                string code = File.ReadAllText(file);
                // Group 1 is the class name, which is also the .asmx name requested below; only
                // the first such class in a file is matched.
                var service = Regex.Match(code, @"public class (\w+)\s*:\s*(System\.Web\.Services\.)?WebService");
                if (!service.Success) continue;
                services++;
                string wsdl = http.GetStringAsync(Soap.Url + service.Groups[1].Value + ".asmx?wsdl").Result;
                // Group 1 is the method name after the attribute, e.g. "[WebMethod] public DataSet
                // GetVehicle(" yields GetVehicle.
                foreach (Match method in Regex.Matches(code, @"\[WebMethod[^\]]*\]\s*public\s+[\w\.\[\]<>]+\s+(\w+)\s*\("))
                    Assert.Contains($"<wsdl:operation name=\"{method.Groups[1].Value}\">", wsdl);
            }
            // A fixed total, so a service whose declaration no longer matches the pattern fails
            // the test instead of being skipped.
            Assert.Equal(26, services);
        }

        [Fact]
        public void ServicesConnectWithTheirOwnConnectionStringNotTheCallers()
        {
            // A cn that names another server is not used: the services connect with Web.config's connectionString.
            string nowhere = "Server=127.0.0.1,1;Database=SWIFT;User Id=swift;Password=swift;Connect Timeout=3", code = Soap.Unique("V");
            Assert.Equal("OK", Soap.Call("SwiftExpressWSVehicle", "InsertVehicle", ("cn", nowhere), ("codeVehicle", code)).Result);
            var list = Soap.Call("SwiftExpressWSVehicle", "GetVehicle", ("cn", nowhere), ("pResult", ""));
            Assert.Contains(list.Rows, r => r["CODE_VEHICLE"] == code);
            Assert.Equal("OK", Soap.Call("SwiftExpressWSVehicle", "DeleteVehicle", ("cn", nowhere), ("vehicle", code), ("pResult", "")).Result);
            Assert.Equal("", Soap.Call("SwiftExpressWSWarehouse", "Get3plWarehouses", ("cn", nowhere), ("pResult", "")).Out("pResult"));
        }
    }
}
