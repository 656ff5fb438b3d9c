<%@ WebService Language="C#" Class="SwiftExpressWS.Login.SwiftExpressWSLogin" %>
