/*
 * Builds catalog rows (users, providers, customers, SKUs) by calling each insert web method with
 * the shared connection, asserting the call answers "OK" and returning the generated code so a
 * test can refer to the row. Descriptions are that code behind a fixed prefix ("Operador",
 * "Vendedor", "Proveedor", "Tienda", "Producto"), and other tests assert on those exact texts.
 */
using Xunit;

namespace SwiftExpress.Tests
{
    /// <summary>The catalog rows that the tests start from, written through the services as a caller would.</summary>
    public static class Make
    {
        /// <summary>A user whose password is "pw-" + its login; with a seller code, that seller (route "R" + code).</summary>
        public static string User(string defaultWarehouse = "", string presaleWarehouse = "", string seller = "")
        {
            string login = Soap.Unique("U");
            // With no seller, sellerroute and relatedseller are sent empty; with seller "7" the
            // route is "R7" and the name "Vendedor 7". Both warehouses are passed through as
            // given, empty by default.
            Assert.Equal("OK", Soap.Call("SwiftExpressWSUsers", "InsertClientLocal", ("cn", Soap.Cn), ("login", login),
                ("namesuser", seller == "" ? "Operador " + login : "Vendedor " + seller), ("typeuser", "OPER"),
                ("password", "pw-" + login), ("codeenterprise", "ENT"), ("image", ""), ("sellerroute", seller == "" ? "" : "R" + seller),
                ("relatedseller", seller), ("usertype", "OPER"), ("defaultwherehouse", defaultWarehouse),
                ("presalewherehouse", presaleWarehouse), ("userrole", "1"), ("usePackUnit", 0), ("zoneId", 0)).Result);
            return login;
        }

        public static string Provider()
        {
            string code = Soap.Unique("P");
            // lastUpdate is sent as an empty string, with "TEST" as the updating user.
            Assert.Equal("OK", Soap.Call("SwiftExpressWSProvider", "InsertProvider", ("cn", Soap.Cn), ("codeProvider", code),
                ("nameProvider", "Proveedor " + code), ("classificationProvider", "LOCAL"), ("contactProvider", "Ana"),
                ("lastUpdate", ""), ("lastUpdateBy", "TEST")).Result);
            return code;
        }

        /// <summary>
        /// Customers go on route "R1" unless a test needs its own route, as the manifest test does.
        /// </summary>
        public static string Customer(string route = "R1")
        {
            string code = Soap.Unique("C");
            Assert.Equal("OK", Soap.Call("SwiftExpressWSCustomer", "InsertCustomer", ("cn", Soap.Cn), ("codeCustomer", code),
                ("nameCustomer", "Tienda " + code), ("classificationCustomer", "A"), ("contactCustomer", "Eva"),
                ("codeRoute", route), ("lastUpdate", ""), ("lastUpdateBy", "TEST")).Result);
            return code;
        }

        /// <summary>
        /// cost travels as the price text; InventoryTests multiplies on-hand quantities by it (5 ×
        /// "2.5" = 12.5).
        /// </summary>
        public static string Sku(string provider = "", string cost = "2.5")
        {
            string code = Soap.Unique("S");
            Assert.Equal("OK", Soap.Call("SwiftExpressWssku", "InsertSku", ("cn", Soap.Cn), ("codeSku", code),
                ("descriptionSku", "Producto " + code), ("codeProvider", provider), ("price", cost)).Result);
            return code;
        }
    }
}
