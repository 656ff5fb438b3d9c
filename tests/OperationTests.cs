/*
 * Runs the operational services end to end against a live database: manifests built from confirmed
 * pickings, picking and presale tasks, orders, invoices and their ERP send status. Fixtures are
 * made through other services where a web method exists (users in a chosen distribution center,
 * pickings with their task, customers, SKUs), and with SQL inserts for orders and invoices. Each
 * test marks its rows with generated codes or a generated serie and narrows every listing to them,
 * since the database holds other rows too. Calls are judged by their Result, their pResult out
 * value or their rows, and refusals by the start of their Spanish message.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace SwiftExpress.Tests
{
    /// <summary>Manifests, tasks, orders, invoices and ERP send status, through SOAP.</summary>
    public class OperationTests
    {
        const string Manifest = "SwiftExpressWSManifest", Task = "SwiftExpressWSTask";
        /// <summary>
        /// Read once, at class initialisation; every date range and schedule in these tests uses
        /// this value.
        /// </summary>
        static readonly DateTime Today = DateTime.Today;
        static readonly Random Rnd = new Random();
        /// <summary>
        /// Cn and Cs carry the same connection under the two parameter names the services use; R is
        /// the empty pResult out placeholder.
        /// </summary>
        static readonly (string, object) Cn = ("cn", Soap.Cn), Cs = ("cs", Soap.Cn), R = ("pResult", "");

        /// <summary>
        /// A missing column gives null instead of throwing, so tuples can expect null, as
        /// ERP_REFERENCE does for unsent documents.
        /// </summary>
        static string V(Dictionary<string, string> row, string column) => row.TryGetValue(column, out var v) ? v : null;
        /// <summary>
        /// Invariant parsing, so "8" or "2.5" read the same on any culture.
        /// </summary>
        static decimal D(string s) => decimal.Parse(s, CultureInfo.InvariantCulture);
        // A refusal raised in MariaDB (SQL Server 50000) reads "message\nmessage" through Mono's SqlClient: StartsWith.
        static Soap.Response Man(string method, params (string, object)[] args) => Soap.Call(Manifest, method, args);
        /// <summary>
        /// Tsk is the task-service counterpart of Man.
        /// </summary>
        static Soap.Response Tsk(string method, params (string, object)[] args) => Soap.Call(Task, method, args);

        // The rows the documents refer to, written through the other services as a caller would.
        // A user whose default warehouse belongs to distribution center dc; returns its login and CORRELATIVE.
        static (string Login, string Correlative) User(int dc)
        {
            // The warehouse is what ties the user to dc: the user's default warehouse is set to
            // it.
            string warehouse = Soap.Unique("W");
            var w = Soap.Call("SwiftExpressWSWarehouse", "InsertWarehouse", Cn, ("codeWarehouse", warehouse),
                ("descriptionWarehouse", "Bodega " + warehouse), ("statusWarehouse", "ACTIVA"), ("lastUpdate", ""),
                ("lastUpdateBy", "TEST"), ("distributionCenterId", dc));
            // Only the fault is checked here, not the Result text.
            Assert.Null(w.Fault);
            string login = Make.User(warehouse);
            // GetUsers is the way to learn the CORRELATIVE of the new login; Single throws unless
            // exactly one user has it.
            var users = Soap.Call("SwiftExpressWSUsers", "GetUsers", Cs, R).Rows;
            return (login, V(users.Single(u => V(u, "LOGIN") == login), "CORRELATIVE"));
        }

        // A confirmed picking of one line, written directly (SwiftExpressWSPicking), with its task.
        static string Picking(string customer, string op, string sku, float qty)
        {
            // pPickingHeader goes in as 0 and comes back as the new header id; the connection is
            // passed last as pCn.
            var header = Soap.Call("SwiftExpressWSPicking", "InsertPickingHeader", ("pClasification", "2"), ("pCodeClient", customer),
                ("pCoderOperator", op), ("pReference", "REF-" + customer), ("pDocSap", "SAP-" + customer), ("pUserLogin", op),
                ("pSqheduleFor", Today), ("pSeq", 1), ("pPickingHeader", 0), R, ("pCn", Soap.Cn));
            // The header insert reports success through the pResult out value, not through its
            // Result.
            Assert.Equal("OK", header.Out("pResult"));
            string id = header.Out("pPickingHeader");
            // The detail insert answers the text "true"; the description is sent as null and the
            // quantity as a float.
            Assert.Equal("true", Soap.Call("SwiftExpressWSPicking", "InsertPickingDetail", ("pPolizaHeader", int.Parse(id)),
                ("pCodeSku", sku), ("pDescriptionSku", null), ("pDispacth", qty), ("pUserLogin", op), R,
                ("pCn", Soap.Cn)).Result);
            return id;
        }

        [Fact]
        public void ManifestShipsTwoPickingsAndIsDeleted()
        {
            // A random id at or above 100000, so dc - 1 used later is also a positive id.
            int dc = Rnd.Next(100_000, int.MaxValue);
            var (login, _) = User(dc);
            string route = Soap.Unique("R"), customer = Make.Customer(route), sku = Make.Sku();
            string vehicle = Soap.Unique("V"), driver = Soap.Unique("D");
            Assert.Equal("OK", Soap.Call("SwiftExpressWSVehicle", "InsertVehicle", Cn, ("codeVehicle", vehicle),
                ("plateVehicle", "P-" + vehicle), ("lastUpdate", ""), ("lastUpdateBy", "TEST")).Result);
            Assert.Equal("OK", Soap.Call("SwiftExpressWSDriver", "InsertDriver", Cn, ("codeDriver", driver),
                ("nameDriver", "Piloto " + driver), ("lastUpdate", ""), ("lastUpdateBy", "TEST")).Result);
            string p1 = Picking(customer, login, sku, 5), p2 = Picking(customer, login, sku, 3);

            // The shippable pickings, handed back as the DataSet of the two of them.
            var shippable = Man("GetManifest", Cs, R);
            // GetManifest lists every shippable picking, so the assertions look only at p1 and p2.
            var mine = shippable.Rows.Where(r => V(r, "PICKING_HEADER") == p1 || V(r, "PICKING_HEADER") == p2).ToList();
            Assert.Equal(2, mine.Count);
            Assert.All(mine, r => Assert.Equal((customer, "REF-" + customer), (V(r, "CODE_CLIENT"), V(r, "REFERENCE"))));
            // The DataSet XML is wrapped in <r> to parse it as one element; every Table whose
            // PICKING_HEADER is neither p1 nor p2 is removed, so the manifest gets just these two.
            // First throws if a Table lacks PICKING_HEADER.
            var ds = XElement.Parse("<r>" + shippable.ResultXml + "</r>");
            ds.Descendants().Where(e => e.Name.LocalName == "Table"
                && e.Elements().First(c => c.Name.LocalName == "PICKING_HEADER").Value is var id && id != p1 && id != p2)
              .ToList().ForEach(e => e.Remove());

            var header = Man("InsertInHeadermanifest", ("codeManifest", "M-" + vehicle), ("codeDriver", driver),
                ("codeVehicle", vehicle), ("comments", "salida"), ("lastUpdateBy", login), Cs, ("route", route),
                R, ("pHeaderManifest", ""));
            // Success shows in both the Result and the pResult out value; the new id comes back in
            // pHeaderManifest.
            Assert.Equal(("OK", "OK"), (header.Result, header.Out("pResult")));
            int manifest = int.Parse(header.Out("pHeaderManifest"));
            // The single row's number must be at least the id just created.
            Assert.True(int.Parse(V(Man("GetHeadernumberManifest", Cs).Rows.Single(), "MANIFEST_HEADER")) >= manifest);
            // The filtered Table elements are sent without the <r> wrapper.
            Assert.Equal("OK", Man("InsertIntoManifestDetail", ("codeHeaderManifest", manifest),
                ("dsPicking", Soap.Raw(string.Concat(ds.Nodes()))), ("lastUpdateBy", login), Cs).Result);

            // Listed, reported, summed by customer and by SKU; no longer shippable.
            Assert.DoesNotContain(Man("GetManifest", Cs, R).Rows,
                r => V(r, "PICKING_HEADER") == p1 || V(r, "PICKING_HEADER") == p2);
            // Detail rows come back in the order p1, p2, with DOC_SAP_PICKING from the "SAP-"
            // reference the picking was made with.
            var detail = Man("GetAllManifestDetail", ("headerNumberManifest", manifest), Cs, R).Rows;
            Assert.Equal(new[] { p1, p2 }, detail.Select(r => V(r, "CODE_PICKING")));
            Assert.Equal("SAP-" + customer, V(detail[0], "DOC_SAP_PICKING"));
            // Both the dated and today's manifest listings must show the driver name, the plate
            // and a count of 2 pickings.
            foreach (var list in new[] {
                Man("GetAllManifest", Cn, ("dtBegin", Today), ("dtEnd", Today), R),
                Man("GetAllManifestToday", Cn, R) })
            {
                var row = list.Rows.Single(r => V(r, "MANIFEST_HEADER") == manifest.ToString());
                Assert.Equal(("Piloto " + driver, "P-" + vehicle, "2"), (V(row, "NAME_DRIVER"), V(row, "PLATE_VEHICLE"), V(row, "PICKINGS")));
            }
            var report = Man("GetManifestReport", Cn, ("manifestHeader", manifest.ToString()), R).Rows;
            // One report row per picking line: 5 from p1 and 3 from p2.
            Assert.Equal(new[] { 5m, 3m }, report.Select(r => D(V(r, "DISPATCH"))));
            Assert.All(report, r => Assert.Equal((sku, "Tienda " + customer), (V(r, "CODE_SKU"), V(r, "NAME_CUSTOMER"))));
            var byCustomer = Man("GetManifestHeader", Cn, ("manifestHeader", manifest), R).Rows.Single();
            // By customer the two pickings add up: 5 + 3 = 8; by SKU the same 8, since both
            // pickings carry one SKU.
            Assert.Equal((customer, "2", 8m), (V(byCustomer, "CODE_CUSTOMER"), V(byCustomer, "PICKINGS"), D(V(byCustomer, "QTY"))));
            var bySku = Man("GetManifestDetails", Cn, ("manifestHeader", manifest), R).Rows.Single();
            Assert.Equal((sku, 8m), (V(bySku, "CODE_SKU"), D(V(bySku, "QTY"))));
            var delivery = Man("GetDelivery", Cn, ("dtBegin", Today), ("dtEnd", Today), R).Rows;
            // p1 is scheduled for today, and GetDelivery marks it "A TIEMPO".
            Assert.Equal("A TIEMPO", V(delivery.Single(r => V(r, "PICKING_HEADER") == p1), "COMPLIANCE"));
            Assert.Contains(Man("GetAllRoute", Cs, R).Rows, r => V(r, "CODE_ROUTE") == route);
            Assert.Contains(Man("GetDistributionCenter", Cn, R).Rows,
                r => V(r, "DISTRIBUTION_CENTER_ID") == dc.ToString());

            // Driver and vehicle of the manifest in its login's distribution center; none in another one.
            var dv = Man("GetDriverAndVehicleByManifest", Cn, ("manifestHeader", manifest),
                ("centroDeDistribucionId", dc), R).Rows.Single();
            Assert.Equal((driver, "P-" + vehicle), (V(dv, "CODE_DRIVER"), V(dv, "PLATE_VEHICLE")));
            Assert.Empty(Man("GetDriverAndVehicleByManifest", Cn, ("manifestHeader", manifest),
                ("centroDeDistribucionId", dc - 1), R).Rows);

            // Update the header, take one picking out, then delete the manifest.
            Assert.Equal("OK", Man("UpdateHeaderManifest", ("manifestheader", manifest), ("driver", driver), ("vehicle", vehicle),
                ("geoRute", route), ("comment", "cambiado"), ("codeManifest", "M2-" + vehicle), Cs).Result);
            byCustomer = Man("GetManifestHeader", Cn, ("manifestHeader", manifest), R).Rows.Single();
            Assert.Equal(("cambiado", "M2-" + vehicle), (V(byCustomer, "COMMENTS"), V(byCustomer, "CODE_MANIFEST_HEADER")));
            // manifestDetail takes the picking header id, so p1 leaves the manifest and p2 stays.
            Assert.Equal("OK", Man("DeletePickingInManifest", ("manifestDetail", int.Parse(p1)), Cs).Result);
            Assert.Equal(new[] { p2 }, Man("GetAllManifestDetail", ("headerNumberManifest", manifest), Cs,
                R).Rows.Select(r => V(r, "CODE_PICKING")));
            // A DataSet whose second picking does not exist writes none of its rows.
            var bad = new XElement(ds);
            bad.Descendants().Single(e => e.Name.LocalName == "PICKING_HEADER" && e.Value == p2).Value = "0";
            Assert.StartsWith("El picking 0 no existe", Man("InsertIntoManifestDetail", ("codeHeaderManifest", manifest),
                ("dsPicking", Soap.Raw(string.Concat(bad.Nodes()))), ("lastUpdateBy", login), Cs).Result);
            // Still only p2, so the refused call added neither p1 nor anything else.
            Assert.Equal(new[] { p2 }, Man("GetAllManifestDetail", ("headerNumberManifest", manifest), Cs,
                R).Rows.Select(r => V(r, "CODE_PICKING")));
            // Deleting the manifest frees both pickings, so GetManifest lists them as shippable
            // again.
            Assert.Equal("OK", Man("DeleteManifest", Cn, ("manifestHeader", manifest.ToString())).Result);
            Assert.Empty(Man("GetAllManifestDetail", ("headerNumberManifest", manifest), Cs, R).Rows);
            Assert.Equal(2, Man("GetManifest", Cs, R).Rows
                .Count(r => V(r, "PICKING_HEADER") == p1 || V(r, "PICKING_HEADER") == p2));

            // Refused: a driver that does not exist, a manifest that does not exist.
            Assert.StartsWith("El piloto", Man("InsertInHeadermanifest", ("codeManifest", "X"), ("codeDriver", driver + "X"),
                ("codeVehicle", vehicle), ("lastUpdateBy", login), Cs, R, ("pHeaderManifest", "")).Result);
            // The manifest was deleted above, so deleting it again is refused with its id in the
            // message.
            Assert.StartsWith($"El manifiesto {manifest} no existe", Man("DeleteManifest", Cn, ("manifestHeader", manifest.ToString())).Result);
        }

        [Fact]
        public void TasksOfPickingsAndPresaleVisitsAreListedChangedAndDeleted()
        {
            // Both users are in distribution center 1; the second user's CORRELATIVE is used later
            // to reassign the task.
            var (login, _) = User(1);
            var (other, otherCorrelative) = User(1);
            // Making the picking also makes its picking task, assigned to login.
            string customer = Make.Customer(), picking = Picking(customer, login, Make.Sku(), 4);
            // The first call for this customer and day creates the presale visit at 9:00 with
            // priority 2.
            Assert.Equal("OK", Tsk("UpdateInsertPresaleTasks", Cn, ("codeCustomer", customer), ("nameCustomer", "Tienda"),
                ("assignedTo", login), ("taskComments", "visita"), ("visitHour", Today.AddHours(9)), ("scheduleFor", Today),
                ("priority", 2), R).Out("pResult"));
            // The same customer and day again: the visit is updated.
            Assert.Equal("OK", Tsk("UpdateInsertPresaleTasks", Cn, ("codeCustomer", customer), ("nameCustomer", "Tienda"),
                ("assignedTo", login), ("taskComments", "otra hora"), ("visitHour", Today.AddHours(10.5)), ("scheduleFor", Today),
                ("priority", 1), R).Out("pResult"));

            // Keeps the picking's task and the customer's presale task out of each listing.
            List<Dictionary<string, string>> Mine(Soap.Response r) =>
                r.Rows.Where(t => V(t, "PICKING_NUMBER") == picking || V(t, "CODE_CUSTOMER") == customer).ToList();
            // One presale task for the customer, showing the second call's values: 10.5 hours
            // gives "10:30" and priority "1".
            var presale = Mine(Tsk("GetTasksByDate", Cn, ("dtBegin", Today), R)).Single();
            Assert.Equal(("PRESALE", "otra hora", "10:30", "1"),
                (V(presale, "TASK_TYPE"), V(presale, "TASK_COMMENTS"), V(presale, "VISIT_HOUR"), V(presale, "PRIORITY")));
            foreach (var list in new[] { Tsk("GetAllTask", Cn, ("dtBegin", Today), ("dtEnd", Today), R),
                                         Tsk("GetAllTaskToday", Cn, R) })
                Assert.Equal(new[] { "PICKING", "PRESALE" }, Mine(list).Select(t => V(t, "TASK_TYPE")));
            foreach (var list in new[] { Tsk("GetAllTaskStatus", Cn, ("dtBegin", Today), ("dtEnd", Today), R),
                                         Tsk("GetAllTaskTodayStatus", Cn, R) })
            {
                var status = Mine(list).Single(t => V(t, "TASK_TYPE") == "PICKING");
                // The picking line was for 4, so EXPECTED is 4 and nothing has been SCANNED yet.
                Assert.Equal(("CONFIRMED", 4m, 0m), (V(status, "DOCUMENT_STATUS"), D(V(status, "EXPECTED")), D(V(status, "SCANNED"))));
            }

            // Change the picking task's action, storage on difference and user.
            string task = V(Mine(Tsk("GetAllTaskToday", Cn, R)).Single(t => V(t, "PICKING_NUMBER") == picking), "TASK_ID");
            Assert.Equal("OK", Tsk("UpdateActionTask", Cn, ("taskId", task), ("action", "PAUSE")).Result);
            Assert.Equal("OK", Tsk("UpdateAllowStorageOnDiff", Cn, ("taskId", task), ("value", "1")).Result);
            // The new user is given by CORRELATIVE, but TASK_ASSIGNEDTO reports the login.
            Assert.Equal("OK", Tsk("UpdateUserTask", Cn, ("taskId", task), ("user", otherCorrelative)).Result);
            var changed = Mine(Tsk("GetAllTaskToday", Cn, R)).Single(t => V(t, "TASK_ID") == task);
            Assert.Equal(("PAUSE", "1", other), (V(changed, "ACTION"), V(changed, "ALLOW_STORAGE_ON_DIFF"), V(changed, "TASK_ASSIGNEDTO")));

            // Delete it: the task and its picking are gone.
            Assert.Equal("OK", Tsk("DeleteTask", Cn, ("taskId", task)).Result);
            // Only the presale task is left, and the picking itself can no longer be found.
            Assert.Equal(new[] { "PRESALE" }, Mine(Tsk("GetAllTaskToday", Cn, R)).Select(t => V(t, "TASK_TYPE")));
            Assert.Empty(Soap.Call("SwiftExpressWSPicking", "GePickingInPanelReception", ("pickingHeader", int.Parse(picking)),
                Cs, R).Rows);

            // Refused: a task that does not exist, a user that does not exist.
            Assert.StartsWith("La tarea 0 no existe", Tsk("DeleteTask", Cn, ("taskId", "0")).Result);
            // Task 0 and user 0 name no rows, so both calls are refused.
            Assert.StartsWith("El usuario 0 no existe", Tsk("UpdateUserTask", Cn, ("taskId", V(presale, "TASK_ID")), ("user", "0")).Result);
            // An unknown assignee is reported through pResult with the whole message compared
            // exactly.
            Assert.Equal($"El usuario {login}X no existe", Tsk("UpdateInsertPresaleTasks", Cn, ("codeCustomer", customer),
                ("assignedTo", login + "X"), ("visitHour", Today), ("scheduleFor", Today), ("priority", 1), R).Out("pResult"));
        }

        // An order or invoice as the presale app writes it (no web method does); posted: sent to the ERP.
        static void Document(string table, string type, string serie, int id, string customer, bool posted, string response = null)
        {
            // The table name is put into the statement text while the values go as parameters. A
            // posted document gets IS_POSTED_ERP 1, POSTED_ERP NOW() and ERP reference "ERP-" +
            // id; an unposted one gets null for both. TOTAL_AMOUNT is 100 and STATUS "OPEN".
            Db.Exec($"INSERT INTO {table} (DOC_TYPE, DOC_RESOLUTION, DOC_SERIE, DOC_ID, DOC_DATE, CODE_CUSTOMER, TOTAL_AMOUNT, STATUS, "
                + "IS_POSTED_ERP, POSTED_ERP, ERP_REFERENCE, POSTED_RESPONSE) VALUES (@t, 'RES-1', @s, @i, NOW(), @c, 100, 'OPEN', @p, "
                + "IF(@p = 1, NOW(), NULL), IF(@p = 1, CONCAT('ERP-', @i), NULL), @r)",
                ("@t", type), ("@s", serie), ("@i", id), ("@c", customer), ("@p", posted ? 1 : 0), ("@r", response));
        }

        [Fact]
        public void OrdersAreListedWithTheirSkusAndResentToTheErp()
        {
            // The generated serie marks this test's orders among the others listed today.
            string serie = Soap.Unique("A"), customer = Make.Customer();
            Document("SWIFT_ORDER_HEADER", "PEDIDO", serie, 1, customer, true);
            Document("SWIFT_ORDER_HEADER", "PEDIDO", serie, 2, customer, true);
            // Only order 1 gets lines: SKU-A × 2 and SKU-B × 6 at price 10, so TOTAL_LINE is 20
            // and 60.
            foreach (var (line, sku, qty) in new[] { (1, "SKU-A", 2), (2, "SKU-B", 6) })
                Db.Exec("INSERT INTO SWIFT_ORDER_DETAIL (DOC_TYPE, DOC_RESOLUTION, DOC_SERIE, DOC_ID, LINE_NUM, CODE_SKU, QTY, PRICE, TOTAL_LINE) "
                    + "VALUES ('PEDIDO', 'RES-1', @s, 1, @l, @k, @q, 10, @q * 10)", ("@s", serie), ("@l", line), ("@k", sku), ("@q", qty));

            var orders = Soap.Call("SwiftExpressWSOrders", "GetOrders", Cn, ("dbegin", Today), ("dend", Today), R)
                .Rows.Where(o => V(o, "DOC_SERIE") == serie).ToList();
            // Both orders are listed with the customer's "Tienda" name and posted flag "1".
            Assert.Equal(new[] { "1", "2" }, orders.Select(o => V(o, "DOC_ID")));
            Assert.All(orders, o => Assert.Equal(("Tienda " + customer, "1"), (V(o, "NAME_CUSTOMER"), V(o, "IS_POSTED_ERP"))));
            var skus = Soap.Call("SwiftExpressWSOrders", "GetSkuByOrder", Cn, ("tipo", "PEDIDO"), ("resolucion", "RES-1"),
                ("serie", serie), ("numero", "1"), R).Rows;
            Assert.Equal(new[] { ("SKU-A", 2m), ("SKU-B", 6m) }, skus.Select(s => (V(s, "CODE_SKU"), D(V(s, "QTY")))));

            // Names both orders by type, resolution, serie and id, one Document element each.
            string xml = "<Documents>" + string.Concat(new[] { 1, 2 }.Select(i => "<Document><DOC_TYPE>PEDIDO</DOC_TYPE>"
                + $"<DOC_RESOLUTION>RES-1</DOC_RESOLUTION><DOC_SERIE>{serie}</DOC_SERIE><DOC_ID>{i}</DOC_ID></Document>")) + "</Documents>";
            // Both orders come back unposted, "PENDIENTE" and last updated by the login passed in.
            var reset = Soap.Call("SwiftExpressWSOrders", "ResetSendErp", ("xml", xml), Cn, ("login", "TEST"), R).Rows;
            Assert.Equal(new[] { ("1", "0", "PENDIENTE", "TEST"), ("2", "0", "PENDIENTE", "TEST") },
                reset.Select(r => (V(r, "DOC_ID"), V(r, "IS_POSTED_ERP"), V(r, "SEND_STATUS"), V(r, "LAST_UPDATE_BY"))));
            // Malformed XML is refused through pResult, not with a fault.
            Assert.StartsWith("El XML de los documentos no es válido", Soap.Call("SwiftExpressWSOrders", "ResetSendErp", ("xml", "<a><b></a>"),
                Cn, ("login", "TEST"), R).Out("pResult"));
        }

        [Fact]
        public void InvoicesAreListedByDate()
        {
            string serie = Soap.Unique("F"), customer = Make.Customer();
            // Invoice 10 stays unsent and invoice 11 is sent.
            Document("SWIFT_INVOICE_HEADER", "FACTURA", serie, 10, customer, false);
            Document("SWIFT_INVOICE_HEADER", "FACTURA", serie, 11, customer, true);
            // The invoice service takes Spanish date parameter names and the connection last as
            // pCn.
            var invoice = Soap.Call("SwiftExpressWsInvoice", "GetInvoice", ("pFechaIncio", Today), ("pFechaFinal", Today),
                R, ("pCn", Soap.Cn));
            Assert.Equal("OK", invoice.Out("pResult"));
            Assert.Equal(new[] { ("10", "0"), ("11", "1") }, invoice.Rows.Where(i => V(i, "DOC_SERIE") == serie)
                .Select(i => (V(i, "DOC_ID"), V(i, "IS_POSTED_ERP"))));
            // A range from tomorrow on leaves out today's invoices.
            Assert.DoesNotContain(Soap.Call("SwiftExpressWsInvoice", "GetInvoice", ("pFechaIncio", Today.AddDays(1)),
                ("pFechaFinal", Today.AddDays(2)), R, ("pCn", Soap.Cn)).Rows, i => V(i, "DOC_SERIE") == serie);
        }

        [Fact]
        public void ErpSendStatusOfOrdersAndInvoices()
        {
            string serie = Soap.Unique("E"), customer = Make.Customer();
            Document("SWIFT_ORDER_HEADER", "PEDIDO", serie, 1, customer, true);
            Document("SWIFT_ORDER_HEADER", "PEDIDO", serie, 2, customer, false);
            // An unposted invoice with a posted response text is the error case.
            Document("SWIFT_INVOICE_HEADER", "FACTURA", serie, 3, customer, false, "Cliente bloqueado en el ERP");
            // DOC_ID is ordered as text, which matches numeric order for the single digits 1 to 3.
            var status = Soap.Call("SwiftExpressWSTxn", "GetErpSendStatus", Cn, ("dbegin", Today), ("dend", Today), R)
                .Rows.Where(r => V(r, "DOC_SERIE") == serie).OrderBy(r => V(r, "DOC_ID"));
            // Table gives ORDER or INVOICE; posted gives "ENVIADO" with "ERP-1", unposted without
            // a response "PENDIENTE", unposted with one "ERROR", and the missing references read
            // as null.
            Assert.Equal(new[] { ("ORDER", "ENVIADO", "ERP-1"), ("ORDER", "PENDIENTE", null), ("INVOICE", "ERROR", null) },
                status.Select(r => (V(r, "DOCUMENT"), V(r, "SEND_STATUS"), V(r, "ERP_REFERENCE"))));
        }
    }
}
