<%@ WebService Language="C#" Class="SwiftExpressWS.Customer.SwiftExpressWSCustomer" %>
