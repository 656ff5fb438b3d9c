/*
 * Runs vehicles through insert, listing, lookup, update and delete on the vehicle service. It then
 * checks the manifest service's vehicle listing and the answer to a duplicate code.
 */
using System.Linq;
using Xunit;

namespace SwiftExpress.Tests
{
    /// <summary>Vehicles, through SOAP.</summary>
    public class VehicleTests
    {
        const string Vehicle = "SwiftExpressWSVehicle";

        /// <summary>
        /// Every field but code and plate is fixed, and numbers and dates are sent as strings.
        /// </summary>
        static Soap.Response Insert(string code, string plate) =>
            Soap.Call(Vehicle, "InsertVehicle", ("cn", Soap.Cn), ("codeVehicle", code), ("plateVehicle", plate),
                ("classificationVehicle", "CAMION"), ("maximumWeight", "1500"), ("brand", "Isuzu"), ("unit", "KG"),
                ("lastUpdate", "2024-05-01 10:00:00"), ("lastUpdateBy", "TEST"));

        /// <summary>
        /// The vehicle service names its connection argument cn and the other service cs; the codes
        /// come from CODE_VEHICLE.
        /// </summary>
        static string[] Listed(string method, string service = Vehicle) =>
            Soap.Call(service, method, (service == Vehicle ? "cn" : "cs", Soap.Cn), ("pResult", "")).Rows
                .Select(r => r["CODE_VEHICLE"]).ToArray();

        [Fact]
        public void InsertListReadUpdateAndDeleteVehicles()
        {
            string first = Soap.Unique("V"), second = Soap.Unique("V");
            Assert.Equal("OK", Insert(first, "P-100").Result);
            Assert.Equal("OK", Insert(second, "P-200").Result);
            var listed = Listed("GetVehicle");
            Assert.Contains(first, listed);
            Assert.Contains(second, listed);

            // GetIdentity looks a vehicle up by code and must find exactly one row.
            var row = Assert.Single(Soap.Call(Vehicle, "GetIdentity", ("cn", Soap.Cn), ("param", first)).Rows);
            Assert.Equal("P-100", row["PLATE_VEHICLE"]);
            Assert.Equal("Isuzu", row["BRAND"]);

            // UpdateVehicle identifies the vehicle by its code, passed as the vehicle argument.
            Assert.Equal("OK", Soap.Call(Vehicle, "UpdateVehicle", ("cn", Soap.Cn), ("vehicle", first),
                ("plateVehicle", "P-999"), ("classificationVehicle", "PICKUP"), ("maximumWeight", "900"), ("brand", "Hino"),
                ("unit", "KG"), ("lastUpdate", "2024-05-02 10:00:00"), ("lastUpdateBy", "TEST")).Result);
            Assert.Equal("P-999", Soap.Call(Vehicle, "GetIdentity", ("cn", Soap.Cn), ("param", first)).Rows.Single()["PLATE_VEHICLE"]);

            var deleted = Soap.Call(Vehicle, "DeleteVehicle", ("cn", Soap.Cn), ("vehicle", first), ("pResult", ""));
            Assert.Equal("OK", deleted.Result);
            Assert.DoesNotContain(first, Listed("GetVehicle"));
            // The manifest listing must agree with the vehicle service after the delete.
            var all = Listed("GetAllVechile", "SwiftExpressWSManifest");
            Assert.Contains(second, all);
            Assert.DoesNotContain(first, all);

            // Reinserting an existing code is answered with a message as the Result, not with a
            // fault.
            Assert.Equal("Ya existe un registro con el mismo código.", Insert(second, "P-300").Result);
        }
    }
}
