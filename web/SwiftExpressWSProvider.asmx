<%@ WebService Language="C#" Class="SwiftExpressWS.Provider.SwiftExpressWSProvider" %>
