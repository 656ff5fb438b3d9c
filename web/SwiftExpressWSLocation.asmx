<%@ WebService Language="C#" Class="SwiftExpressWS.Location.SwiftExpressWSLocation" %>
