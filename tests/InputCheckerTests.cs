using InitializationTool.Properties;
using InitializationTool.src;
using Xunit;

namespace InitializationTool.Tests
{
    public class InputCheckerTests
    {
        [Fact]
        public void PortNumber_AcceptsTheRangeBoundsAndRefusesOutsideWithTheLimitMessage()
        {
            string limit = Resources.ErrorMsgPortNumberLimit + "1024 to 65435.";

            Assert.Equal("", InputChecker.InputCheckPortNumber("1024", 2));
            Assert.Equal("", InputChecker.InputCheckPortNumber("65435", 2));
            Assert.Equal(limit, InputChecker.InputCheckPortNumber("1023", 2));
            Assert.Equal(limit, InputChecker.InputCheckPortNumber("65436", 20));
        }

        [Fact]
        public void PortNumber_RefusesANonNumberWithItsOwnMessage()
        {
            Assert.Equal(Resources.ErrorMsgInvalidNum, InputChecker.InputCheckPortNumber("50a00", 2));
        }

        [Fact]
        public void EmptyInput_IsAccepted()
        {
            Assert.Equal("", InputChecker.InputCheckPortNumber("", 2));
            Assert.Equal("", InputChecker.InputCheckHostName(""));
        }

        [Fact]
        public void HostName_AcceptsDnsNamesAndIPv4AndRefusesTheUnspecifiedAddressAndMalformedNames()
        {
            Assert.Equal("", InputChecker.InputCheckHostName("ccm.example.com"));
            Assert.Equal("", InputChecker.InputCheckHostName("192.0.2.10"));
            Assert.Equal(Resources.ErrorMsgHostnameInvalid, InputChecker.InputCheckHostName("0.0.0.0"));
            Assert.Equal(Resources.ErrorMsgHostnameInvalid, InputChecker.InputCheckHostName("ccm example"));
        }
    }
}
