<%@ WebService Language="C#" Class="SwiftExpressWS.Count.SwiftExpresWSCount" %>
