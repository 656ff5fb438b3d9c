/*
 * Integration tests that call the SOAP services for SKUs, sellers, portfolios, price lists,
 * payment methods and tags, and check their results by reading back through those services' own
 * list methods. Every test makes its own records with Soap.Unique codes, so tests never depend on
 * each other's data. The private helpers encode each service's argument order: List puts cn first
 * and an empty pResult last, and P appends pResult and then pCn after the caller's arguments. Most
 * tests insert links, check the assigned and available lists, remove one link and see it move back
 * to available, and finish with a bulk delete.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Xunit;

namespace SwiftExpress.Tests
{
    /// <summary>SKUs, SKU sale pack units, sellers by SKU, portfolios, price lists, customer payment methods and tags,
    /// through SOAP.</summary>
    public class SkuTests
    {
        /// <summary>
        /// Service names go to Soap.Call exactly as written here, mixed casing included (Wssku,
        /// WSIncome, Wso...).
        /// </summary>
        const string Sku = "SwiftExpressWssku", Income = "SwiftExpressWSIncome", Seller = "SwiftExpressWSSeller",
            Portfolio = "SwiftExpressWsoPortfolio", PriceList = "SwiftExpressWsoPriceList", Payment = "SwiftExpressWSPaymentMethod",
            Tag = "SwiftExpressWSTag";

        /// <summary>
        /// Rows that lack the column are skipped instead of throwing, and row order is kept, e.g.
        /// [{CODE_SKU:"A"}, {X:"1"}] gives ["A"]; no rows gives an empty array.
        /// </summary>
        static string[] Codes(IEnumerable<Dictionary<string, string>> rows, string column) =>
            rows.Where(r => r.ContainsKey(column)).Select(r => r[column]).ToArray();

        /// <summary>
        /// Only Rows comes back, so Result, out values and any Fault are dropped. GetTagsByBatch,
        /// for example, is sent as (cn, batchId, pResult).
        /// </summary>
        static List<Dictionary<string, string>> List(string service, string method, params (string, object)[] args) =>
            Soap.Call(service, method, new[] { ("cn", (object)Soap.Cn) }.Concat(args).Append(("pResult", "")).ToArray()).Rows;

        // Portfolio, price list and payment method services: (args..., pResult, pCn).
        static Soap.Response P(string service, string method, params (string, object)[] args) =>
            Soap.Call(service, method, args.Append(("pResult", "")).Append(("pCn", Soap.Cn)).ToArray());

        /// <summary>
        /// Checks the pResult out value, not the method's Result, which these services may report
        /// separately (see the Insert checks that compare both).
        /// </summary>
        static void Ok(Soap.Response r) => Assert.Equal("OK", r.Out("pResult"));

        /// <summary>
        /// Returns Result instead of asserting, so ErrorPaths can read the duplicate-code message.
        /// The barcode is "750" plus the code, and the family is GENERAL, which the Skus test
        /// confirms exists.
        /// </summary>
        static string InsertSku(string code, string description = "Galleta") =>
            Soap.Call(Sku, "InsertSku", ("cn", Soap.Cn), ("codeSku", code), ("descriptionSku", description),
                ("classificationSku", "A"), ("barcodeSku", "750" + code), ("codeProvider", ""), ("price", "10.50"),
                ("measure", "UN"), ("unit", 1), ("weight", 1.5), ("volume", 2.0), ("lastUpdate", ""), ("lastUpdateBy", "TEST"),
                ("handleSn", "0"), ("handleBatch", "1"), ("largo", 3.0), ("ancho", 4.0), ("alto", 5.0),
                ("codeFamily", "GENERAL"), ("handleDimension", 1)).Result;

        /// <summary>
        /// Fails the calling test right away if the insert does not answer "OK", so later steps
        /// always work on an existing SKU.
        /// </summary>
        static string NewSku() { var c = Soap.Unique("K"); Assert.Equal("OK", InsertSku(c)); return c; }

        /// <summary>
        /// Only the generated seller code is kept; whatever Make.User returns is discarded.
        /// </summary>
        static string NewSeller() { var s = Soap.Unique("S"); Make.User(seller: s); return s; }

        [Fact]
        public void Skus()
        {
            // The warehouse code and both SKUs are fresh for this run.
            string wh = Soap.Unique("W"), a = NewSku(), b = NewSku();
            int dc = Random.Shared.Next(100000, int.MaxValue);
            Soap.Call("SwiftExpressWSWarehouse", "InsertWarehouse", ("cn", Soap.Cn), ("codeWarehouse", wh),
                ("descriptionWarehouse", "Bodega"), ("weatherWarehouse", "SECO"), ("statusWarehouse", "ACTIVA"), ("lastUpdate", ""),
                ("lastUpdateBy", "TEST"), ("warehouseextern", 0), ("barcode", wh), ("sdescription", "B"), ("type", 1), ("erp", wh),
                ("address", "Zona 1"), ("gps", "0,0"), ("distributionCenterId", dc), ("codeWarehouse3pl", ""));
            var login = Make.User(wh, seller: Soap.Unique("S"));

            // The GENERAL family that InsertSku uses, and the KG weight unit, must be listed.
            Assert.Contains("GENERAL", Codes(List(Sku, "GetFamilySku"), "CODE_FAMILY_SKU"));
            Assert.Contains("KG", Codes(List(Sku, "GetWeightUnit"), "CODE_WEIGHT_UNIT"));
            // Assert.Subset(superset, subset): both new SKUs must appear in the Income service's
            // GetSku, which takes its connection as "cs", not "cn".
            Assert.Subset(Codes(Soap.Call(Income, "GetSku", ("cs", Soap.Cn), ("pResult", "")).Rows, "CODE_SKU").ToHashSet(),
                new HashSet<string> { a, b });

            // Single throws on zero or duplicate rows for a code, so every lookup also asserts
            // that the code is unique.
            Dictionary<string, string> Kept(List<Dictionary<string, string>> rows, string code) => rows.Single(r => r["CODE_SKU"] == code);
            List<Dictionary<string, string>> GetSku() =>
                Soap.Call(Sku, "GetSku", ("login", login), ("cn", Soap.Cn), ("pResult", "")).Rows;
            // A freshly inserted SKU starts with inventory in distribution center "0".
            Assert.Equal("0", Kept(GetSku(), a)["INVENTORY_IN_DISTRIBUTION_CENTER"]);
            var set = Soap.Call(Sku, "ActivateInvetory", ("login", login), ("skus", a + "," + b), ("activating", "1"),
                ("cn", Soap.Cn), ("pResult", "")).Rows;
            // Both SKUs report "1" in the rows returned by activation itself.
            Assert.Equal(new[] { "1", "1" }, new[] { a, b }.Select(c => Kept(set, c)["INVENTORY_IN_DISTRIBUTION_CENTER"]));
            Soap.Call(Sku, "ActivateInvetory", ("login", login), ("skus", b), ("activating", "0"), ("cn", Soap.Cn), ("pResult", ""));
            var rows = GetSku();
            Assert.Equal(dc.ToString(CultureInfo.InvariantCulture), Kept(rows, a)["DISTRIBUTION_CENTER_ID"]);
            Assert.Equal(("1", "0"), (Kept(rows, a)["INVENTORY_IN_DISTRIBUTION_CENTER"], Kept(rows, b)["INVENTORY_IN_DISTRIBUTION_CENTER"]));

            Assert.Equal("OK", Soap.Call(Sku, "UpdateSku", ("cn", Soap.Cn), ("sku", a), ("descriptionSku", "Galleta grande"),
                ("classificationSku", "B"), ("barcodeSku", "1"), ("codeProvider", ""), ("price", "12"), ("measure", "CAJA"),
                ("unit", 2), ("weight", 2.5), ("volume", 1.0), ("lastUpdate", ""), ("lastUpdateBy", "TEST"), ("handleSn", "0"),
                ("handleBatch", "0"), ("largo", 1.0), ("ancho", 1.0), ("alto", 1.0), ("codeFamily", "BEBIDAS"),
                ("handleDimension", 0)).Result);
            // GetIdentity takes no pResult; Assert.Single returns its only row.
            var sku = Assert.Single(Soap.Call(Sku, "GetIdentity", ("cn", Soap.Cn), ("param", a)).Rows);
            Assert.Equal(("Galleta grande", "BEBIDAS", "Bebidas"), (sku["DESCRIPTION_SKU"], sku["CODE_FAMILY_SKU"], sku["DESCRIPTION_FAMILY_SKU"]));
            // Reads the new description through the Income service as well, so the update is seen
            // by a second service.
            Assert.Equal("Galleta grande", Assert.Single(Soap.Call(Income, "ObtainDescriptionSku", ("codeSku", a), ("cs", Soap.Cn),
                ("pResult", "")).Rows)["DESCRIPTION_SKU"]);

            // DeleteSku needs pResult; ErrorPaths shows that leaving it out gives a SOAP fault.
            Assert.Equal("OK", Soap.Call(Sku, "DeleteSku", ("cn", Soap.Cn), ("sku", a), ("pResult", "")).Out("pResult"));
            // After the delete, GetIdentity returns no row for a.
            Assert.Empty(Soap.Call(Sku, "GetIdentity", ("cn", Soap.Cn), ("param", a)).Rows);
        }

        [Fact]
        public void SkuSalePackUnits()
        {
            string a = NewSku(), b = NewSku();
            var units = Codes(List(Sku, "GetPackUnit"), "CODE_PACK_UNIT").Distinct().Take(2).ToArray();
            Assert.Equal(2, units.Length);
            // GetValueOrDefault skips rows without CODE_SKU. A SKU with no row gives null through
            // ?., and a SKU with two rows makes SingleOrDefault throw.
            string Unit(string code) => List(Sku, "GetPackUnit").SingleOrDefault(r => r.GetValueOrDefault("CODE_SKU") == code)?["CODE_PACK_UNIT"];
            foreach (var (unit, code) in new[] { (units[0], a), (units[0], b), (units[1], b) })
                Assert.Equal("OK", Soap.Call(Sku, "InsertOrUpdatePackUnitSku", ("cn", Soap.Cn), ("codePackUnit", unit), ("codeSku", code)).Result);
            Assert.Equal((units[0], units[1]), (Unit(a), Unit(b)));

            Soap.Call(Sku, "DeletePackUnitSku", ("cn", Soap.Cn), ("codePackUnit", units[0]), ("codeSku", a));
            Assert.Equal((null, units[1]), (Unit(a), Unit(b)));
        }

        [Fact]
        public void SellersBySku()
        {
            string a = NewSku(), b = NewSku(), s1 = NewSeller(), s2 = NewSeller();
            Assert.Subset(Codes(List(Seller, "GetAllSellers"), "SELLER_CODE").ToHashSet(), new HashSet<string> { s1, s2 });
            foreach (var (sku, seller) in new[] { (a, s1), (b, s1), (a, s2) })
                Assert.Equal("OK", Soap.Call(Seller, "InsertSellerBySku", ("cn", Soap.Cn), ("skuCode", sku), ("sellerCode", seller),
                    ("lastUpdateBy", "TEST")).Result);
            List<Dictionary<string, string>> Of(string seller) =>
                Soap.Call(Seller, "GetSkuSellerBySku", ("cn", Soap.Cn), ("codeSeller", seller), ("pResult", "")).Rows;
            // Both sides are sorted, because the service's row order is not relied on.
            Assert.Equal(new[] { a, b }.OrderBy(x => x), Codes(Of(s1), "SKU_CODE").OrderBy(x => x));

            // CODE_RELATION comes from the listing and is the only key UpdateFrequentSellerBySku
            // accepts.
            var relation = Of(s1).Single(r => r["SKU_CODE"] == b)["CODE_RELATION"];
            Assert.Equal("OK", Soap.Call(Seller, "UpdateFrequentSellerBySku", ("cn", Soap.Cn), ("codeRelation", relation),
                ("frequent", "3")).Result);
            var all = List(Seller, "GetSellerBySku");
            // Reads the full GetSellerBySku list. SELLER_NAME is expected to be "Vendedor " plus
            // the seller code.
            Assert.Equal(("3", "Vendedor " + s1), (all.Single(r => r["CODE_RELATION"] == relation)["FREQUENT"],
                all.Single(r => r["CODE_RELATION"] == relation)["SELLER_NAME"]));

            Assert.Equal("OK", Soap.Call(Seller, "DeleteSellerBySku", ("cn", Soap.Cn), ("skuCode", a), ("sellerCode", s1)).Result);
            Assert.Equal(new[] { b }, Codes(Of(s1), "SKU_CODE"));
            Assert.Equal(new[] { a }, Codes(Of(s2), "SKU_CODE"));
        }

        [Fact]
        public void Portfolios()
        {
            string p = Soap.Unique("PF"), k1 = NewSku(), k2 = NewSku(), s1 = NewSeller(), s2 = NewSeller();
            // InsertPortFolio reports success twice: Result "true" and pResult "OK".
            var r = P(Portfolio, "InsertPortFolio", ("pCode", p), ("pName", "Ruta norte"), ("pComment", "x"), ("pUserId", "TEST"));
            Assert.Equal(("true", "OK"), (r.Result, r.Out("pResult")));
            Ok(P(Portfolio, "UpdatePortFolio", ("pCode", p), ("pName", "Ruta sur"), ("pComment", "y"), ("pUserId", "TEST")));
            // The listing shows the updated name.
            Assert.Equal("Ruta sur", P(Portfolio, "GetPortFolio").Rows.Single(x => x["CODE_PORTFOLIO"] == p)["NAME_PORTFOLIO"]);

            // Assigned and available queries share the pCodePortfolio parameter and differ only in
            // method name.
            string[] Sellers(string m) => Codes(P(Portfolio, m, ("pCodePortfolio", p)).Rows, "CODE_SELLER");
            string[] Skus(string m) => Codes(P(Portfolio, m, ("pCodePortfolio", p)).Rows, "CODE_SKU");
            foreach (var s in new[] { s1, s2 })
                Ok(P(Portfolio, "InsertPortFolioBySeller", ("pCodePortfolio", p), ("pCodeSeller", s)));
            foreach (var k in new[] { k1, k2 })
                Ok(P(Portfolio, "InsertPortFolioBySku", ("pCodePortfolio", p), ("pCodeSku", k)));
            Assert.Equal(new[] { s1, s2 }.OrderBy(x => x), Sellers("GetPortFolioSellerAssigned").OrderBy(x => x));
            // A seller that is assigned must not also show as available.
            Assert.Empty(Sellers("GetPortFolioSellerAvailable").Intersect(new[] { s1, s2 }));
            Assert.Equal(new[] { k1, k2 }.OrderBy(x => x), Skus("GetPortFolioSkuAssigned").OrderBy(x => x));
            Assert.Empty(Skus("GetPortFolioSkuAvailable").Intersect(new[] { k1, k2 }));

            // DeletePortFolioBySeller takes only the seller code, with no portfolio.
            Ok(P(Portfolio, "DeletePortFolioBySeller", ("pCodeSeller", s1)));
            Ok(P(Portfolio, "DeletePortFolioBySku", ("pCodePortfolio", p), ("pCodeSku", k1)));
            Assert.Equal(new[] { s2 }, Sellers("GetPortFolioSellerAssigned"));
            // s1 moves back to the available list once unassigned.
            Assert.Contains(s1, Sellers("GetPortFolioSellerAvailable"));
            Assert.Equal(new[] { k2 }, Skus("GetPortFolioSkuAssigned"));
            Assert.Contains(k1, Skus("GetPortFolioSkuAvailable"));

            Ok(P(Portfolio, "DeleteAllPortFolioBySeller", ("pCodePortfolio", p)));
            Ok(P(Portfolio, "DeleteAllPortFolioBySku", ("pCodePortfolio", p)));
            Assert.Empty(Sellers("GetPortFolioSellerAssigned"));
            Assert.Empty(Skus("GetPortFolioSkuAssigned"));
            // DeletePortFolio is checked through Result "true", not pResult.
            Assert.Equal("true", P(Portfolio, "DeletePortFolio", ("pCode", p)).Result);
            Assert.DoesNotContain(p, Codes(P(Portfolio, "GetPortFolio").Rows, "CODE_PORTFOLIO"));
        }

        [Fact]
        public void PriceLists()
        {
            string l = Soap.Unique("L"), k1 = NewSku(), k2 = NewSku(), c1 = Make.Customer(), c2 = Make.Customer();
            // Like portfolios, a new price list reports Result "true" and pResult "OK".
            var r = P(PriceList, "InsertPriceList", ("pCode", l), ("pName", "Mayoreo"), ("pComment", "x"), ("pUserId", "TEST"));
            Assert.Equal(("true", "OK"), (r.Result, r.Out("pResult")));
            Ok(P(PriceList, "UpdatePriceList", ("pCode", l), ("pName", "Detalle"), ("pComment", "y"), ("pUserId", "TEST")));
            Assert.Equal("Detalle", P(PriceList, "GetPriceList").Rows.Single(x => x["CODE_PRICE_LIST"] == l)["NAME_PRICE_LIST"]);

            // GetPriceListCustomerAssigned names its parameter pCodePortfolio.
            List<Dictionary<string, string>> Get(string m) =>
                P(PriceList, m, (m == "GetPriceListCustomerAssigned" ? "pCodePortfolio" : "pCodePriceList", l)).Rows;
            // Customers come from Make.Customer; only their codes are used.
            foreach (var c in new[] { c1, c2 })
                Ok(P(PriceList, "InsertPriceListCustomer", ("pCodePriceList", l), ("pCodeCustomer", c)));
            Ok(P(PriceList, "InsertPriceListBySku", ("pCodePriceList", l), ("pCodeSku", k1), ("pCost", 12.5m)));
            Ok(P(PriceList, "InsertPriceListBySku", ("pCodePriceList", l), ("pCodeSku", k2), ("pCost", 7m)));
            Assert.Equal(new[] { c1, c2 }.OrderBy(x => x), Codes(Get("GetPriceListCustomerAssigned"), "CODE_CUSTOMER").OrderBy(x => x));
            Assert.Empty(Codes(Get("GetPriceListCustomerAvailable"), "CODE_CUSTOMER").Intersect(new[] { c1, c2 }));
            // COST is parsed with the invariant culture, so "12.5" and "12.50" both equal 12.5m.
            Assert.Equal(12.5m, decimal.Parse(Get("GetPriceListSkuAssigned").Single(x => x["CODE_SKU"] == k1)["COST"], CultureInfo.InvariantCulture));
            Assert.Empty(Codes(Get("GetPriceListSkuAvailable"), "CODE_SKU").Intersect(new[] { k1, k2 }));

            // DeletePriceListCustomer takes only the customer code.
            Ok(P(PriceList, "DeletePriceListCustomer", ("pCodeCustomer", c1)));
            Ok(P(PriceList, "DeletePriceListBySku", ("pCodePriceList", l), ("pCodeSku", k1)));
            Assert.Equal(new[] { c2 }, Codes(Get("GetPriceListCustomerAssigned"), "CODE_CUSTOMER"));
            Assert.Contains(c1, Codes(Get("GetPriceListCustomerAvailable"), "CODE_CUSTOMER"));
            Assert.Equal(new[] { k2 }, Codes(Get("GetPriceListSkuAssigned"), "CODE_SKU"));
            Assert.Contains(k1, Codes(Get("GetPriceListSkuAvailable"), "CODE_SKU"));

            Ok(P(PriceList, "DeleteAllPriceListCustomer", ("pCodePriceList", l)));
            Ok(P(PriceList, "DeleteAllPriceListBySku", ("pCodePriceList", l)));
            Assert.Empty(Get("GetPriceListCustomerAssigned"));
            Assert.Empty(Get("GetPriceListSkuAssigned"));
            // Deletion goes through once both link lists are empty.
            Assert.Equal("true", P(PriceList, "DeletePriceList", ("pCode", l)).Result);
            Assert.DoesNotContain(l, Codes(P(PriceList, "GetPriceList").Rows, "CODE_PRICE_LIST"));
        }

        [Fact]
        public void CustomerPaymentMethods()
        {
            string m = Soap.Unique("PM"), c1 = Make.Customer(), c2 = Make.Customer();
            Assert.Equal("OK", Soap.Call("SwiftExpressWSClassification", "InsertClassification", ("cn", Soap.Cn),
                ("groupClassification", "PAYMENT_METHODS"), ("nameClassification", m), ("priorityClassification", "1"),
                ("valueTextClassification", "Contado"), ("lastUpdate", ""), ("lastUpdateBy", "TEST"), ("mpc", "")).Result);
            Assert.Contains(m, Codes(P(Payment, "GetPaymentMethod").Rows, "NAME_CLASSIFICATION"));

            string[] Get(string method) => Codes(P(Payment, method, ("pCodePayment", m)).Rows, "CODE_CUSTOMER");
            // Payment method link calls report success only through Result "true".
            foreach (var c in new[] { c1, c2 })
                Assert.Equal("true", P(Payment, "InsertCustomerPaymentMethod", ("pCodePayment", m), ("pCodeCustomer", c)).Result);
            Assert.Equal(new[] { c1, c2 }.OrderBy(x => x), Get("GetPaymentMethodCustomerAssigned").OrderBy(x => x));
            Assert.Empty(Get("GetPaymentMethodCustomerAvailable").Intersect(new[] { c1, c2 }));

            // Removing c1 moves it from assigned to available.
            Assert.Equal("true", P(Payment, "DeleteCustomerPaymentMethod", ("pCodePayment", m), ("pCodeCustomer", c1)).Result);
            Assert.Equal(new[] { c2 }, Get("GetPaymentMethodCustomerAssigned"));
            Assert.Contains(c1, Get("GetPaymentMethodCustomerAvailable"));

            // The bulk delete clears every customer link for m.
            Assert.Equal("true", P(Payment, "DeleteAllPaymentMethodCustomer", ("pCodePayment", m)).Result);
            Assert.Empty(Get("GetPaymentMethodCustomerAssigned"));
        }

        [Fact]
        public void Tags()
        {
            string k = NewSku(), batch = Soap.Unique("B"), t1 = Soap.Unique("T"), t2 = Soap.Unique("T");
            // The parameter is spelled "lasUpdateBy", as the call requires it.
            foreach (var t in new[] { t1, t2 })
                Assert.Equal("OK", Soap.Call(Tag, "InsertTag", ("cn", Soap.Cn), ("tagColor", t), ("tagValueText", "Frágil"),
                    ("tagPriority", 2), ("tagComments", "x"), ("lasUpdateBy", "TEST"), ("pType", "PRODUCT"), ("pResult", "")).Result);
            Soap.Call(Tag, "UpdateTag", ("cn", Soap.Cn), ("tagColor", t1), ("tagValueText", "Vence pronto"), ("tagPriority", 5),
                ("tagComments", "y"), ("lasUpdateBy", "TEST"), ("pType", "CUSTOMER"));
            var tag = List(Tag, "GetTag").Single(r => r["TAG_COLOR"] == t1);
            Assert.Equal(("Vence pronto", "5", "Cliente"), (tag["TAG_VALUE_TEXT"], tag["TAG_PRIORITY"], tag["TYPE_DESCRIPTION"]));

            // Batches come from the inventory, which no web method of these services writes.
            Db.Exec("INSERT INTO SWIFT_INVENTORY (SKU, CODE_WAREHOUSE, LOCATION, BATCH_ID, ON_HAND, STATUS) VALUES (@s, 'W', 'L', @b, 4, 'ACTIVE')",
                ("@s", k), ("@b", batch));
            // The inserted inventory row makes batch resolve to SKU k.
            Assert.Equal(k, Assert.Single(Soap.Call(Tag, "GetSkuByBatch", ("cn", Soap.Cn), ("batchId", batch), ("pResult", "")).Rows)["SKU"]);
            foreach (var t in new[] { t1, t2 })
                Assert.Equal("", Soap.Call(Tag, "CreateTagByBatch", ("cn", Soap.Cn), ("sku", k), ("batchId", batch), ("tagColor", t)).Result ?? "");
            string[] ByBatch() => Codes(List(Tag, "GetTagsByBatch", ("batchId", batch)), "TAG_COLOR");
            Assert.Equal(new[] { t1, t2 }.OrderBy(x => x), ByBatch().OrderBy(x => x));
            Assert.Equal(new[] { t1, t2 }.OrderBy(x => x), Codes(List(Tag, "GetTagsBySku", ("sku", k), ("batch", batch)), "TAG_COLOR").OrderBy(x => x));
            // GetBatchByTag lists one row per tag on the batch, so two rows for this batch.
            Assert.Equal(2, List(Tag, "GetBatchByTag").Count(r => r["BATCH_ID"] == batch));
            // Tags already on the batch are left out of the lookup list.
            Assert.Empty(Codes(List(Tag, "GetTagsForLookup", ("batchId", batch)), "TAG_COLOR").Intersect(new[] { t1, t2 }));

            Soap.Call(Tag, "DeleteTagByBatch", ("cn", Soap.Cn), ("tagColor", t1), ("batchId", batch));
            Assert.Equal(new[] { t2 }, ByBatch());
            Assert.Contains(t1, Codes(List(Tag, "GetTagsForLookup", ("batchId", batch)), "TAG_COLOR"));
            // DeleteTag removes t1 from GetTag altogether.
            Assert.Equal("OK", Soap.Call(Tag, "DeleteTag", ("cn", Soap.Cn), ("tagColor", t1), ("pResult", "")).Out("pResult"));
            Assert.DoesNotContain(t1, Codes(List(Tag, "GetTag"), "TAG_COLOR"));
        }

        [Fact]
        public void ErrorPaths()
        {
            // The same SKU code twice: ExceptionClassifier's duplicate-key message.
            var code = NewSku();
            // The second insert reuses the code (and so the barcode) with a new description, and
            // returns the message instead of "OK".
            Assert.Equal("Ya existe un registro con el mismo código.", InsertSku(code, "Otra"));

            // InsertTag with priority 0 stores no priority.
            var t = Soap.Unique("T");
            // Priority 0 is accepted with "OK".
            Assert.Equal("OK", Soap.Call(Tag, "InsertTag", ("cn", Soap.Cn), ("tagColor", t), ("tagValueText", "Sin prioridad"),
                ("tagPriority", 0), ("tagComments", ""), ("lasUpdateBy", "TEST"), ("pType", "PRODUCT"), ("pResult", "")).Result);
            // GetValueOrDefault turns a missing column into "", so both an absent and an empty
            // TAG_PRIORITY pass.
            Assert.Equal("", List(Tag, "GetTag").Single(r => r["TAG_COLOR"] == t).GetValueOrDefault("TAG_PRIORITY", ""));

            // DeleteSku without pResult: a SOAP fault.
            Assert.NotNull(Soap.Call(Sku, "DeleteSku", ("cn", Soap.Cn), ("sku", code)).Fault);
        }
    }
}
