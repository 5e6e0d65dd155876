// Stand-in for the product's MsqControlLibWrapper, which talks to the capture boards. The boards are
// a device this machine lacks: a board answers in each slot below the count that the environment
// variable MSQ_BOARD_COUNT gives, and none answers without it.
using System;

namespace MsqControlLibWrapper
{
    public class MsqControlLibWrapper
    {
        public bool GetVersion(int slot)
        {
            int count;
            return int.TryParse(Environment.GetEnvironmentVariable("MSQ_BOARD_COUNT"), out count) && slot < count;
        }
    }
}
