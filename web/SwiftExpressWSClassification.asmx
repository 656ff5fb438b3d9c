<%@ WebService Language="C#" Class="SwiftExpressWS.Classification.SwiftExpressWSClassification" %>
