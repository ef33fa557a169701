/*
 * Maps a PlayerBrand value to a new player of the matching subclass and returns it as
 * RealPlayerBase, so callers use only the shared abstract interface. Every call builds a new
 * object; for MZMPlayer the constructor itself starts the SDK and registers its exception
 * callback. Any brand without a case yields null, so callers must check the result before use.
 */
namespace PlayerSDKLib.Player
{
    public class PlayerFactory
    {

        public static RealPlayerBase CreatePlayer(PlayerBrand brand)
        {
            RealPlayerBase player = null;
            switch (brand)
            {
                case PlayerBrand.HaiKang:
                    player = new HaiKangPlayer();
                    break;
                case PlayerBrand.DaHua:
                    player = new DaHuaPlayer();
                    break;
                case PlayerBrand.GT:
                    player = new GTPlayer();
                    break;
                case PlayerBrand.MZM:
                    player = new MZMPlayer();
                    break;
                case PlayerBrand.SAMSUNG:
                    player = new SamsungPlayer();
                    break;
                case PlayerBrand.ShenGuang:
                    player = new ShenGuangPlayer();
                    break;
                case PlayerBrand.HengShi:
                    player = new HengShiPlayer();
                    break;
                case PlayerBrand.Tiandy:
                    player = new TiandyPlayer();
                    break;
                case PlayerBrand.KedaCom:
                    player = new KedaComPlayer();
                    break;
                case PlayerBrand.Howell:
                    player = new HowellPlayer();
                    break;
                case PlayerBrand.DaHuaDss:
                    player = new DaHuaDSSPlayer();
                    break;
                // Reached by any PlayerBrand value not listed above, including integers cast to
                // the enum.
                default:
                    player = null;
                    break;
            }
            return player;
        }
    }

}
