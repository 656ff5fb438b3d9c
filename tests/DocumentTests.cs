/*
 * Drives the reception, picking and freight services through SOAP in the order a user would: draft
 * a header and its lines, edit them, confirm the draft into a final document, then list it and
 * read it back in the panel. ERP documents are seeded by inserting rows into SWIFT_ERP_DOC_HEADER
 * and SWIFT_ERP_DOC_DETAIL. Final pickings can also be written directly with DirectPicking. Facts
 * filter the shared lists by their own provider, customer or header id, so other rows do not
 * disturb the exact comparisons. Quantities come back as text and are parsed with D.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Xunit;

namespace SwiftExpress.Tests
{
    /// <summary>Receptions, pickings, their ERP documents, unlock and transfer, freight, through SOAP.</summary>
    public class DocumentTests
    {
        /// <summary>
        /// Service names for Soap.Call. The connection argument name differs by method (cs, cn or
        /// pCn), so each call spells it out.
        /// </summary>
        const string Income = "SwiftExpressWSIncome", Picking = "SwiftExpressWSPicking", Freight = "SwiftExpressWSFreight";
        /// <summary>
        /// Captured once, and used both as the schedule date and as the dtBegin/dtEnd range of the
        /// listings that must find today's documents.
        /// </summary>
        static readonly DateTime Today = DateTime.Today;
        /// <summary>
        /// Source of random DOC_ENTRY keys for seeded ERP documents.
        /// </summary>
        static readonly Random Rnd = new Random();

        /// <summary>
        /// Parses service text such as "2.5" into 2.5m with the invariant culture. Non-numeric text
        /// throws FormatException.
        /// </summary>
        static decimal D(string s) => decimal.Parse(s, CultureInfo.InvariantCulture);

        /// <summary>
        /// Inc and Pick pass the arguments through unchanged, so callers must include the
        /// connection and any pResult themselves.
        /// </summary>
        static Soap.Response Inc(string method, params (string, object)[] args) => Soap.Call(Income, method, args);
        static Soap.Response Pick(string method, params (string, object)[] args) => Soap.Call(Picking, method, args);

        /// <summary>
        /// Makes n SKUs for one provider, in array order, which the facts then compare line by
        /// line.
        /// </summary>
        static string[] Skus(string provider, int n) => Enumerable.Range(0, n).Select(_ => Make.Sku(provider)).ToArray();

        // An ERP document as the ERP's interface writes it (no web method does).
        static int ErpDoc(string type, string erpDoc, string partner, params (string Sku, int Qty)[] lines)
        {
            // Random.Next excludes the upper bound, so entry falls in [1,000,000, int.MaxValue -
            // 1].
            int entry = Rnd.Next(1_000_000, int.MaxValue);
            // Every seeded header is OPEN, in warehouse BOD-CENTRAL and dated NOW(). type and
            // partner vary by document.
            Db.Exec("INSERT INTO SWIFT_ERP_DOC_HEADER (DOC_ENTRY, DOC_TYPE, ERP_DOC, CODE_PARTNER, CODE_WAREHOUSE, DOC_DATE, STATUS) "
                + "VALUES (@e, @t, @d, @p, 'BOD-CENTRAL', NOW(), 'OPEN')", ("@e", entry), ("@t", type), ("@d", erpDoc), ("@p", partner));
            // LINE_NUM counts from 0 in argument order, which is the lineNum InsertTxnDocSap later
            // receives. The SKU code doubles as the description.
            for (int i = 0; i < lines.Length; i++)
                Db.Exec("INSERT INTO SWIFT_ERP_DOC_DETAIL (DOC_ENTRY, LINE_NUM, CODE_SKU, DESCRIPTION_SKU, QTY) VALUES (@e, @l, @s, @s, @q)",
                    ("@e", entry), ("@l", i), ("@s", lines[i].Sku), ("@q", lines[i].Qty));
            // The entry is returned so a receipt can cite it as docEntry.
            return entry;
        }

        // A final picking written directly, with its lines.
        static int DirectPicking(string customer, string op, params (string Sku, float Qty)[] lines)
        {
            // pPickingHeader is sent as 0 and read back from Out as the new header id.
            // Classification is "2" and the sequence is 1.
            var header = Pick("InsertPickingHeader", ("pClasification", "2"), ("pCodeClient", customer), ("pCoderOperator", op),
                ("pReference", "REF-" + op), ("pDocSap", ""), ("pUserLogin", "TEST"), ("pSqheduleFor", Today), ("pSeq", 1),
                ("pPickingHeader", 0), ("pResult", ""), ("pCn", Soap.Cn));
            // This method reports success as the text "true" in Result plus "OK" in pResult. Both
            // are checked.
            Assert.Equal(("true", "OK"), (header.Result, header.Out("pResult")));
            int id = int.Parse(header.Out("pPickingHeader"));
            foreach (var (sku, qty) in lines)
            {
                // The description is sent as null. Quantities are floats, so callers should use
                // values a float holds exactly, such as 4 or 1.5.
                var line = Pick("InsertPickingDetail", ("pPolizaHeader", id), ("pCodeSku", sku), ("pDescriptionSku", null),
                    ("pDispacth", qty), ("pUserLogin", "TEST"), ("pResult", ""), ("pCn", Soap.Cn));
                Assert.Equal(("true", "OK"), (line.Result, line.Out("pResult")));
            }
            // The header id is returned for the listing and panel checks.
            return id;
        }

        [Fact]
        public void ReceptionIsDraftedConfirmedListedAndShownInThePanel()
        {
            string provider = Make.Provider(), op = Make.User(), reference = Soap.Unique("REF");
            string[] sku = Skus(provider, 3);
            // The fresh operator must be offered by GetOperator before it is assigned.
            Assert.Contains(op, Inc("GetOperator", ("cs", Soap.Cn), ("pResult", "")).Rows.Select(r => r["LOGIN"]));

            // Creates the draft header with the placeholder reference "draft". The update below
            // replaces it.
            Assert.Equal("OK", Inc("InsertIncomeTemp", ("classificationIncome", "1"), ("codeProvider", provider), ("codeOperator", op),
                ("reference", "draft"), ("docSapReception", ""), ("lastUpdateBy", "TEST"), ("cs", Soap.Cn), ("scheduleFor", Today), ("seq", 2)).Result);
            // The draft id is the single row GetNumberHeader returns. Single throws if it returns
            // zero or several rows.
            int draft = int.Parse(Inc("GetNumberHeader", ("cs", Soap.Cn)).Rows.Single()["RECEPTION_HEADER"]);
            // Reference, OC-9 and the operator set here carry over to the confirmed reception and
            // are asserted after confirmation.
            Assert.Equal("OK", Inc("UpdateReceptionTemp", ("receptionHeader", draft.ToString()), ("classificationIncome", "1"),
                ("codeProvider", provider), ("codeOperator", op), ("reference", reference), ("docSapReception", "OC-9"),
                ("lastUpdateBy", "TEST"), ("cs", Soap.Cn), ("scheduleFor", Today), ("seq", 3)).Result);

            // Expected quantities are 10, 20 and 30 for the three SKUs.
            for (int i = 0; i < 3; i++)
                Assert.Equal("OK", Inc("InsertIncomeDetail", ("incomeHeader", draft), ("codeSku", sku[i]), ("expected", 10 * (i + 1)),
                    ("cs", Soap.Cn), ("descriptionSku", "Producto " + sku[i])).Result);
            List<Dictionary<string, string>> Lines() =>
                Inc("GetIncomeDetailForIncomeHeader", ("incomeHeader", draft), ("cs", Soap.Cn), ("pResult", "")).Rows;
            var lines = Lines();
            // Lines come back in insertion order, which lets lines[1] and lines[2] name specific
            // SKUs.
            Assert.Equal(sku, lines.Select(r => r["CODE_SKU"]));
            // The second line goes from 20 to 25 and its description becomes "Cambiado".
            Assert.Equal("OK", Inc("UpdateDetail", ("receptionDetailTemp", int.Parse(lines[1]["RECEPTION_DETAIL"])), ("codeSku", sku[1]),
                ("descriptionSku", "Cambiado"), ("expected", 25f), ("cs", Soap.Cn)).Result);
            // DeleteDetail takes the detail id, under the argument name receptionHeader, and
            // removes the third line, leaving 10 and 25.
            Assert.Equal("OK", Inc("DeleteDetail", ("receptionHeader", int.Parse(lines[2]["RECEPTION_DETAIL"])), ("cs", Soap.Cn)).Result);
            lines = Lines();
            Assert.Equal(new[] { 10m, 25m }, lines.Select(r => D(r["EXPECTED"])));
            Assert.Equal("Cambiado", lines[1]["DESCRIPTION_SKU"]);

            // Confirm: the draft becomes a final reception (and a task for its operator); the draft is dropped.
            Assert.Equal("OK", Inc("InsertInReceptionHeader", ("receptionHeader", draft), ("comments", "Llega el lunes"), ("cs", Soap.Cn)).Result);
            // The four calls must run in this order: header, then copy of the detail lines, then
            // GetUltimateValueAndUpdate, then DeleteTemp. Only after DeleteTemp is the draft's
            // line list empty.
            Assert.Equal("OK", Inc("InsertInReceptionDetail", ("receptionHeader", draft), ("cs", Soap.Cn)).Result);
            Assert.Equal("OK", Inc("GetUltimateValueAndUpdate", ("receptionHeader", draft), ("cs", Soap.Cn)).Result);
            Assert.Equal("OK", Inc("DeleteTemp", ("receptionHeader", draft), ("cs", Soap.Cn)).Result);
            Assert.Empty(Lines());

            // A second reception is created final in one step. Its reference is the draft's
            // reference with "-D" appended.
            Assert.Equal("OK", Inc("InsertIncome", ("classificationIncome", "1"), ("codeProvider", provider), ("codeOperator", op),
                ("reference", reference + "-D"), ("docSapReception", ""), ("lastUpdateBy", "TEST"), ("cs", Soap.Cn)).Result);
            // Restricting to this provider and sorting by header id puts the confirmed draft,
            // created first, ahead of the direct one.
            var mine = Inc("GetAllIncome", ("cs", Soap.Cn), ("dtBegin", Today), ("dtEnd", Today), ("pResult", "")).Rows
                .Where(r => r["CODE_PROVIDER"] == provider).OrderBy(r => int.Parse(r["RECEPTION_HEADER"])).ToList();
            Assert.Equal(new[] { reference, reference + "-D" }, mine.Select(r => r["REFERENCE"]));
            Assert.All(mine, r => Assert.Equal(("CONFIRMED", op), (r["STATUS"], r["CODE_USER"])));
            // Both paths must have produced a task, seen as a non-empty TASK_ID.
            Assert.All(mine, r => Assert.False(string.IsNullOrEmpty(r["TASK_ID"])));
            int id = int.Parse(mine[0]["RECEPTION_HEADER"]);

            // The observation added here appears on every panel row below.
            Assert.Equal("OK", Inc("UpdateIncome", ("observation", "Faltó una caja"), ("incomeHeader", id), ("cs", Soap.Cn)).Result);
            var panel = Inc("GetIncomeInPanelReception", ("incomeHeader", id), ("cs", Soap.Cn), ("pResult", "")).Rows;
            Assert.Equal(new[] { sku[0], sku[1] }, panel.Select(r => r["CODE_SKU"]));
            Assert.Equal(new[] { 10m, 25m }, panel.Select(r => D(r["EXPECTED"])));
            // Each panel row repeats header fields: the observation from UpdateIncome, the
            // comments from the confirm step and the ERP document from the draft update.
            Assert.All(panel, r => Assert.Equal(("Faltó una caja", "Llega el lunes", "OC-9"), (r["OBSERVATION"], r["COMMENTS"], r["DOC_SAP_RECEPTION"])));
        }

        [Fact]
        public void ErpPurchaseOrderIsReceivedLineByLineUntilClosed()
        {
            string provider = Make.Provider(), order = Soap.Unique("OC"), transfer = Soap.Unique("TR");
            string[] sku = Skus(provider, 2);
            // The purchase order has lines of 10 and 4. The transfer lists the same SKUs in
            // reverse order with 6 and 1, so ordering is visible in the transfer check.
            int entry = ErpDoc("PURCHASE", order, provider, (sku[0], 10), (sku[1], 4));
            ErpDoc("TRANSFER", transfer, "BOD-NORTE", (sku[1], 6), (sku[0], 1));

            string[] Open() => Inc("GetDocErpIncome", ("pResult", ""), ("pCn", Soap.Cn)).Rows.Select(r => r["ERP_DOC"]).ToArray();
            Assert.Subset(Open().ToHashSet(), new HashSet<string> { order, transfer });
            List<Dictionary<string, string>> Lines() => Inc("GetSapReception", ("cn", Soap.Cn), ("erpDoc", order), ("pResult", "")).Rows;
            Assert.Equal(sku, Lines().Select(r => r["CODE_SKU"]));

            // All values are sent as strings, and lineNum must be the detail's LINE_NUM.
            Soap.Response Receive(string skuCode, string qty, int line) => Inc("InsertTxnDocSap", ("cs", Soap.Cn), ("docEntry", entry.ToString()),
                ("erpDoc", order), ("codeSku", skuCode), ("qty", qty), ("lineNum", line.ToString()), ("pResult", ""));
            Assert.Equal("OK", Receive(sku[0], "6", 0).Result);
            Assert.Equal(new[] { 4m, 4m }, Lines().Select(r => D(r["QTY_OPEN"])));
            // Asking for 5 when 4 remain is refused with a message in Result, and nothing is
            // received.
            Assert.StartsWith("La cantidad excede lo pendiente", Receive(sku[0], "5", 0).Result);
            Assert.Equal("OK", Receive(sku[0], "4", 0).Result);
            Assert.Equal("OK", Receive(sku[1], "4", 1).Out("pResult"));
            Assert.Equal(new[] { 0m, 0m }, Lines().Select(r => D(r["QTY_OPEN"])));
            // A fully received order drops out of the open ERP document list.
            Assert.DoesNotContain(order, Open());

            var itr = Inc("GetSapIncomeItr", ("cn", Soap.Cn), ("erpDoc", transfer), ("pResult", "")).Rows;
            // Transfer lines come back in LINE_NUM order with their seeded quantities.
            Assert.Equal(new[] { (sku[1], 6m), (sku[0], 1m) }, itr.Select(r => (r["CODE_SKU"], D(r["QTY"]))));

            string sequence = Soap.Unique("SEQ");
            // A fresh sequence name starts at 1 and then gives 2. The first value is read from
            // Result and the second from pResult.
            Assert.Equal("1", Inc("GetNextSequence", ("cn", Soap.Cn), ("sequenceName", sequence), ("pResult", ""), ("pError", "")).Result);
            Assert.Equal("2", Inc("GetNextSequence", ("cn", Soap.Cn), ("sequenceName", sequence), ("pResult", ""), ("pError", "")).Out("pResult"));
        }

        [Fact]
        public void PickingIsDraftedConfirmedListedAndShownInThePanel()
        {
            // The warehouse is a fresh code that is never created as a warehouse. It is only
            // written as the picking source on confirm.
            string customer = Make.Customer(), op = Make.User(), reference = Soap.Unique("REF"), warehouse = Soap.Unique("W");
            string[] sku = Skus(Make.Provider(), 3);

            Assert.Equal("OK", Pick("InsertPickingTemp", ("classificationPicking", "2"), ("codeCostumer", customer), ("codeOperator", op),
                ("reference", "draft"), ("docSapReception", ""), ("lastUpdateBy", "TEST"), ("cs", Soap.Cn), ("scheduleFor", Today), ("seq", 1)).Result);
            int draft = int.Parse(Pick("GetNumberHeaderPicking", ("cs", Soap.Cn), ("pResult", "")).Rows.Single()["PICKING_HEADER"]);
            Assert.Equal("OK", Pick("UpdatePickingTemp", ("pickingHeader", draft.ToString()), ("classificationPicking", "2"),
                ("codeCustomer", customer), ("codeOperator", op), ("reference", reference), ("docSapReception", "OV-7"),
                ("lastUpdateBy", "TEST"), ("cs", Soap.Cn), ("scheduleFor", Today), ("seq", 5)).Result);

            // Dispatch quantities are 1, 2 and 3.
            for (int i = 0; i < 3; i++)
                Assert.Equal("OK", Pick("InsertPickingetail", ("pickingHeader", draft), ("codeSku", sku[i]), ("dispatch", i + 1),
                    ("cs", Soap.Cn), ("descriptionSku", "Producto " + sku[i])).Result);
            List<Dictionary<string, string>> Lines() =>
                Pick("GetPickingDetailForPickingHeader", ("pickingHeader", draft), ("cs", Soap.Cn), ("pResult", "")).Rows;
            var lines = Lines();
            Assert.Equal(sku, lines.Select(r => r["CODE_SKU"]));
            // The first line's dispatch becomes 7, even though the argument is named expected.
            Assert.Equal("OK", Pick("UpdateDetailPicking", ("receptionDetailTemp", int.Parse(lines[0]["PICKING_DETAIL"])), ("codeSku", sku[0]),
                ("descriptionSku", "Producto " + sku[0]), ("expected", 7f), ("cs", Soap.Cn)).Result);
            // Removes the second line by its detail id, leaving the first SKU at 7 and the third
            // at 3.
            Assert.Equal("OK", Pick("DeleteDetailPicking", ("receptionHeader", int.Parse(lines[1]["PICKING_DETAIL"])), ("cs", Soap.Cn)).Result);
            Assert.Equal(new[] { (sku[0], 7m), (sku[2], 3m) }, Lines().Select(r => (r["CODE_SKU"], D(r["DISPATCH"]))));

            // Confirming passes the comments and the source warehouse, which are checked after the
            // listing.
            Assert.Equal("OK", Pick("InsertInPickginnHeader", ("receptionHeader", draft), ("pComments", "Urgente"), ("codigoBodega", warehouse),
                ("cs", Soap.Cn)).Result);
            Assert.Equal("OK", Pick("InsertInPickingDetail", ("receptionHeader", draft), ("cs", Soap.Cn)).Result);
            Assert.Equal("OK", Pick("GetUltimateValueAndUpdatePicking", ("receptionHeader", draft), ("cs", Soap.Cn)).Result);
            Assert.Equal("OK", Pick("DeleteTempPicking", ("receptionHeader", draft), ("cs", Soap.Cn)).Result);
            Assert.Empty(Lines());

            // A second, direct picking for the same customer, with 4 and 1.5. 1.5 is exact as a
            // float, so it reads back as 1.5m.
            int direct = DirectPicking(customer, op, (sku[1], 4f), (sku[2], 1.5f));
            var mine = Pick("GetAllPicking", ("cs", Soap.Cn), ("dtBegin", Today), ("dtEnd", Today), ("pResult", "")).Rows
                .Where(r => r["CODE_CLIENT"] == customer).OrderBy(r => int.Parse(r["PICKING_HEADER"])).ToList();
            // Sorted by header id, the confirmed draft comes first. The direct picking carries the
            // "REF-" reference from DirectPicking.
            Assert.Equal(new[] { reference, "REF-" + op }, mine.Select(r => r["REFERENCE"]));
            Assert.All(mine, r => Assert.Equal(("CONFIRMED", op), (r["STATUS"], r["CODE_USER"])));
            Assert.All(mine, r => Assert.False(string.IsNullOrEmpty(r["TASK_ID"])));
            // The source warehouse of the confirmed draft is the code given on confirm.
            Assert.Equal(warehouse, mine[0]["CODE_WAREHOUSE_SOURCE"]);
            int id = int.Parse(mine[0]["PICKING_HEADER"]);

            Assert.Equal("OK", Pick("UpdatePicking", ("observation", "Revisado"), ("incomeHeader", id), ("cs", Soap.Cn)).Result);
            var panel = Pick("GePickingInPanelReception", ("pickingHeader", id), ("cs", Soap.Cn), ("pResult", "")).Rows;
            // The panel reflects the draft edits, and every row carries the observation from
            // UpdatePicking and the comments from confirmation.
            Assert.Equal(new[] { (sku[0], 7m), (sku[2], 3m) }, panel.Select(r => (r["CODE_SKU"], D(r["DISPATCH"]))));
            Assert.All(panel, r => Assert.Equal(("Revisado", "Urgente"), (r["OBSERVATION"], r["COMMENTS"])));
            var directPanel = Pick("GePickingInPanelReception", ("pickingHeader", direct), ("cs", Soap.Cn), ("pResult", "")).Rows;
            Assert.Equal(new[] { (sku[1], 4m), (sku[2], 1.5m) }, directPanel.Select(r => (r["CODE_SKU"], D(r["DISPATCH"]))));
        }

        [Fact]
        public void ErpPickingIsReadUnlockedMarkedForFreightAndTransferredToPresale()
        {
            // The operator gets the presale warehouse that receives the transfer. The supervisor
            // is a separate user who validates the unlock.
            string customer = Make.Customer(), presale = Soap.Unique("PRE"), op = Make.User(presaleWarehouse: presale), supervisor = Make.User();
            string order = Soap.Unique("OV"), transfer = Soap.Unique("TR");
            string[] sku = Skus(Make.Provider(), 2);
            ErpDoc("SALES", order, customer, (sku[0], 3), (sku[1], 8));
            ErpDoc("TRANSFER", transfer, "BOD-NORTE", (sku[1], 2), (sku[0], 5));
            Assert.Subset(Pick("GetDocErpPicking", ("pResult", ""), ("pCn", Soap.Cn)).Rows.Select(r => r["ERP_DOC"]).ToHashSet(),
                new HashSet<string> { order, transfer });
            var sales = Pick("GetSapPicking", ("cn", Soap.Cn), ("erpDoc", order), ("pResult", "")).Rows;
            // Sales lines keep seeded order and quantities, and every row names the partner as
            // CODE_CUSTOMER.
            Assert.Equal(new[] { (sku[0], 3m), (sku[1], 8m) }, sales.Select(r => (r["CODE_SKU"], D(r["QTY"]))));
            Assert.All(sales, r => Assert.Equal(customer, r["CODE_CUSTOMER"]));
            var itr = Pick("GetSapPickingItr", ("cn", Soap.Cn), ("erpDoc", transfer), ("pResult", "")).Rows;
            Assert.Equal(new[] { (sku[1], 2m), (sku[0], 5m) }, itr.Select(r => (r["CODE_SKU"], D(r["QTY"]))));

            // The picking mirrors the sales order's quantities, 3 and 8.
            int id = DirectPicking(customer, op, (sku[0], 3f), (sku[1], 8f));
            // The password sent is "pw-" plus the login. On success pResult is "OK" and the single
            // row is the supervisor.
            var valid = Pick("ValidatePickingUnlock", ("cs", Soap.Cn), ("user", supervisor), ("pass", "pw-" + supervisor), ("pResult", ""));
            Assert.Equal("OK", valid.Out("pResult"));
            Assert.Equal(supervisor, valid.Rows.Single()["LOGIN"]);
            // Unlocking sets status UNLOCKED and links the picking to the ERP order. The freight
            // call then sets FREIGHT to "1", and the listing row confirms all three.
            Assert.Equal("OK", Pick("UnlockPicking", ("pickingHeader", id), ("erpDoc", order), ("status", "UNLOCKED"), ("cn", Soap.Cn)).Result);
            Assert.Equal("OK", Pick("UpdatePickingFreigth", ("cn", Soap.Cn), ("pickingHeader", id.ToString())).Result);
            var row = Pick("GetAllPicking", ("cs", Soap.Cn), ("dtBegin", Today), ("dtEnd", Today), ("pResult", "")).Rows
                .Single(r => r["PICKING_HEADER"] == id.ToString());
            Assert.Equal(("UNLOCKED", order, "1"), (row["STATUS"], row["DOC_SAP_RECEPTION"], row["FREIGHT"]));

            // The picked quantities go into the operator's presale warehouse, once.
            Db.Exec("INSERT INTO SWIFT_INVENTORY (SKU, SKU_DESCRIPTION, CODE_WAREHOUSE, LOCATION, ON_HAND, LAST_UPDATE, LAST_UPDATE_BY) "
                + "VALUES (@s, @s, @w, @w, 2, NOW(), 'test')", ("@s", sku[0]), ("@w", presale));
            // Before this transfer, 2 units of the first SKU are seeded in the presale warehouse.
            var moved = Pick("SondaInventoryTransfer", ("pickingId", id), ("pResult", ""), ("pCn", Soap.Cn));
            Assert.Equal(("true", "OK"), (moved.Result, moved.Out("pResult")));
            // Sums ON_HAND per SKU, so stock spread over several rows counts once per SKU.
            var stock = Db.Rows("SELECT SKU, SUM(ON_HAND) AS QTY FROM SWIFT_INVENTORY WHERE CODE_WAREHOUSE = @w GROUP BY SKU ORDER BY SKU",
                ("@w", presale)).ToDictionary(r => (string)r["SKU"], r => (decimal)r["QTY"]);
            // 2 seeded + 3 picked gives 5 for the first SKU. The second SKU had no stock, so it
            // holds just the 8 picked.
            Assert.Equal(new Dictionary<string, decimal> { [sku[0]] = 5m, [sku[1]] = 8m }, stock);
            var again = Pick("SondaInventoryTransfer", ("pickingId", id), ("pResult", ""), ("pCn", Soap.Cn));
            // A second transfer of the same picking is refused with Result "false" and a message
            // in pResult.
            Assert.Equal("false", again.Result);
            Assert.StartsWith("El picking ya fue transferido a la bodega de preventa.", again.Out("pResult"));
        }

        [Fact]
        public void FreightPickingIsWrittenCheckedAndCompleted()
        {
            string customer = Make.Customer(), op = Make.User();
            string[] sku = Skus(Make.Provider(), 2);
            // The freight header comes back as a row, not an id out value, and starts with FREIGHT
            // "1" and status PENDING.
            var header = Soap.Call(Freight, "InsertPickingHeaderFf", ("cn", Soap.Cn), ("classification", "2"), ("codeClient", customer),
                ("codeUser", op), ("reference", "FLETE"), ("docSap", "OV-1")).Rows.Single();
            string id = header["PICKING_HEADER"];
            Assert.Equal(("1", "PENDING"), (header["FREIGHT"], header["STATUS"]));
            // Freight dispatch is sent as text, "4" and "2.5", and compared after parsing with D.
            Assert.Equal("OK", Soap.Call(Freight, "InsertPickingDetailFf", ("cn", Soap.Cn), ("pickingHeader", id), ("codeSku", sku[0]),
                ("descriptionSku", "Caja"), ("dispatch", "4")).Result);
            Assert.Equal("OK", Soap.Call(Freight, "InsertPickingDetailFf", ("cn", Soap.Cn), ("pickingHeader", id), ("codeSku", sku[1]),
                ("descriptionSku", "Bolsa"), ("dispatch", "2.5")).Result);

            // Filters the freight list to this header's lines.
            List<Dictionary<string, string>> Mine() => Soap.Call(Freight, "GetFreightPicking", ("cn", Soap.Cn), ("pResult", "")).Rows
                .Where(r => r["PICKING_HEADER"] == id).ToList();
            var lines = Mine();
            Assert.Equal(new[] { (sku[0], 4m), (sku[1], 2.5m) }, lines.Select(r => (r["CODE_SKU"], D(r["DISPATCH"]))));
            // The result "DAÑADO" is recorded on the second line, keyed by its detail id.
            Assert.Equal("OK", Soap.Call(Freight, "UpdatePickingDetailFf", ("cn", Soap.Cn), ("pickingDetail", lines[1]["PICKING_DETAIL"]),
                ("result", "DAÑADO")).Result);
            Assert.Equal("DAÑADO", Mine().Single(r => r["CODE_SKU"] == sku[1])["RESULT"]);
            // Updating the header status removes all of its lines from the freight list.
            Assert.Equal("OK", Soap.Call(Freight, "UpdatePickingHeaderFF_STATUS", ("cn", Soap.Cn), ("pickingHeader", id)).Result);
            Assert.Empty(Mine());
        }

        [Fact]
        public void WrongSupervisorPasswordAndUnknownCustomerAreRefusedWithTheirReason()
        {
            string supervisor = Make.User(), ghost = Soap.Unique("C");
            // A wrong password gives the message in pResult and no rows.
            var wrong = Pick("ValidatePickingUnlock", ("cs", Soap.Cn), ("user", supervisor), ("pass", "not-it"), ("pResult", ""));
            Assert.Equal("La contraseña es incorrecta.", wrong.Out("pResult"));
            Assert.Empty(wrong.Rows);

            // The customer code was never inserted. The header is refused with Result "false" and
            // a pResult message that names the code.
            var header = Pick("InsertPickingHeader", ("pClasification", "2"), ("pCodeClient", ghost), ("pCoderOperator", supervisor),
                ("pReference", "X"), ("pDocSap", ""), ("pUserLogin", "TEST"), ("pSqheduleFor", Today), ("pSeq", 1),
                ("pPickingHeader", 0), ("pResult", ""), ("pCn", Soap.Cn));
            Assert.Equal(("false", $"No existe el cliente {ghost}."), (header.Result, header.Out("pResult")));
        }
    }
}
