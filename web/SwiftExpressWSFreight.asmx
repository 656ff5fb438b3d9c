<%@ WebService Language="C#" Class="SwiftExpressWS.Freight.SwiftExpressWSFreight" %>
