using Xunit;

namespace wsmanutilities.Tests
{
    public class AccountTests
    {
        private const string OperatorAccount = "http://schemas.dmtf.org/wbem/wscim/1/cim-schema/2/CIM_Account?CreationClassName=CIM_Account+Name=iDRAC.Embedded.1#Users.4+SystemCreationClassName=DCIM_SPComputerSystem+SystemName=systemmc";

        [Fact]
        public void AccountsAreDisabledAndRenamed()
        {
            WSManProxy proxy = new WSManProxy(Controller.Address, Controller.Auth());
            string error;
            Assert.True(proxy.ChangeUserStatus("deploy", RequestState.DisableUser, out error));

            Assert.True(proxy.modifyUserCredentials("operator", Controller.Secure("old"), "maintainer", Controller.Secure("n3w-Secret"), out error), error);
            string account = new WSSystemView(Controller.Address, Controller.Auth()).Session.Get(OperatorAccount, 0);
            Assert.Contains("<n1:UserID>maintainer</n1:UserID>", account);
            Assert.Contains("<n1:UserPassword>n3w-Secret</n1:UserPassword>", account);
        }

        [Fact]
        public void AnAccountThatDoesNotExistIsNotChanged()
        {
            WSManProxy proxy = new WSManProxy(Controller.Address, Controller.Auth());
            string error;
            Assert.False(proxy.ChangeUserStatus("nobody", RequestState.EnableUser, out error));
            Assert.False(proxy.modifyUserCredentials("nobody", Controller.Secure("old"), "somebody", Controller.Secure("new"), out error));
            Assert.Equal("Unable to find user account nobody", error);
        }
    }
}
