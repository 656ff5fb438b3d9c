<%@ WebService Language="C#" Class="SwiftExpressWS.Seller.SwiftExpressWSSeller" %>
