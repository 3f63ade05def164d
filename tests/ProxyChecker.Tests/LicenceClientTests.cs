using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using InstGlobal.UserAuth;
using SupportLib;
using Xunit;

namespace ProxyChecker.Tests
{
    /// <summary>
    /// The installer's licence client against the licence service stand-in, which .ci/run starts
    /// on 127.0.0.1:8731 and which refuses every request.
    /// </summary>
    public class LicenceClientTests
    {
        /// <summary>
        /// The licence client is one instance per process, made on first use (the wizard's tests
        /// make it too): the setting points it at the stand-in before any test runs.
        /// </summary>
        [ModuleInitializer]
        internal static void PointTheLicenceClientAtThisMachine()
        {
            SupportLibConf.Default.ReservedServers = "http://127.0.0.1:8731/service.asmx";
        }

        [Fact]
        public void SignInAndDemoSignUpAreRefused()
        {
            UserAreaFunctions.UserAreaLocalization.Localization = "en-US";
            var operations = new UserOperations();
            operations.Init();
            Assert.True(operations.Initialized);
            var results = new List<ErrCode>();
            operations.GetUserDone = (u, errCode) => results.Add(errCode);

            var buyer = new User {Login = "buyer@example.com", Password = "secret"};
            operations.GetUser(buyer);
            var demo = new User {Login = "demo@example.com"};
            operations.RegisterDemoUser(demo, "en-US");

            Assert.Equal(new List<ErrCode> {ErrCode.NoSuchProduct, ErrCode.NoSuchProduct}, results);
            // A refused demo sign-up leaves the account without a password.
            Assert.Null(demo.Password);
        }
    }
}

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Method)]
    internal sealed class ModuleInitializerAttribute : Attribute
    {
    }
}
