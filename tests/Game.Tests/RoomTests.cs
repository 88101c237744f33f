using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class RoomTests : EngineTest
    {
        [Fact]
        public void J8_Probe()
        {
            Start("SagiriCasual", "Tutorial");
            Assert.NotNull(Find("TCVRController"));
        }
    }
}
