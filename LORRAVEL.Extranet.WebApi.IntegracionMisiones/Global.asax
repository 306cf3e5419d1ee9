<%@ Application Codebehind="Global.asax.cs" Inherits="LORRAVEL.Extranet.WebApi.IntegracionMisiones.WebApiApplication" Language="C#" %>
