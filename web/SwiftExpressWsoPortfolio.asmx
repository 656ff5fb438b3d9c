<%@ WebService Language="C#" Class="SwiftExpressWS.Portfolio.SwiftExpressWsoPortfolio" %>
