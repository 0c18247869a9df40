<%@ Page Language="C#" Inherits="WELVALIA.IISFilter.Assets.Resources.WebLoginScreenActionsPage" %>
