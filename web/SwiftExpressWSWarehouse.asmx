<%@ WebService Language="C#" Class="SwiftExpressWS.SwiftExpressWSWarehouse" %>
