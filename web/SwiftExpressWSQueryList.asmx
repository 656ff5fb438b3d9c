<%@ WebService Language="C#" Class="SwiftExpressWS.QueryList.SwiftExpressWSQueryList" %>
