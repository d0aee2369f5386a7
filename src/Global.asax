<%@ Application Language="C#" Inherits="NetTG.Global" %>
