<%@ WebService Language="C#" Class="SwiftExpressWS.Tag.SwiftExpressWSTag" %>
