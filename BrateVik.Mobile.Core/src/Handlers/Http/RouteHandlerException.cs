using System;
using System.Net;
using BrateVik.Mobile.Core.Models;

namespace BrateVik.Mobile.Core.Handlers.Http
{
    /// <summary>
    /// A failed HTTP request: the page gets the error model (status, statusText, data, config).
    /// </summary>
    public class RouteHandlerException : HandlerException
    {
        public RouteHandlerException(HttpResponseErrorModel error, Exception innerException = null) : base(error, innerException)
        {
            StatueCode = error.Status;
            Data = error.Data;
        }

        public HttpStatusCode StatueCode { get; }

        public new object Data { get; }
    }
}
