<%@ WebService Language="C#" Class="SwiftExpressWS.Inventory.SwiftExpressWSInventory" %>
