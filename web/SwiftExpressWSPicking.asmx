<%@ WebService Language="C#" Class="SwiftExpressWS.Picking.SwiftExpressWSPicking" %>
