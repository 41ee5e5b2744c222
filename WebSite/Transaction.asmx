<%@ WebService Language="C#" Class="Focus.Transactions.Web.Transaction" %>
