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
        [Fact]
        public void SignInAndTheDemoSaleAreRefused()
        {
            SupportLibConf.Default.ReservedServers = "http://127.0.0.1:8731/service.asmx";
            UserAreaFunctions.UserAreaLocalization.Localization = "en-US";
            var operations = new UserOperations();
            operations.Init();
            Assert.True(operations.Initialized);
            var user = new User {Login = "buyer@example.com", Password = "secret"};

            ErrCode signIn = ErrCode.None;
            operations.GetUserDone = (u, errCode) => signIn = errCode;
            operations.GetUser(user);

            bool demoSale = true;
            ErrCode demoSaleError = ErrCode.None;
            operations.AddDemoSaleDone = (u, added, errCode) =>
            {
                demoSale = added;
                demoSaleError = errCode;
            };
            operations.AddDemoSaleForUser(user, "en-US", new Instructions.Instructions().ProductDescription.TypeID);

            Assert.Equal(ErrCode.NoSuchProduct, signIn);
            Assert.False(demoSale);
            Assert.Equal(ErrCode.NoSuchProduct, demoSaleError);
        }
    }
}
