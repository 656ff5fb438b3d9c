/*
 * Exercises the catalog web services end to end through SOAP: each fact inserts rows keyed by
 * codes from Soap.Unique, reads them back through list and GetIdentity methods, updates and
 * deletes them, and then checks the lists again. The private helpers build the argument tuples
 * that each method expects. List and Identity send the connection first under the name cn, ListCs
 * sends it as cs, and List and ListCs add an empty pResult at the end. Insert helpers either
 * return the response Result or assert a null Fault, so facts can chain them. Lists shared with
 * other rows are checked with Subset or Contains, and exact equality is used only where a fresh
 * group, warehouse or filter limits the rows.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Xunit;

namespace SwiftExpress.Tests
{
    /// <summary>Drivers, providers, classifications, customers, visit days and route map, warehouses and locations,
    /// through SOAP.</summary>
    public class CatalogTests
    {
        /// <summary>
        /// Names of the SOAP services passed to Soap.Call. Several facts read an entity back
        /// through a different service than the one that wrote it: drivers through Manifest,
        /// providers through Income, and customers and picking classifications through Picking.
        /// </summary>
        const string Driver = "SwiftExpressWSDriver", Provider = "SwiftExpressWSProvider", Income = "SwiftExpressWSIncome",
            Classification = "SwiftExpressWSClassification", Customer = "SwiftExpressWSCustomer", Picking = "SwiftExpressWSPicking",
            Warehouse = "SwiftExpressWSWarehouse", Location = "SwiftExpressWSLocation", Manifest = "SwiftExpressWSManifest";
        /// <summary>
        /// Invariant culture makes decimals that come back as text, such as "14.6" and "-90.5",
        /// parse the same way on any machine locale.
        /// </summary>
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        /// <summary>
        /// Builds the arguments as cn, then the caller's pairs in their given order, then an empty
        /// pResult, and returns only the response rows. The (object) cast on Soap.Cn is what lets
        /// the array type match the params tuples.
        /// </summary>
        static List<Dictionary<string, string>> List(string service, string method, params (string, object)[] args) =>
            Soap.Call(service, method, new[] { ("cn", (object)Soap.Cn) }.Concat(args).Append(("pResult", "")).ToArray()).Rows;

        /// <summary>
        /// For list methods whose only inputs are the connection, sent under the name cs, and an
        /// empty pResult.
        /// </summary>
        static List<Dictionary<string, string>> ListCs(string service, string method) =>
            Soap.Call(service, method, ("cs", Soap.Cn), ("pResult", "")).Rows;

        /// <summary>
        /// Projects one column out of every row. The dictionary indexer throws KeyNotFoundException
        /// if a row lacks that column, so a renamed column fails the fact here.
        /// </summary>
        static string[] Codes(IEnumerable<Dictionary<string, string>> rows, string column) => rows.Select(r => r[column]).ToArray();

        /// <summary>
        /// No pResult is appended here. Assert.Single fails unless exactly one row comes back, and
        /// it returns that row for the caller to index.
        /// </summary>
        static Dictionary<string, string> Identity(string service, params (string, object)[] args) =>
            Assert.Single(Soap.Call(service, "GetIdentity", new[] { ("cn", (object)Soap.Cn) }.Concat(args).ToArray()).Rows);

        [Fact]
        public void Drivers()
        {
            // Two drivers are created so that, after a is deleted, the fact can show that b
            // survives and only the named driver was removed.
            string a = Soap.Unique("D"), b = Soap.Unique("D");
            foreach (var code in new[] { a, b })
                Assert.Equal("OK", Soap.Call(Driver, "InsertDriver", ("cn", Soap.Cn), ("codeDriver", code), ("nameDriver", "Juan " + code),
                    ("licenseDriver", "L-1"), ("phoneDriver", "5555"), ("classificationDriver", "A"), ("lastUpdate", ""),
                    ("lastUpdateBy", "TEST")).Result);
            // Assert.Subset takes the full list as the superset, so rows left by other facts are
            // allowed as long as both new codes are present.
            Assert.Subset(Codes(List(Driver, "GetDriver"), "CODE_DRIVER").ToHashSet(), new HashSet<string> { a, b });
            Assert.Equal("L-1", Identity(Driver, ("param", a))["LICENSE_DRIVER"]);

            // The update passes the existing code under driver, not codeDriver, and changes every
            // field. The fact then checks only the name.
            Assert.Equal("OK", Soap.Call(Driver, "UpdateDriver", ("cn", Soap.Cn), ("driver", a), ("nameDriver", "Pedro"),
                ("licenseDriver", "L-2"), ("phoneDriver", "6666"), ("classificationDriver", "B"), ("lastUpdate", ""),
                ("lastUpdateBy", "TEST")).Result);
            Assert.Equal("Pedro", Identity(Driver, ("param", a))["NAME_DRIVER"]);

            // Delete reports its status through the pResult out value instead of through Result,
            // which is why Out is read here.
            Assert.Equal("OK", Soap.Call(Driver, "DeleteDriver", ("cn", Soap.Cn), ("driver", a), ("pResult", "")).Out("pResult"));
            // The remaining drivers are read through the Manifest service with a cs connection,
            // which shows that the delete is visible to another service.
            var all = Codes(ListCs(Manifest, "GetAllDriver"), "CODE_DRIVER");
            Assert.Contains(b, all);
            Assert.DoesNotContain(a, all);
        }

        [Fact]
        public void ProvidersAndTheirSearch()
        {
            // The codes are reused as search text below, so they have to be distinct from other
            // providers' codes for the exact-match checks to hold.
            string a = Soap.Unique("P"), b = Soap.Unique("P");
            foreach (var code in new[] { a, b })
                Assert.Equal("OK", Soap.Call(Provider, "InsertProvider", ("cn", Soap.Cn), ("codeProvider", code),
                    ("nameProvider", "Distribuidora Norte"), ("classificationProvider", "LOCAL"),
                    ("contactProvider", "Ana"), ("lastUpdate", ""), ("lastUpdateBy", "TEST")).Result);
            Assert.Subset(Codes(List(Provider, "GetProvider"), "CODE_PROVIDER").ToHashSet(), new HashSet<string> { a, b });
            Assert.Equal("Ana", Identity(Provider, ("param", a))["CONTACT_PROVIDER"]);

            // Renames a to "Acme " followed by a without its first character. The name search
            // further down depends on that layout.
            Assert.Equal("OK", Soap.Call(Provider, "UpdateProvider", ("cn", Soap.Cn), ("provider", a), ("nameProvider", "Acme " + a.Substring(1)),
                ("classificationProvider", "EXTERIOR"), ("contactProvider", "Luis"), ("lastUpdate", ""), ("lastUpdateBy", "TEST")).Result);
            Assert.Equal("Luis", Identity(Provider, ("param", a))["CONTACT_PROVIDER"]);
            Assert.Contains(b, Codes(ListCs(Income, "GetProviders"), "CODE_PROVIDER"));

            // Part of a code, and part of a name.
            Assert.Equal(new[] { b }, Codes(Soap.Call(Income, "GetProvidersByIncome", ("filtro", b.Substring(2, 6)), ("cs", Soap.Cn),
                ("pResult", "")).Rows, "CODE_PROVIDER"));
            // The earlier code search takes six characters from index 2 of b, so codes must be at
            // least eight characters long, or Substring throws. The name search uses the last
            // three letters of the fixed word, a space and the first four characters after a's
            // first character, so it can only match inside the renamed name. Contains tolerates
            // other providers that also match.
            Assert.Contains(a, Codes(Soap.Call(Income, "GetProvidersByIncome", ("filtro", "cme " + a.Substring(1, 4)),
                ("cs", Soap.Cn), ("pResult", "")).Rows, "CODE_PROVIDER"));

            Assert.Equal("OK", Soap.Call(Provider, "DeleteProvider", ("cn", Soap.Cn), ("provider", a), ("pResult", "")).Out("pResult"));
            // After the delete, a must be absent from the same list that showed it at the start.
            Assert.DoesNotContain(a, Codes(List(Provider, "GetProvider"), "CODE_PROVIDER"));
        }

        /// <summary>
        /// Returns Result so callers can assert "OK" or ignore it. The value text is "v" plus the
        /// name, and mpc is sent empty.
        /// </summary>
        static string InsertClassification(string group, string name) =>
            Soap.Call(Classification, "InsertClassification", ("cn", Soap.Cn), ("groupClassification", group),
                ("nameClassification", name), ("priorityClassification", "1"), ("valueTextClassification", "v" + name),
                ("lastUpdate", ""), ("lastUpdateBy", "TEST"), ("mpc", "")).Result;

        /// <summary>
        /// Looks up a classification's CLASSIFICATION key by name within a group. Single throws
        /// InvalidOperationException unless exactly one row matches, so a repeated name in a group
        /// fails here.
        /// </summary>
        static string ClassificationId(string group, string name) =>
            Soap.Call(Classification, "GetIdentity", ("cn", Soap.Cn), ("param", name), ("group", group)).Rows.Single()["CLASSIFICATION"];

        [Fact]
        public void Classifications()
        {
            // A fresh group means GetClassification for it can return only a and b, which is what
            // allows an exact comparison.
            string group = Soap.Unique("G"), a = Soap.Unique("N"), b = Soap.Unique("N");
            Assert.Equal("OK", InsertClassification(group, a));
            Assert.Equal("OK", InsertClassification(group, b));
            // Both sides are sorted before comparing, so the order the service returns rows in
            // does not matter.
            Assert.Equal(new[] { a, b }.OrderBy(x => x), Codes(List(Classification, "GetClassification", ("classification", group)),
                "NAME_CLASSIFICATION").OrderBy(x => x));
            Assert.Contains(b, Codes(List(Classification, "GetAllClassification"), "NAME_CLASSIFICATION"));
            // The id, not the name, is the key that update and delete take.
            string id = ClassificationId(group, a);

            // Group and name are resent unchanged. Priority becomes 5 and the value text becomes
            // "nuevo", and the fact then checks the value text.
            Assert.Equal("OK", Soap.Call(Classification, "UpdateClassification", ("cn", Soap.Cn), ("classification", id),
                ("groupClassification", group), ("nameClassification", a), ("priorityClassification", "5"),
                ("valueTextClassification", "nuevo"), ("lastUpdate", ""), ("lastUpdateBy", "TEST"), ("mpc", "")).Result);
            Assert.Equal("nuevo", Soap.Call(Classification, "GetIdentity", ("cn", Soap.Cn), ("param", a), ("group", group))
                .Rows.Single()["VALUE_TEXT_CLASSIFICATION"]);
            Assert.Equal("OK", Soap.Call(Classification, "DeleteClassification", ("cn", Soap.Cn), ("classification", id),
                ("pResult", "")).Out("pResult"));
            // Deleting a by its id leaves exactly b in the group.
            Assert.Equal(new[] { b }, Codes(List(Classification, "GetClassification", ("classification", group)), "NAME_CLASSIFICATION"));

            // The reception, picking and warehouse-type lists read the groups INCOME, PICKING and WAREHOUSE.
            string income = Soap.Unique("I"), picking = Soap.Unique("K"), type = Soap.Unique("W");
            // One name goes into each of the three fixed groups, so each of the three lists below
            // should show its own name.
            Assert.Equal("OK", InsertClassification("INCOME", income));
            Assert.Equal("OK", InsertClassification("PICKING", picking));
            Assert.Equal("OK", InsertClassification("WAREHOUSE", type));
            Assert.Contains(income, Codes(ListCs(Classification, "GetClassificationReception"), "NAME_CLASSIFICATION"));
            Assert.Contains(picking, Codes(ListCs(Picking, "GetClassificationPicking"), "NAME_CLASSIFICATION"));
            var types = List(Warehouse, "GetWarehouseClasification");
            Assert.Contains(type, Codes(types, "NAME_CLASSIFICATION"));
            // The warehouse-type list must hold only rows of the WAREHOUSE group, whatever other
            // groups contain.
            Assert.All(types, r => Assert.Equal("WAREHOUSE", r["GROUP_CLASSIFICATION"]));
            // Cleanup of the fixed-group rows, looked up again by name. The results are not
            // asserted.
            foreach (var (g, n) in new[] { ("INCOME", income), ("PICKING", picking), ("WAREHOUSE", type) })
                Soap.Call(Classification, "DeleteClassification", ("cn", Soap.Cn), ("classification", ClassificationId(g, n)), ("pResult", ""));
        }

        /// <summary>
        /// Returns Result. Classification and contact are fixed, and only code, name and route
        /// vary.
        /// </summary>
        static string InsertCustomer(string code, string name, string route) =>
            Soap.Call(Customer, "InsertCustomer", ("cn", Soap.Cn), ("codeCustomer", code), ("nameCustomer", name),
                ("classificationCustomer", "A"), ("contactCustomer", "Eva"), ("codeRoute", route), ("lastUpdate", ""),
                ("lastUpdateBy", "TEST")).Result;

        [Fact]
        public void Customers()
        {
            // Both customers share one route code, which is read back through GetIdentity.
            string a = Soap.Unique("C"), b = Soap.Unique("C"), route = Soap.Unique("R");
            Assert.Equal("OK", InsertCustomer(a, "Tienda " + a, route));
            Assert.Equal("OK", InsertCustomer(b, "Tienda " + b, route));
            Assert.Subset(Codes(List(Customer, "GetCustomer"), "CODE_CUSTOMER").ToHashSet(), new HashSet<string> { a, b });
            Assert.Equal(route, Identity(Customer, ("param", a))["CODE_ROUTE"]);

            Assert.Equal("OK", Soap.Call(Customer, "UpdateCustomer", ("cn", Soap.Cn), ("customer", a), ("nameCustomer", "Abarrotes " + a),
                ("classificationCustomer", "B"), ("contactCustomer", "Raul"), ("codeRoute", route), ("lastUpdate", ""),
                ("lastUpdateBy", "TEST")).Result);
            Assert.Equal("Abarrotes " + a, Identity(Customer, ("param", a))["NAME_CUSTOMER"]);
            // The filter is "Abarrotes ", the first five characters of a, and a trailing %. The
            // fact expects a as the only code returned.
            Assert.Equal(new[] { a }, Codes(Soap.Call(Customer, "GetCustomerByIncome", ("filtro", "Abarrotes " + a.Substring(0, 5) + "%"),
                ("cn", Soap.Cn), ("pResult", "")).Rows, "CODE_CUSTOMER"));
            // Customers are also listed by the Picking service, which is read here with a cs
            // connection.
            Assert.Contains(b, Codes(ListCs(Picking, "GetAllCostumers"), "CODE_CUSTOMER"));

            Assert.Equal("OK", Soap.Call(Customer, "DeleteCustomer", ("cn", Soap.Cn), ("customer", a), ("pResult", "")).Out("pResult"));
            // Once deleted, a no longer appears in GetCustomer.
            Assert.DoesNotContain(a, Codes(List(Customer, "GetCustomer"), "CODE_CUSTOMER"));
        }

        [Fact]
        public void CustomerVisitDaysAndRouteMap()
        {
            // Two customers on one fresh route, so route-wide queries below see only these two.
            string monday = Soap.Unique("C"), friday = Soap.Unique("C"), route = Soap.Unique("R");
            InsertCustomer(monday, "Lunes", route);
            InsertCustomer(friday, "Viernes", route);
            // Only the Monday customer gets coordinates, so the route map below is expected to
            // return that one customer with these values.
            Db.Exec("UPDATE SWIFT_CUSTOMERS SET LATITUDE = 14.6, LONGITUDE = -90.5 WHERE CODE_CUSTOMER = @c", ("@c", monday));
            // Sends all seven day flags as "0"/"1" strings in Sunday-first order, and lets only
            // Monday and Friday vary.
            Soap.Response Days(string code, string mon, string fri) => Soap.Call(Customer, "UpdateFrequency", ("cn", Soap.Cn),
                ("sunday", "0"), ("monday", mon), ("tuesday", "0"), ("wednesday", "0"), ("thursday", "0"), ("friday", fri),
                ("saturday", "0"), ("codecustomer", code));
            Assert.Equal("OK", Days(monday, "1", "0").Result);
            Assert.Equal("OK", Days(friday, "0", "1").Result);
            // The frequency lookup must give a single row for the Friday customer, with Monday off
            // and Friday on.
            var days = Assert.Single(List(Customer, "GetFrequencyByCustomer", ("customercode", friday)));
            Assert.Equal(("0", "1"), (days["MONDAY"], days["FRIDAY"]));

            // dias is raw XML of seven int elements with only the second set. In the Sunday-first
            // order used by Days, that is Monday, and the expected result is the Monday customer
            // alone.
            var map = Soap.Call(Customer, "GetLatLngxCustomer", ("cn", Soap.Cn), ("ruta", route), ("frecuencia", 1),
                ("dias", Soap.Raw("<int>0</int><int>1</int><int>0</int><int>0</int><int>0</int><int>0</int><int>0</int>")), ("pResult", ""));
            // Success on this method is reported as the text "Exito" in pResult, not as "OK".
            Assert.Equal("Exito", map.Out("pResult"));
            var row = Assert.Single(map.Rows);
            // The decimals are parsed with the invariant culture and compared as decimal, so 14.6
            // and -90.5 match exactly, without floating-point rounding.
            Assert.Equal((monday, 14.6m, -90.5m), (row["CODE_CUSTOMER"], decimal.Parse(row["LATITUDE"], Inv), decimal.Parse(row["LONGITUDE"], Inv)));

            // The fixed date is a Friday, so the Friday customer must be listed and the Monday one
            // must not.
            var onFriday = Codes(List(Customer, "GetCustomersByDate", ("dtBegin", new DateTime(2024, 6, 7))), "CODE_CUSTOMER");
            Assert.Contains(friday, onFriday);
            Assert.DoesNotContain(monday, onFriday);
        }

        /// <summary>
        /// Serves both insert and update: the code goes under codeWarehouse only when the method is
        /// InsertWarehouse, and under warehouse for any other method. Success is a null Fault, and
        /// the barcode reuses the code.
        /// </summary>
        static void InsertWarehouse(string code, string method, string status, int type, string erp, string threePl) =>
            Assert.Null(Soap.Call(Warehouse, method, ("cn", Soap.Cn), (method == "InsertWarehouse" ? "codeWarehouse" : "warehouse", code),
                ("descriptionWarehouse", "Bodega " + status), ("weatherWarehouse", "SECO"), ("statusWarehouse", status), ("lastUpdate", ""),
                ("lastUpdateBy", "TEST"), ("warehouseextern", 0), ("barcode", code), ("sdescription", "B"), ("type", type), ("erp", erp),
                ("address", "Zona 1"), ("gps", "14.6,-90.5"), ("distributionCenterId", 1), ("codeWarehouse3pl", threePl)).Fault);

        /// <summary>
        /// The codes of a warehouse list method, with optional extra arguments between cn and
        /// pResult.
        /// </summary>
        static string[] WarehouseCodes(string method, params (string, object)[] args) => Codes(List(Warehouse, method, args), "CODE_WAREHOUSE");

        [Fact]
        public void WarehousesAndTheirLists()
        {
            // A presale warehouse is one whose type is the WAREHOUSE classification named PREVENTA.
            InsertClassification("WAREHOUSE", "PREVENTA");
            // The id of the PREVENTA classification becomes the numeric type of warehouse a, which
            // is what puts a in the presale list.
            int presale = int.Parse(ClassificationId("WAREHOUSE", "PREVENTA"));
            string a = Soap.Unique("W"), b = Soap.Unique("W");
            InsertWarehouse(a, "InsertWarehouse", "ACTIVA", presale, "ERP-" + a, "");
            // b is the opposite of a: inactive, type 0, no ERP code, and a 3PL code. It therefore
            // serves as the negative case for the active and ERP lists.
            InsertWarehouse(b, "InsertWarehouse", "INACTIVA", 0, "", "3PL-" + b);
            Assert.Subset(WarehouseCodes("GetWarehouse").ToHashSet(), new HashSet<string> { a, b });
            Assert.Equal("ERP-" + a, Identity(Warehouse, ("param", a))["ERP_WAREHOUSE"]);
            var active = WarehouseCodes("GetWarehouseActive");
            Assert.Contains(a, active);
            Assert.DoesNotContain(b, active);
            Assert.Contains(a, WarehouseCodes("GetWarehousePreSale"));
            Assert.Contains(a, WarehouseCodes("GetWarehouseErp"));
            Assert.DoesNotContain(b, WarehouseCodes("GetWarehouseErp"));
            // Filtering Get3plWarehouses by b's code returns exactly b.
            Assert.Equal(new[] { b }, Codes(Soap.Call(Warehouse, "Get3plWarehouses", ("cn", Soap.Cn), ("pResult", ""), ("codeWarehouse", b)).Rows,
                "CODE_WAREHOUSE"));

            // The login is made with a. The list excludes a and includes b.
            var notAssigned = WarehouseCodes("GetWarehouseNotAsign", ("login", Make.User(a)));
            Assert.Contains(b, notAssigned);
            Assert.DoesNotContain(a, notAssigned);

            // The same helper, called as UpdateWarehouse, switches b to ACTIVA, and GetIdentity
            // confirms the change.
            InsertWarehouse(b, "UpdateWarehouse", "ACTIVA", 0, "", "3PL-" + b);
            Assert.Equal("ACTIVA", Identity(Warehouse, ("param", b))["STATUS_WAREHOUSE"]);
            Assert.Equal("OK", Soap.Call(Warehouse, "DeleteWarehouse", ("cn", Soap.Cn), ("warehouse", b), ("pResult", "")).Out("pResult"));
            Assert.DoesNotContain(b, WarehouseCodes("GetWarehouse"));
        }

        static void SaveLocation(string method, string code, string warehouse, string hall) =>
            Assert.Null(Soap.Call(Location, method, ("cn", Soap.Cn), (method == "InsertLocation" ? "codeLocation" : "location", code),
                ("codeWarehouse", warehouse), ("classificationLocation", "RACK"), ("hallLocation", hall), ("allowPicking", "1"),
                ("lastUpdate", ""), ("lastUpdateBy", "TEST"), ("barcode", code), ("descripcion", "Ubicación " + code), ("rack", "R1"),
                ("columna", "C1"), ("nivel", "N1"), ("metrosCuadrados", 2.5), ("pizo", "1"), ("almacenamiento", "1"),
                ("permiteReubicacion", "0"), ("estatusUbicacion", "ACTIVA")).Fault);

        [Fact]
        public void Locations()
        {
            // A dedicated warehouse means GetLocation for it returns only a and b, compared after
            // sorting.
            string warehouse = Soap.Unique("W"), a = Soap.Unique("L"), b = Soap.Unique("L");
            InsertWarehouse(warehouse, "InsertWarehouse", "ACTIVA", 0, "", "");
            SaveLocation("InsertLocation", a, warehouse, "H1");
            SaveLocation("InsertLocation", b, warehouse, "H1");
            Assert.Subset(Codes(List(Location, "GetAllLocation"), "CODE_LOCATION").ToHashSet(), new HashSet<string> { a, b });
            Assert.Equal(new[] { a, b }.OrderBy(x => x), Codes(List(Location, "GetLocation", ("codeWarehouse", warehouse)), "CODE_LOCATION")
                .OrderBy(x => x));
            // Location identity needs the warehouse code as well as the location code.
            Assert.Equal("1", Identity(Location, ("param", a), ("codeWarehouse", warehouse))["ALLOW_PICKING"]);

            // Update through the same helper changes only the hall, from H1 to H9.
            SaveLocation("UpdateLocation", a, warehouse, "H9");
            Assert.Equal("H9", Identity(Location, ("param", a), ("codeWarehouse", warehouse))["HALL_LOCATION"]);
            Assert.Equal("OK", Soap.Call(Location, "DeleteLocation", ("cn", Soap.Cn), ("location", a), ("pResult", "")).Out("pResult"));
            // Deleting a leaves exactly b in the warehouse.
            Assert.Equal(new[] { b }, Codes(List(Location, "GetLocation", ("codeWarehouse", warehouse)), "CODE_LOCATION"));
        }

        [Fact]
        public void RefusedDeletes()
        {
            // A warehouse that has locations is not deleted, and the answer says why.
            string warehouse = Soap.Unique("W"), location = Soap.Unique("L");
            // The warehouse gets one location, which is enough for the delete below to be refused.
            InsertWarehouse(warehouse, "InsertWarehouse", "ACTIVA", 0, "", "");
            SaveLocation("InsertLocation", location, warehouse, "H1");
            var refused = Soap.Call(Warehouse, "DeleteWarehouse", ("cn", Soap.Cn), ("warehouse", warehouse), ("pResult", ""));
            // The refusal arrives as text in Result, and the fact requires the word "ubicaciones"
            // in it. The next line confirms the warehouse still exists.
            Assert.Contains("ubicaciones", refused.Result);
            Assert.Single(Soap.Call(Warehouse, "GetIdentity", ("cn", Soap.Cn), ("param", warehouse)).Rows);

            // DeleteCustomer without pResult answers a SOAP fault.
            string customer = Soap.Unique("C");
            // This customer's route is the literal "R", not a fresh code.
            InsertCustomer(customer, "Sin resultado", "R");
            // pResult is left out on purpose. The response carries a Fault naming
            // ArgumentNullException, and the customer must still be found afterwards.
            var fault = Soap.Call(Customer, "DeleteCustomer", ("cn", Soap.Cn), ("customer", customer));
            Assert.Contains("ArgumentNullException", fault.Fault);
            Assert.Single(Soap.Call(Customer, "GetIdentity", ("cn", Soap.Cn), ("param", customer)).Rows);
        }
    }
}
