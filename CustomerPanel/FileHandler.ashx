<%@ WebHandler Language="C#" CodeBehind="FileHandler.ashx.cs" Class="CustomerPanel.FileHandler" %>
