// Stand-in for the equipment framework's notification service (Cimetrix.CimControlFramework.Notifications):
// keeps each handler by provider and service, hands a posted request to its handler, and prints and
// keeps each response.
using System;
using System.Collections.Generic;
using Cimetrix.Value;

namespace Cimetrix.CimControlFramework.Notifications
{
    public enum ResponseCode
    {
        Success,
        Fail
    }

    public class Request
    {
        public Request(string provider, string service)
        {
            Provider = provider;
            Service = service;
        }

        public string Provider { get; }
        public string Service { get; }
        public List<KeyValuePair<string, CxValue>> Parameters { get; } = new List<KeyValuePair<string, CxValue>>();
    }

    public class RequestPostedEventArgs : EventArgs
    {
        public RequestPostedEventArgs(Request request)
        {
            Request = request;
        }

        public Request Request { get; }
    }

    public class Response
    {
        public Response(Request request, ResponseCode code, string errorCode = null)
        {
            Request = request;
            Code = code;
            ErrorCode = errorCode;
        }

        public Request Request { get; }
        public ResponseCode Code { get; }
        public string ErrorCode { get; }
    }

    public interface INotificationClientService
    {
        void RegisterService(string provider, string service, string parameterType, string description, EventHandler<RequestPostedEventArgs> handler);
        void PostResponse(Response response);
    }

    public class NotificationClientService : INotificationClientService
    {
        private readonly Dictionary<string, EventHandler<RequestPostedEventArgs>> mHandlers = new Dictionary<string, EventHandler<RequestPostedEventArgs>>();

        public List<Response> Responses { get; } = new List<Response>();

        public void RegisterService(string provider, string service, string parameterType, string description, EventHandler<RequestPostedEventArgs> handler)
        {
            lock (mHandlers)
            {
                mHandlers[provider + "." + service] = handler;
            }
        }

        public void PostRequest(Request request)
        {
            EventHandler<RequestPostedEventArgs> handler;
            lock (mHandlers)
            {
                mHandlers.TryGetValue(request.Provider + "." + request.Service, out handler);
            }
            if (handler == null)
            {
                Console.WriteLine("No service " + request.Provider + "." + request.Service);
                return;
            }
            try
            {
                handler(this, new RequestPostedEventArgs(request));
            }
            catch (Exception ex)
            {
                Console.WriteLine("Service " + request.Service + " threw " + ex.GetType().Name + ": " + ex.Message);
            }
        }

        public void PostResponse(Response response)
        {
            lock (Responses)
            {
                Responses.Add(response);
            }
            Console.WriteLine("Response " + response.Request.Provider + "." + response.Request.Service + ": " + response.Code
                + (response.ErrorCode == null ? "" : " (" + response.ErrorCode + ")"));
        }
    }
}
