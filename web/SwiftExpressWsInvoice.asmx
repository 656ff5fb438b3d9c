<%@ WebService Language="C#" Class="SwiftExpressWS.Invoice.SwiftExpressWsInvoice" %>
