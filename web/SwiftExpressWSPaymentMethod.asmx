<%@ WebService Language="C#" Class="SwiftExpressWS.PaymentMethod.SwiftExpressWSPaymentMethod" %>
