<%@ WebService Language="C#" Class="SwiftExpressWS.Task.SwiftExpressWSTask" %>
