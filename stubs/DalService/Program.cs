// Stand-in for the remote DAL service at http://<host:port>/DALService/DAL.svc, the server that
// DbAccess calls in remote mode. That service is not part of this project; this small program
// answers the same IDAL operations as SOAP 1.2 messages with WS-Addressing 1.0 (what the client's
// WSHttpBinding sends with security None), and does the work through the library's own DbAccess
// in direct mode, with the gmis.config in its own output folder.
// Usage: dotnet DalService.dll 127.0.0.1:PORT
using System;
using System.IO;
using System.Net;
using System.Reflection;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Text;
using System.Xml;
using DatabaseProvider;

const string Ns = "http://tempuri.org/";
MessageVersion version = MessageVersion.Soap12WSAddressing10;
IDAL service = new DalService();
HttpListener listener = new HttpListener();
listener.Prefixes.Add("http://" + args[0] + "/DALService/DAL.svc/");
listener.Start();
Console.WriteLine("DAL service listening on http://" + args[0] + "/DALService/DAL.svc");

while (true)
{
    HttpListenerContext context = listener.GetContext();
    Message request = Message.CreateMessage(XmlReader.Create(context.Request.InputStream), int.MaxValue, version);
    Message reply;
    try
    {
        // The operation is the last part of the Action, such as http://tempuri.org/IDAL/Query.
        string op = request.Headers.Action.Substring(request.Headers.Action.LastIndexOf('/') + 1);
        MethodInfo method = typeof(IDAL).GetMethod(op);
        ParameterInfo[] parameters = method.GetParameters();
        object[] callArgs = new object[parameters.Length];
        XmlDictionaryReader body = request.GetReaderAtBodyContents();
        body.ReadStartElement(op, Ns);
        foreach (ParameterInfo p in parameters)
        {
            Type type = p.ParameterType.IsByRef ? p.ParameterType.GetElementType() : p.ParameterType;
            callArgs[p.Position] = new DataContractSerializer(type, p.Name, Ns).ReadObject(body);
        }
        object result = method.Invoke(service, callArgs);

        // <OpResponse> holds <OpResult> and then each ref parameter, as the WCF client reads them.
        MemoryStream ms = new MemoryStream();
        using (XmlDictionaryWriter writer = XmlDictionaryWriter.CreateTextWriter(ms, Encoding.UTF8, false))
        {
            writer.WriteStartElement(op + "Response", Ns);
            if (method.ReturnType != typeof(void))
                new DataContractSerializer(method.ReturnType, op + "Result", Ns).WriteObject(writer, result);
            foreach (ParameterInfo p in parameters)
            {
                if (p.ParameterType.IsByRef)
                    new DataContractSerializer(p.ParameterType.GetElementType(), p.Name, Ns).WriteObject(writer, callArgs[p.Position]);
            }
            writer.WriteEndElement();
        }
        ms.Position = 0;
        reply = Message.CreateMessage(version, Ns + "IDAL/" + op + "Response",
            XmlDictionaryReader.CreateTextReader(ms, XmlDictionaryReaderQuotas.Max));
    }
    catch (Exception e)
    {
        string reason = (e is TargetInvocationException && e.InnerException != null ? e.InnerException : e).Message;
        reply = Message.CreateMessage(version, new FaultCode("Receiver"), reason, "http://www.w3.org/2005/08/addressing/soap/fault");
        context.Response.StatusCode = 500;
    }
    reply.Headers.RelatesTo = request.Headers.MessageId;
    context.Response.ContentType = "application/soap+xml; charset=utf-8";
    using (XmlDictionaryWriter writer = XmlDictionaryWriter.CreateTextWriter(context.Response.OutputStream))
        reply.WriteMessage(writer);
    context.Response.Close();
}
