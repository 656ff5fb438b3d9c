<%@ WebService Language="C#" Class="SwiftExpressWS.Driver.SwiftExpressWSDriver" %>
