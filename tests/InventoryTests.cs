/*
 * Checks the inventory reports and the cycle-count web methods against a live database. A fixture
 * warehouse with one picking and one non-picking location and SKUs are made through the catalog
 * services, while inventory and movement rows are inserted with SQL and then read back through
 * each report. The List helper gives every report call the same shape (cn first, pResult last) and
 * fails on a null response. Cycle-count tests create a header, add details, and walk it through
 * assignment, cancellation and deletion, reading the header after each step.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Xunit;

namespace SwiftExpress.Tests
{
    // Inventory reports (SwiftExpressWSInventory) and cycle counts (SwiftExpresWSCount).
    public class InventoryTests
    {
        const string Inv = "SwiftExpressWSInventory", Cnt = "SwiftExpresWSCount";

        static List<Dictionary<string, string>> List(string service, string method, params (string, object)[] args)
        {
            // Arguments go out as cn, then the caller's, then an empty pResult out placeholder.
            var r = Soap.Call(service, method, new[] { ("cn", (object)Soap.Cn) }.Concat(args).Append(("pResult", "")).ToArray());
            // The message joins pResult and the fault text so a failing call shows why.
            Assert.False(r.IsNull, method + ": " + r.Out("pResult") + r.Fault);
            return r.Rows;
        }

        /// <summary>
        /// Parsed with the invariant culture so "12.5" reads the same on any machine culture;
        /// throws if the column is missing.
        /// </summary>
        static decimal Num(Dictionary<string, string> row, string column) => decimal.Parse(row[column], CultureInfo.InvariantCulture);

        // A warehouse with a picking location and one that does not allow picking (the catalogs' web methods).
        static (string Wh, string Pick, string NoPick) Warehouse()
        {
            // pick gets allowPicking "1" and noPick "0"; the reports below tell them apart by that
            // flag.
            string wh = Soap.Unique("W"), pick = Soap.Unique("L"), noPick = Soap.Unique("L");
            Soap.Call("SwiftExpressWSWarehouse", "InsertWarehouse", ("cn", Soap.Cn), ("codeWarehouse", wh), ("descriptionWarehouse", "Bodega " + wh), ("statusWarehouse", "ACTIVA"));
            foreach (var (loc, allow) in new[] { (pick, "1"), (noPick, "0") })
                Soap.Call("SwiftExpressWSLocation", "InsertLocation", ("cn", Soap.Cn), ("codeLocation", loc), ("codeWarehouse", wh), ("allowPicking", allow), ("estatusUbicacion", "ACTIVA"));
            // InsertWarehouse and InsertLocation results are not asserted, so the table is checked
            // directly for both locations.
            Assert.Equal(2, Db.Rows("SELECT 1 FROM SWIFT_LOCATIONS WHERE CODE_WAREHOUSE = @w", ("@w", wh)).Count);
            return (wh, pick, noPick);
        }

        [Fact]
        public void InventoryReportsFindTheInventoryAndItsMovements()
        {
            var (wh, pick, noPick) = Warehouse();
            // SKU a costs 2.5 and b costs 10; these feed the valuation asserted below.
            string prov = Make.Provider(), a = Make.Sku(prov, "2.5"), b = Make.Sku(prov, "10");
            // The handheld app writes the inventory and its movements: a at the picking location, b where picking is not allowed.
            foreach (var (sku, loc, qty, status) in new[] { (a, pick, 5, "DISPONIBLE"), (b, noPick, 3, "BLOQUEADO") })
            {
                // BATCH_ID and SKU_DESCRIPTION both reuse the SKU code; rows are stamped with
                // NOW(), which is why the date ranges below use today.
                Db.Exec("INSERT INTO SWIFT_INVENTORY (SKU, SKU_DESCRIPTION, CODE_WAREHOUSE, LOCATION, BATCH_ID, ON_HAND, STATUS, LAST_UPDATE, LAST_UPDATE_BY) VALUES (@s, @s, @w, @l, @s, @q, @st, NOW(), 'test')",
                    ("@s", sku), ("@w", wh), ("@l", loc), ("@q", qty), ("@st", status));
                Db.Exec("INSERT INTO SWIFT_INVENTORY_MOVEMENTS (SKU, CODE_WAREHOUSE, LOCATION, BATCH_ID, QTY, TXN_TYPE, TXN_DATE, LAST_UPDATE_BY) VALUES (@s, @w, @l, @s, @q, 'RECEPTION', NOW(), 'test')",
                    ("@s", sku), ("@w", wh), ("@l", loc), ("@q", qty));
            }
            var today = DateTime.Today;
            // Filters a report to one SKU by a column name, since reports use either SKU or
            // CODE_SKU; GetValueOrDefault keeps rows without that column from throwing.
            Func<List<Dictionary<string, string>>, string, string, List<Dictionary<string, string>>> mine =
                (rows, col, sku) => rows.Where(r => r.GetValueOrDefault(col) == sku).ToList();

            // Both reports must give exactly one row per SKU, with a at its picking location and
            // b's on-hand of 3.
            foreach (var rows in new[] { List(Inv, "GetLocationInventory", ("dtBegin", today), ("dtEnd", today)), List(Inv, "GetInventory") })
            {
                Assert.Equal(pick, Assert.Single(mine(rows, "SKU", a))["LOCATION"]);
                Assert.Equal(3m, Num(Assert.Single(mine(rows, "SKU", b)), "ON_HAND"));
            }
            var byProvider = List(Inv, "GetProviderInventory");
            // The provider name comes from Make.Provider's "Proveedor " prefix.
            Assert.Equal("Proveedor " + prov, Assert.Single(mine(byProvider, "CODE_SKU", a))["NAME_PROVIDER"]);
            Assert.Equal(3m, Num(Assert.Single(mine(byProvider, "CODE_SKU", b)), "ON_HAND"));
            var consolidated = List(Inv, "GetConsolidatedInventory");
            Assert.Equal(5m, Num(Assert.Single(mine(consolidated, "CODE_SKU", a)), "ON_HAND"));
            Assert.Equal("Producto " + b, Assert.Single(mine(consolidated, "CODE_SKU", b))["DESCRIPTION_SKU"]);
            var valued = List(Inv, "GetValorizationInventory");
            // TOTAL_VALUE is on-hand times cost: 5 × 2.5 = 12.5 for a and 3 × 10 = 30 for b.
            Assert.Equal(12.5m, Num(Assert.Single(mine(valued, "CODE_SKU", a)), "TOTAL_VALUE"));
            Assert.Equal(30m, Num(Assert.Single(mine(valued, "CODE_SKU", b)), "TOTAL_VALUE"));
            var byStatus = List(Inv, "GetStatusInventory");
            Assert.Equal("BLOQUEADO", Assert.Single(mine(byStatus, "CODE_SKU", b))["STATUS"]);
            Assert.Equal("DISPONIBLE", Assert.Single(mine(byStatus, "CODE_SKU", a))["STATUS"]);
            // Only the picking location counts for picking.
            var forPicking = List(Inv, "GetStatusInventoryForPicking");
            Assert.Single(mine(forPicking, "CODE_SKU", a));
            Assert.Empty(mine(forPicking, "CODE_SKU", b));
            var inventoryPicking = List(Inv, "GetInventoryPicking");
            Assert.Single(mine(inventoryPicking, "SKU", a));
            Assert.Empty(mine(inventoryPicking, "SKU", b));
            // Not routed through List: the warehouse code comes first, and the whole result is
            // checked, not a filtered part.
            var stockCall = Soap.Call(Inv, "GetStockForPicking", ("codigoBodega", wh), ("cn", Soap.Cn), ("pResult", ""));
            var stock = stockCall.Rows;
            // The fixture warehouse holds both SKUs, yet only one row comes back, so b's stock at
            // the non-picking location is left out.
            Assert.Equal(5m, Num(Assert.Single(stock), "ON_HAND"));
            Assert.Equal(a, stock[0]["CODE_SKU"]);
            var history = List(Inv, "GetHistSku", ("sku", a), ("dtBegin", today), ("dtEnd", today));
            // a has a single RECEPTION movement of 5 today.
            Assert.Equal(5m, Num(Assert.Single(history), "QTY"));
            var movements = List(Inv, "GetInventoryMovement", ("startDate", today), ("endDate", today));
            Assert.Single(mine(movements, "SKU", a));
            // Movements keep the location they were written with, here b's non-picking one.
            Assert.Equal(noPick, Assert.Single(mine(movements, "SKU", b))["LOCATION"]);
        }

        static string NewCount(string name)
        {
            // A location-type count with sequence 1; the call answers with the new header row.
            var r = Soap.Call(Cnt, "InsertCountHeader", ("cn", Soap.Cn), ("countType", "UBICACION"), ("countName", name), ("assignedBy", "test"), ("seq", "1"));
            var row = Assert.Single(r.Rows);
            Assert.Equal(name, row["COUNT_NAME"]);
            // The returned COUNT_ID is the key every later count call takes.
            return row["COUNT_ID"];
        }

        /// <summary>
        /// Fails unless exactly one header comes back for the id.
        /// </summary>
        static Dictionary<string, string> Header(string id) => Assert.Single(List(Cnt, "GetCountHeaderById", ("countId", id)));

        [Fact]
        public void CycleCountWithTwoDetails()
        {
            // The two locations of the fixture warehouse serve as the count's two locations.
            var (wh, loc1, loc2) = Warehouse();
            string name = Soap.Unique("C"), sku1 = Soap.Unique("S"), sku2 = Soap.Unique("S"), batch1 = Soap.Unique("B"), batch2 = Soap.Unique("B");
            string id = NewCount(name);
            foreach (var (loc, sku, batch) in new[] { (loc1, sku1, batch1), (loc2, sku2, batch2) })
                Assert.Equal("OK", Soap.Call(Cnt, "InsertCountDetail", ("cn", Soap.Cn), ("countId", id), ("location", loc), ("countOperator", "op"),
                    ("countSku", sku), ("countSkuDescription", "Producto " + sku), ("countBatchId", batch)).Result);

            var header = Header(id);
            Assert.Equal("CREATED", header["COUNT_STATUS"]);
            // DETAILS comes back as text, so it is compared to "2".
            Assert.Equal("2", header["DETAILS"]);
            Assert.Single(List(Cnt, "GetCountHeaders", ("dtBegin", DateTime.Today), ("dtEnd", DateTime.Today)), h => h["COUNT_ID"] == id);
            var byWarehouse = List(Cnt, "GetWarehouseCount", ("warehouse", wh));
            // The warehouse listing returns the details in the order they were inserted, loc1
            // before loc2.
            Assert.Equal(new[] { loc1, loc2 }, byWarehouse.Select(r => r["LOCATION"]));
            Assert.All(byWarehouse, r => Assert.Equal(id, r["COUNT_ID"]));
            Assert.Equal(loc1, Assert.Single(List(Cnt, "GetBatchCount", ("batch", batch1)))["LOCATION"]);
            Assert.Equal(batch2, Assert.Single(List(Cnt, "GetLocationCount", ("location", loc2)))["COUNT_BATCH_ID"]);
            // GetSkuCount takes no filter, so only this count's rows are counted.
            Assert.Equal(2, List(Cnt, "GetSkuCount").Count(r => r["COUNT_ID"] == id));

            // Assign to the first user (by its CORRELATIVE), cancel, delete the details.
            var user = Db.Rows("SELECT CORRELATIVE, LOGIN FROM SWIFT_USERS ORDER BY CORRELATIVE LIMIT 1")[0];
            // Assignment is by CORRELATIVE, but the header reports the user's LOGIN.
            Assert.Equal("OK", Soap.Call(Cnt, "UpdateUserCount", ("cn", Soap.Cn), ("countId", id), ("correlative", user["CORRELATIVE"].ToString())).Result);
            header = Header(id);
            // The same user's LOGIN must now appear in COUNT_ASSIGNED_TO.
            Assert.Equal(user["LOGIN"], header["COUNT_ASSIGNED_TO"]);
            Assert.Equal("ASSIGNED", header["COUNT_STATUS"]);
            Assert.Equal("OK", Soap.Call(Cnt, "CancelCount", ("cn", Soap.Cn), ("countId", id)).Result);
            // Cancelling moves the status from ASSIGNED to CANCELED.
            Assert.Equal("CANCELED", Header(id)["COUNT_STATUS"]);
            Assert.Equal("OK", Soap.Call(Cnt, "DeleteCount", ("cn", Soap.Cn), ("countId", id)).Result);
            // Deleting removes the details but the header remains, since Header still finds
            // exactly one row.
            Assert.Equal("0", Header(id)["DETAILS"]);
            Assert.Empty(List(Cnt, "GetWarehouseCount", ("warehouse", wh)));
        }

        [Fact]
        public void InsertCountDetailStoresNullStringsAsNulls()
        {
            string id = NewCount(Soap.Unique("C")), sku = Soap.Unique("S");
            // The literal text "NULL" is sent for location, description and batch, while the SKU
            // is a real value.
            Assert.Equal("OK", Soap.Call(Cnt, "InsertCountDetail", ("cn", Soap.Cn), ("countId", id), ("location", "NULL"), ("countOperator", "op"),
                ("countSku", sku), ("countSkuDescription", "NULL"), ("countBatchId", "NULL")).Result);
            // Read straight from the detail table to see the stored values rather than a report's
            // rendering of them.
            var row = Assert.Single(Db.Rows("SELECT * FROM SWIFT_CYCLE_COUNT_DETAIL WHERE COUNT_ID = @id", ("@id", id)));
            Assert.Equal(sku, row["COUNT_SKU"]);
            // Each "NULL" string must be stored as a database null, while COUNT_SKU keeps its
            // value.
            Assert.Null(row["LOCATION"]);
            Assert.Null(row["COUNT_SKU_DESCRIPTION"]);
            Assert.Null(row["COUNT_BATCH_ID"]);
        }
    }
}
