using System.Linq;
using InitializationTool.src.model;
using Xunit;

namespace InitializationTool.Tests
{
    public class PortCheckModelTests
    {
        private static PortCheckModel filledModel(int max_num, string protocol)
        {
            var model = new PortCheckModel(max_num, protocol);
            model.HostName = "ccm.example.com";
            model.BeginNumber = "50000";
            return model;
        }

        private static void setAll(PortCheckModel model, CheckState state)
        {
            for (int i = 0; i < model.PortMaxNum; i++)
            {
                model[i] = state;
            }
        }

        [Fact]
        public void EndNumber_FollowsBeginNumberByThePortCountAndIsEmptyForANonNumber()
        {
            var tcp = new PortCheckModel(2, "TCP");
            var udp = new PortCheckModel(20, "UDP");

            tcp.BeginNumber = "50000";
            udp.BeginNumber = "50000";
            Assert.Equal("50001", tcp.EndNumber);
            Assert.Equal("50019", udp.EndNumber);

            udp.BeginNumber = "port";
            Assert.Equal("", udp.EndNumber);
        }

        [Fact]
        public void ValidationErrors_AreSetAndClearedAsTheValuesChange()
        {
            var model = filledModel(2, "TCP");
            Assert.False(model.HasErrors);

            model.BeginNumber = "80";
            model.HostName = "0.0.0.0";
            Assert.Single(model.GetErrorsG("BeginNumber"));
            Assert.Single(model.GetErrorsG("HostName"));

            model.BeginNumber = "50000";
            model.HostName = "ccm.example.com";
            Assert.False(model.HasErrors);
        }

        [Fact]
        public void SwitchingOff_ClearsTheErrorsAndShowsNotCheckedUntilSwitchedOnAgain()
        {
            var model = filledModel(20, "UDP");
            model.BeginNumber = "80";

            model.IsChecked = false;
            Assert.False(model.HasErrors);
            Assert.Equal("not checked", model.HostNameForChecking);
            Assert.Equal("", model.BeginNumberForChecking);

            model.IsChecked = true;
            Assert.True(model.HasErrors);
            Assert.Equal("ccm.example.com", model.HostNameForChecking);
        }

        [Fact]
        public void NowCheckingState_IsRunningWhilePortsAreUnansweredThenNgOverOk()
        {
            var model = filledModel(20, "UDP");
            model.StateAllClear();
            Assert.Equal(CheckState.RUNNING, model.GetNowCheckingState());

            setAll(model, CheckState.OK);
            Assert.Equal(CheckState.OK, model.GetNowCheckingState());

            model[7] = CheckState.NG;
            Assert.Equal(CheckState.NG, model.GetNowCheckingState());

            model[3] = CheckState.RUNNING;
            Assert.Equal(CheckState.RUNNING, model.GetNowCheckingState());

            model.IsChecked = false;
            Assert.Equal(CheckState.UNCHECKED, model.GetNowCheckingState());
        }

        [Fact]
        public void CanPortCheckStart_RefusesErrorsAndEmptyFields()
        {
            var model = filledModel(2, "TCP");
            Assert.True(model.IsCanPortCheckStart());

            model.HostName = "";
            Assert.False(model.IsCanPortCheckStart());

            model.HostName = "ccm.example.com";
            model.BeginNumber = "65436";
            Assert.False(model.IsCanPortCheckStart());
        }
    }

    public class PortCheckControlModelTests
    {
        [Fact]
        public void UdpHost_FollowsTheTcpHostUntilEditedOnItsOwn()
        {
            var control = new PortCheckControlModel();

            control.CCMModel.HostName = "ccm.example.com";
            Assert.Equal("ccm.example.com", control.RxModel.HostName);

            control.RxModel.HostName = "rx.example.com";
            control.CCMModel.HostName = "other.example.com";
            Assert.Equal("rx.example.com", control.RxModel.HostName);
        }

        [Fact]
        public void CanPortCheckStart_RefusesWhenBothProtocolsAreSwitchedOff()
        {
            var control = new PortCheckControlModel();
            control.CCMModel.HostName = "ccm.example.com";
            control.CCMModel.BeginNumber = "50000";
            control.RxModel.BeginNumber = "50000";
            Assert.True(control.IsCanPortCheckStart());

            control.CCMModel.IsChecked = false;
            control.RxModel.IsChecked = false;
            Assert.False(control.IsCanPortCheckStart());
        }

        [Fact]
        public void FinalizePortCheck_WhileIdleReportsFinalizeAtOnce()
        {
            var control = new PortCheckControlModel();
            int finalized = 0;
            control.NotifyFinalize += () => finalized++;

            control.FinalizePortCheck();

            Assert.Equal(1, finalized);
            Assert.Equal(PortCheckControlModel.ModelState.IDLE, control.NowModelState);
        }
    }
}
