<%@ WebService Language="C#" Class="SwiftExpressWS.SKU.SwiftExpressWssku" %>
