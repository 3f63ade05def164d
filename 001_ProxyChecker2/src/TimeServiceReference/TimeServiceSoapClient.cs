using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace ProxyChecker2.TimeServiceReference
{
    [GeneratedCode("System.ServiceModel", "4.0.0.0")]
    [DebuggerStepThrough]
    public class TimeServiceSoapClient : ClientBase<TimeServiceSoap>, TimeServiceSoap
    {
        public TimeServiceSoapClient()
        {
        }

        public TimeServiceSoapClient(string endpointConfigurationName)
            : base(endpointConfigurationName)
        {
        }

        public TimeServiceSoapClient(string endpointConfigurationName, string remoteAddress)
            : base(endpointConfigurationName, remoteAddress)
        {
        }

        public TimeServiceSoapClient(string endpointConfigurationName, EndpointAddress remoteAddress)
            : base(endpointConfigurationName, remoteAddress)
        {
        }

        public TimeServiceSoapClient(Binding binding, EndpointAddress remoteAddress)
            : base(binding, remoteAddress)
        {
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        GetTimeResponse TimeServiceSoap.GetTime(GetTimeRequest request)
        {
            return Channel.GetTime(request);
        }

        public string GetTime(string login, string password, string authSeed)
        {
            GetTimeRequest request = new GetTimeRequest();
            request.Body = new GetTimeRequestBody();
            request.Body.login = login;
            request.Body.password = password;
            request.Body.authSeed = authSeed;
            GetTimeResponse getTimeResponse = ((TimeServiceSoap)this).GetTime(request);
            return getTimeResponse.Body.GetTimeResult;
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        GetTimeSimpleResponse TimeServiceSoap.GetTimeSimple(GetTimeSimpleRequest request)
        {
            return Channel.GetTimeSimple(request);
        }

        public string GetTimeSimple(string authSeed)
        {
            GetTimeSimpleRequest request = new GetTimeSimpleRequest();
            request.Body = new GetTimeSimpleRequestBody();
            request.Body.authSeed = authSeed;
            GetTimeSimpleResponse getTimeSimpleResponse = ((TimeServiceSoap)this).GetTimeSimple(request);
            return getTimeSimpleResponse.Body.GetTimeSimpleResult;
        }
    }
}
