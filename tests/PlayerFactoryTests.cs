using PlayerSDKLib.Player;
using Xunit;

// Several vendor SDKs keep process-wide state (callbacks registered by the latest player, shared
// decoder ports), and the factory test creates a player of every brand: test classes run one
// after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MelsaVia.Tests
{
    public class PlayerFactoryTests
    {
        [Fact]
        public void CreatesThePlayerOfEachBrandAndNothingForNone()
        {
            foreach (PlayerBrand brand in System.Enum.GetValues(typeof(PlayerBrand)))
            {
                RealPlayerBase player = PlayerFactory.CreatePlayer(brand);
                if (brand == PlayerBrand.None)
                {
                    Assert.Null(player);
                }
                else
                {
                    Assert.NotNull(player);
                    Assert.Equal(brand, player.PlayerBrand);
                }
            }
        }
    }
}
