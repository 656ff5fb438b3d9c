/*
 * Drives the login, user and query-list services end to end, checking each write by reading it
 * back through a listing method. Records get names from Soap.Unique so runs do not collide. Zones
 * and query lists are seeded straight into the database with Db, and the tests delete their users,
 * zones and query lists at the end.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace SwiftExpress.Tests
{
    /// <summary>Sign-in and session, user administration and query lists, through SOAP.</summary>
    public class UserTests
    {
        const string Login = "SwiftExpressWSLogin", Users = "SwiftExpressWSUsers", Query = "SwiftExpressWSQueryList";

        /// <summary>
        /// Creates a user through the local insert, which takes the connection string. A non-empty
        /// seller also gets route "R" plus the seller code, while an empty seller leaves both
        /// blank.
        /// </summary>
        static Soap.Response InsertLocal(string login, string name, string seller, string userType, int zone) =>
            Soap.Call(Users, "InsertClientLocal", ("cn", Soap.Cn), ("login", login), ("namesuser", name), ("typeuser", "OPER"),
                ("password", "pw"), ("codeenterprise", "ENT"), ("image", ""), ("sellerroute", seller == "" ? "" : "R" + seller),
                ("relatedseller", seller), ("usertype", userType), ("defaultwherehouse", ""), ("presalewherehouse", ""),
                ("userrole", "1"), ("usePackUnit", 0), ("zoneId", zone));

        /// <summary>
        /// Every session method takes the same four arguments, so only the method, login and
        /// session id vary.
        /// </summary>
        static Soap.Response Session(string method, string login, string session) =>
            Soap.Call(Login, method, ("loginId", login), ("sessionId", session), ("result", ""), ("cn", Soap.Cn));

        /// <summary>
        /// Returns null when the login is not listed, which the deletion check relies on.
        /// </summary>
        static Dictionary<string, string> UserRow(string login) =>
            Soap.Call(Users, "GetUsers", ("cs", Soap.Cn), ("pResult", "")).Rows.FirstOrDefault(r => r["LOGIN"] == login);

        [Fact]
        public void SignInReadSettingsAndKeepASession()
        {
            var login = Soap.Call(Login, "Login", ("cn", Soap.Cn), ("user", "ADMIN"), ("pass", "admin123"),
                ("ipAddress", "127.0.0.1"), ("pResult", ""), ("deviceId", "T1"));
            // A successful login answers exactly one user row, carrying the role name.
            var user = Assert.Single(login.Rows);
            Assert.Equal("ADMINISTRADOR", user["NAME_ROLE"]);
            var privileges = Soap.Call(Login, "ObtenerPrivilegios", ("cn", Soap.Cn), ("user", "ADMIN"), ("pResult", ""));
            Assert.Contains(privileges.Rows, r => r["PRIVILEGE_ID"] == "QUERY_LIST");
            // Result is the raw string of the reply, so the decimal count is compared as "2", not
            // as a number.
            Assert.Equal("Q", Soap.Call(Login, "ObtenerSimboloDeMonedaPorDefecto", ("cn", Soap.Cn), ("pResult", "")).Result);
            Assert.Equal("2", Soap.Call(Login, "ObtenerConfiguracionDeDecimales", ("cn", Soap.Cn), ("pResult", "")).Result);

            string session = Soap.Unique("S");
            // The update answers one row echoing the stored id, which must equal the ten-character
            // id sent.
            Assert.Equal(session, Assert.Single(Session("UpdateSessionIdFromUser", "ADMIN", session).Rows)["SESSION_ID"]);
            // STATUS 1 means the id matches the user's stored session.
            Assert.Equal("1", Session("ValidateSessionUser", "ADMIN", session).Rows[0]["STATUS"]);
            Assert.Equal("1", Session("ValidateIfIsActiveSessionId", "ADMIN", session).Rows[0]["Resultado"]);
            Assert.Equal("1", Soap.Call(Login, "DeleteSessionFromUser", ("loginId", "ADMIN"), ("result", ""), ("cn", Soap.Cn)).Rows[0]["STATUS"]);
            // After DeleteSessionFromUser the same id is no longer active and answers -1.
            Assert.Equal("-1", Session("ValidateIfIsActiveSessionId", "ADMIN", session).Rows[0]["Resultado"]);
        }

        [Fact]
        public void CreateUpdateListAndDeleteUsers()
        {
            // Two zones let the central update move the user away and the local update move it
            // back.
            string central = Soap.Unique("C"), local = Soap.Unique("L"), seller = Soap.Unique("V"), zone = Soap.Unique("Z"), zone2 = Soap.Unique("Z");
            Db.Exec("INSERT INTO SWIFT_ZONE (CODE_ZONE, DESCRIPTION_ZONE) VALUES (@z, 'Zona de prueba'), (@y, 'Zona nueva')", ("@z", zone), ("@y", zone2));
            var zones = Soap.Call(Users, "GetAllZones", ("cs", Soap.Cn), ("pResult", "")).Rows;
            // ZONE_ID is assigned by the database, so it is found through GetAllZones by the
            // unique code; Single throws if the code is listed twice or not at all.
            int zoneId = int.Parse(zones.Single(r => r["CODE_ZONE"] == zone)["ZONE_ID"]);
            int zone2Id = int.Parse(zones.Single(r => r["CODE_ZONE"] == zone2)["ZONE_ID"]);

            // The central insert takes no connection string and sets the correlative explicitly,
            // which the read below checks as "7".
            Assert.Equal("OK", Soap.Call(Users, "InsertClient", ("login", central), ("namesuser", "Central"), ("typeuser", "OPER"),
                ("password", "pw"), ("codeenterprise", "ENT"), ("usercorrelative", 7), ("image", ""), ("sellerroute", ""),
                ("relatedseller", ""), ("usertype", "OPER"), ("defaultwherehouse", ""), ("presalewherehouse", ""),
                ("userrole", "1"), ("usePackUnit", 0)).Result);
            Assert.Equal("OK", InsertLocal(local, "Local", "", "VEN", zoneId).Result);
            Assert.Equal("7", UserRow(central)["USER_CORRELATIVE"]);
            // CORRELATIVE from this read is reused for both updates, which identify the user by it
            // together with the login.
            var row = UserRow(local);
            Assert.Equal(zone, row["CODE_ZONE"]);

            // Central update makes the local user a presale seller in the new zone; the local update moves its route and zone back.
            Assert.Equal("OK", Soap.Call(Users, "UpdateUser", ("name", "Local B"), ("login", local), ("password", ""),
                ("correlative", int.Parse(row["CORRELATIVE"])), ("image", ""), ("userType", "PRE"), ("relatedSeller", seller),
                ("defaultWarehouse", ""), ("presaleWarehouse", ""), ("userRole", 1), ("sellerRoute", "R1"), ("usePackUnit", 1),
                ("zoneId", zone2Id)).Result);
            Assert.Equal(zone2, UserRow(local)["CODE_ZONE"]);
            Assert.Equal("OK", Soap.Call(Users, "UpdateUserLocal", ("name", "Local C"), ("login", local), ("password", "pw2"),
                ("correlative", int.Parse(row["CORRELATIVE"])), ("image", ""), ("userType", "PRE"), ("relatedSeller", seller),
                ("defaultWarehouse", ""), ("presaleWarehouse", ""), ("userRole", 1), ("sellerRoute", "R2"), ("cs", Soap.Cn),
                ("usePackUnit", 1), ("zoneId", zoneId)).Result);
            // Re-read after the local update: the new name and the original zone must both have
            // been written.
            row = UserRow(local);
            Assert.Equal(("Local C", zone), (row["NAME_USER"], row["CODE_ZONE"]));

            // The relatedSeller code keys exactly one seller row, whose route must be the R2 sent
            // in the last update.
            var sellers = Soap.Call(Users, "GetSellers", ("cn", Soap.Cn), ("pResult", "")).Rows;
            Assert.Equal("R2", sellers.Single(r => r["SELLER_CODE"] == seller)["SELLER_ROUTE"]);
            Assert.Contains(Soap.Call(Users, "GetPresaleSellers", ("cn", Soap.Cn), ("pResult", "")).Rows, r => r["LOGIN"] == local);
            // Seller users include the local user, now PRE, and leave out the central OPER user.
            var sellerUsers = Soap.Call(Users, "GetSellerUsers", ("cs", Soap.Cn), ("pResult", "")).Rows;
            Assert.Contains(sellerUsers, r => r["LOGIN"] == local);
            Assert.DoesNotContain(sellerUsers, r => r["LOGIN"] == central);

            // DeleteRouteUsers removes a user by login, after which UserRow finds nothing.
            foreach (var login in new[] { local, central })
                Assert.Equal("OK", Soap.Call(Users, "DeleteRouteUsers", ("login", login), ("cn", Soap.Cn)).Result);
            Assert.Null(UserRow(local));
            // This cleanup is not in a finally, so it runs only when every assertion above passes.
            Db.Exec("DELETE FROM SWIFT_ZONE WHERE CODE_ZONE IN (@z, @y)", ("@z", zone), ("@y", zone2));
        }

        [Fact]
        public void ListRunGrantAndLayoutAQueryList()
        {
            string name = Soap.Unique("Q");
            Db.Exec("INSERT INTO SWIFT_QUERY_LIST (NAME_QUERY, QUERY) VALUES (@n, 'SELECT LOGIN, NAME_USER FROM SWIFT_USERS')", ("@n", name));
            // The database assigns the ID, so it is read back by the unique name; Convert accepts
            // whatever integer type the provider returns.
            int id = System.Convert.ToInt32(Db.Rows("SELECT ID FROM SWIFT_QUERY_LIST WHERE NAME_QUERY = @n", ("@n", name))[0]["ID"]);
            // The finally removes the query list even when an assertion fails.
            try
            {
                Assert.Contains(Soap.Call(Query, "GetTeam", ("cn", Soap.Cn), ("pResult", "")).Rows, r => r["ROLE_ID"] == "1");
                // Grants role 1; the method answers OK both as its Result and in the pResult out
                // element, which Out reads.
                var grant = Soap.Call(Query, "InsertUpdatePermissionsQuery", ("cn", Soap.Cn), ("IdQuery", id), ("Role", "1"), ("pResult", ""));
                Assert.Equal("OK", grant.Result);
                Assert.Equal("OK", grant.Out("pResult"));
                var roles = Soap.Call(Query, "GetPermissionsQuery", ("cn", Soap.Cn), ("IdQuery", id), ("pResult", "")).Rows;
                // Role 1 is the only role granted, and it is the ADMINISTRADOR role the login test
                // saw.
                Assert.Equal("ADMINISTRADOR", Assert.Single(roles)["NAME_ROLE"]);
                var lists = Soap.Call(Query, "GetQueryList", ("cn", Soap.Cn), ("LoginId", "ADMIN"), ("pResult", "")).Rows;
                Assert.Contains(lists, r => r["NAME_QUERY"] == name);

                // sQuery takes the list's ID; the stored SELECT runs with sWhere, so exactly the
                // ADMIN row comes back.
                var run = Soap.Call(Query, "GetQuerySelected", ("cn", Soap.Cn), ("sQuery", id), ("sWhere", "WHERE LOGIN = 'ADMIN'"),
                    ("LoginId", "ADMIN"), ("pResult", ""));
                Assert.Equal("Administrador", Assert.Single(run.Rows)["NAME_USER"]);
                var access = Soap.Call(Query, "GetAccess", ("cn", Soap.Cn), ("LoginId", "ADMIN"), ("Accesso", "QUERY_LIST"), ("pResult", ""));
                Assert.Equal("1", access.Rows[0]["TIENE_ACCESO"]);

                // The layout goes as a plain string, so Call escapes it and the service receives
                // the markup as text; LAYOUT_XML reads back as the same text.
                var layout = Soap.Call(Query, "InsertUpdateXMLQuery", ("cn", Soap.Cn), ("IdQuery", id), ("LoginId", "ADMIN"),
                    ("xml", "<grid><col name=\"LOGIN\"/></grid>"), ("pResult", ""));
                Assert.Equal("OK", layout.Result);
                // IdUser takes the login, not a numeric ID.
                var saved = Soap.Call(Query, "GetStatusByQueryList", ("cn", Soap.Cn), ("idQuery", id), ("IdUser", "ADMIN"), ("pResult", ""));
                Assert.Equal("<grid><col name=\"LOGIN\"/></grid>", Assert.Single(saved.Rows)["LAYOUT_XML"]);
            }
            finally
            {
                Db.Exec("DELETE FROM SWIFT_QUERY_LIST WHERE ID = @id", ("@id", id));
            }
        }

        [Fact]
        public void ErrorPaths()
        {
            // A wrong password signs nobody in.
            var login = Soap.Call(Login, "Login", ("cn", Soap.Cn), ("user", "ADMIN"), ("pass", "wrong"),
                ("ipAddress", "127.0.0.1"), ("pResult", ""), ("deviceId", "T1"));
            // A rejected login is not a fault and still has a Result element; it simply carries no
            // rows.
            Assert.Null(login.Fault);
            Assert.False(login.IsNull);
            Assert.Empty(login.Rows);

            // An unknown session id, and one replaced by a new session, do not validate.
            string user = Soap.Unique("E"), first = Soap.Unique("S");
            // Zone 0 and type OPER suffice, since only this user's sessions are checked.
            Assert.Equal("OK", InsertLocal(user, "Sesiones", "", "OPER", 0).Result);
            Session("UpdateSessionIdFromUser", user, first);
            // STATUS 2 answers an id that does not match the user's session, and Resultado -1 one
            // that is not active.
            Assert.Equal("2", Session("ValidateSessionUser", user, "unknown").Rows[0]["STATUS"]);
            Assert.Equal("-1", Session("ValidateIfIsActiveSessionId", user, "unknown").Rows[0]["Resultado"]);
            // An empty session id makes the service pick a new one, returned as SESSION_ID, which
            // replaces the first.
            string second = Session("UpdateSessionIdFromUser", user, "").Rows[0]["SESSION_ID"];
            Assert.NotEqual(first, second);
            // The replaced id now fails both checks while the new one is active.
            Assert.Equal("2", Session("ValidateSessionUser", user, first).Rows[0]["STATUS"]);
            Assert.Equal("-1", Session("ValidateIfIsActiveSessionId", user, first).Rows[0]["Resultado"]);
            Assert.Equal("1", Session("ValidateIfIsActiveSessionId", user, second).Rows[0]["Resultado"]);
            // Cleanup only; its result is not asserted.
            Soap.Call(Users, "DeleteRouteUsers", ("login", user), ("cn", Soap.Cn));

            // GetAccess without pResult answers a SOAP fault.
            var access = Soap.Call(Query, "GetAccess", ("cn", Soap.Cn), ("LoginId", "ADMIN"), ("Accesso", "QUERY_LIST"));
            Assert.NotNull(access.Fault);
        }
    }
}
