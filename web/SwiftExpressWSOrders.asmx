<%@ WebService Language="C#" Class="SwiftExpressWS.Orders.SwiftExpressWSOrders" %>
