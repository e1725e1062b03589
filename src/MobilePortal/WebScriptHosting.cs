/*
 * Adapts WCF AJAX endpoints so they can be named in configuration in place of enableWebScript.
 * WebScriptHostingElement creates the behavior, and WebScriptHostingBehavior passes every
 * endpoint-behavior call to a WebScriptEnablingBehavior. On Mono only, it then changes each
 * operation in three ways: it wraps the formatter so wrapped JSON request members are matched to
 * parameters by name, it adds an initializer that makes the request's HttpContext current while
 * the operation runs, and it swaps the error handlers for one that answers with JSON and status
 * 500. SvcSessionModule works apart from the behavior and wraps the handlers of .svc requests so
 * that ASP.NET loads session state for them.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Configuration;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.ServiceModel.Web;
using System.Web;
using System.Web.SessionState;
using System.Xml;

namespace MobilePortal
{
    /// <summary>
    /// Host adaptation for the AJAX-enabled services (used in Web.config instead of enableWebScript).
    /// Applies WebScriptEnablingBehavior; on Mono it also reads wrapped JSON requests member by
    /// member, sets HttpContext.Current inside operations and answers faults as JSON.
    /// </summary>
    public class WebScriptHostingElement : BehaviorExtensionElement
    {
        public override Type BehaviorType { get { return typeof(WebScriptHostingBehavior); } }
        protected override object CreateBehavior() { return new WebScriptHostingBehavior(); }
    }

    public class WebScriptHostingBehavior : IEndpointBehavior
    {
        /// <summary>
        /// Evaluated once per process; Type.GetType gives null when no Mono.Runtime type can be
        /// loaded, so the flag is true only under the Mono runtime, and elsewhere the inner
        /// behavior alone shapes the endpoint.
        /// </summary>
        static readonly bool OnMono = Type.GetType("Mono.Runtime") != null;
        readonly WebScriptEnablingBehavior inner = new WebScriptEnablingBehavior();

        public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection parameters) { inner.AddBindingParameters(endpoint, parameters); }
        public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime runtime) { inner.ApplyClientBehavior(endpoint, runtime); }
        public void Validate(ServiceEndpoint endpoint) { inner.Validate(endpoint); }

        public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher dispatcher)
        {
            // Must run before the loop: the formatter that the inner behavior installs is the one
            // WrappedJsonFormatter keeps for replies, and the operations it sets up are the ones
            // looked up by name below.
            inner.ApplyDispatchBehavior(endpoint, dispatcher);
            if (!OnMono)
                return;
            foreach (OperationDescription od in endpoint.Contract.Operations)
            {
                DispatchOperation op = dispatcher.DispatchRuntime.Operations[od.Name];
                // Messages[0] is the request message, and its body parts supply each parameter's
                // name, Index and Type. The formatter being replaced is kept only for serializing
                // replies.
                op.Formatter = new WrappedJsonFormatter(op.Formatter, od.Messages[0].Body.Parts);
                op.CallContextInitializers.Add(new HttpContextInitializer());
            }
            // Clearing removes every handler on the channel dispatcher, including any added by the
            // inner behavior, so JsonErrorHandler alone shapes faults for all endpoints that share
            // this dispatcher.
            dispatcher.ChannelDispatcher.ErrorHandlers.Clear();
            dispatcher.ChannelDispatcher.ErrorHandlers.Add(new JsonErrorHandler());
        }
    }

    /// <summary>Reads {"name": value, ...} into the parameters of the same names, in any order.</summary>
    class WrappedJsonFormatter : IDispatchMessageFormatter
    {
        /// <summary>
        /// The formatter that was there before, used only for SerializeReply; request reading no
        /// longer reaches it.
        /// </summary>
        readonly IDispatchMessageFormatter reply;
        readonly Collection<MessagePartDescription> parts;

        public WrappedJsonFormatter(IDispatchMessageFormatter reply, Collection<MessagePartDescription> parts)
        {
            this.reply = reply;
            this.parts = parts;
        }

        /// <summary>
        /// The JSON body arrives through the JSON-to-XML reader mapping as a root element with one
        /// child per member. Members are matched to parts by exact name, and unknown members are
        /// skipped. A parameter with no member keeps the value already in the array, and a repeated
        /// member overwrites the earlier one. Example: {"b":2,"a":"x"} with parts a at index 0 and
        /// b at index 1 sets parameters[1] = 2 and then parameters[0] = "x".
        /// </summary>
        public void DeserializeRequest(Message message, object[] parameters)
        {
            if (message.IsEmpty)
                return;
            XmlDictionaryReader reader = message.GetReaderAtBodyContents();
            if (reader.IsEmptyElement)
                return;
            // Enters the root. MoveToContent skips whitespace between members, and the loop stops
            // at the root's end element.
            reader.ReadStartElement();
            while (reader.MoveToContent() == XmlNodeType.Element)
            {
                // Each match gets a new serializer whose root name is the part name, so ReadObject
                // reads exactly that member element and leaves the reader on the next one.
                MessagePartDescription part = parts.FirstOrDefault(p => p.Name == reader.LocalName);
                if (part == null)
                    reader.Skip();
                else
                    parameters[part.Index] = new DataContractJsonSerializer(part.Type, part.Name).ReadObject(reader);
            }
        }

        public Message SerializeReply(MessageVersion version, object[] parameters, object result)
        {
            return reply.SerializeReply(version, parameters, result);
        }
    }

    /// <summary>Makes the ASP.NET context of the request current on the thread that runs the operation.</summary>
    class HttpContextInitializer : ICallContextInitializer
    {
        /// <summary>
        /// Follows the RequestContext's "Context" property and then that object's "Source"
        /// property, public or not. If any link in the chain is missing, context stays null and
        /// HttpContext.Current is left unchanged. The context that was current before is returned
        /// as the state AfterInvoke gets.
        /// </summary>
        public object BeforeInvoke(InstanceContext instanceContext, IClientChannel channel, Message message)
        {
            HttpContext previous = HttpContext.Current;
            object info = Property(OperationContext.Current.RequestContext, "Context");
            HttpContext context = Property(info, "Source") as HttpContext;
            if (context != null)
                HttpContext.Current = context;
            return previous;
        }

        public void AfterInvoke(object state)
        {
            // Puts back whatever was current before the call, even null, so the thread does not
            // keep the request's context afterwards.
            HttpContext.Current = (HttpContext)state;
        }

        /// <summary>
        /// Returns null for a null target or an absent property, which lets the two-step lookup in
        /// BeforeInvoke fail quietly rather than throw.
        /// </summary>
        static object Property(object target, string name)
        {
            PropertyInfo property = target == null ? null : target.GetType().GetProperty(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            return property == null ? null : property.GetValue(target, null);
        }
    }

    /// <summary>
    /// The JSON shape of a fault: {"Message": ..., "ExceptionType": ...}, holding the exception's
    /// message and its full type name.
    /// </summary>
    [DataContract]
    class JsonFault
    {
        [DataMember] public string Message;
        [DataMember] public string ExceptionType;
    }

    /// <summary>Answers an unhandled exception as a JSON object with status 500.</summary>
    class JsonErrorHandler : IErrorHandler
    {
        /// <summary>
        /// Returning true reports the error as handled, so WCF does not abort the session or
        /// instance context because of it.
        /// </summary>
        public bool HandleError(Exception error) { return true; }

        /// <summary>
        /// WebBodyFormatMessageProperty set to Json makes the web encoder write the body as JSON
        /// rather than XML. The HttpResponseMessageProperty sets status 500 and the content type.
        /// The exception's own message goes to the client unchanged.
        /// </summary>
        public void ProvideFault(Exception error, MessageVersion version, ref Message fault)
        {
            JsonFault body = new JsonFault { Message = error.Message, ExceptionType = error.GetType().FullName };
            fault = Message.CreateMessage(version, "", body, new DataContractJsonSerializer(typeof(JsonFault)));
            fault.Properties.Add(WebBodyFormatMessageProperty.Name, new WebBodyFormatMessageProperty(WebContentFormat.Json));
            HttpResponseMessageProperty response = new HttpResponseMessageProperty { StatusCode = HttpStatusCode.InternalServerError };
            response.Headers[HttpResponseHeader.ContentType] = "application/json; charset=utf-8";
            fault.Properties.Add(HttpResponseMessageProperty.Name, response);
        }
    }

    /// <summary>Gives the .svc handlers ASP.NET session state (registered in system.web/httpModules).</summary>
    public class SvcSessionModule : IHttpModule
    {
        public void Init(HttpApplication application)
        {
            // PostMapRequestHandler fires after the handler is chosen and before session state is
            // acquired, so a replacement marked IRequiresSessionState is given a session. Only
            // .svc paths are wrapped, compared without case, and only when a handler exists and
            // does not already ask for session.
            application.PostMapRequestHandler += delegate
            {
                HttpContext context = application.Context;
                if (context.Handler != null && !(context.Handler is IRequiresSessionState)
                    && context.Request.CurrentExecutionFilePath.EndsWith(".svc", StringComparison.OrdinalIgnoreCase))
                    context.Handler = new SessionHandler(context.Handler);
            };
        }

        public void Dispose() { }

        class SessionHandler : IHttpHandler, IRequiresSessionState
        {
            readonly IHttpHandler inner;
            public SessionHandler(IHttpHandler inner) { this.inner = inner; }
            /// <summary>
            /// IsReusable is false, so each request gets its own wrapper. ProcessRequest forwards
            /// to the wrapped handler unchanged.
            /// </summary>
            public bool IsReusable { get { return false; } }
            public void ProcessRequest(HttpContext context) { inner.ProcessRequest(context); }
        }
    }
}
