<%@ WebService Language="C#" Class="SwiftExpressWS.Transaction.SwiftExpressWSTxn" %>
