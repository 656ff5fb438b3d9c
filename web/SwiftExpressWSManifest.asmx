<%@ WebService Language="C#" Class="SwiftExpressWS.Manifest.SwiftExpressWSManifest" %>
