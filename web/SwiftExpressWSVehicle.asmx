<%@ WebService Language="C#" Class="SwiftExpressWS.Vehicle.SwiftExpressWSVehicle" %>
