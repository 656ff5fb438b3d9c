<%@ WebService Language="C#" Class="SwiftExpressWS.PriceList.SwiftExpressWsoPriceList" %>
