<%@ WebService Language="C#" Class="SwiftExpressWS.Income.SwiftExpressWSIncome" %>
