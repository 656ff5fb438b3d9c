<%@ WebService Language="C#" Class="SwiftExpressWS.Users.SwiftExpressWSUsers" %>
